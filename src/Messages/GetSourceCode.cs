using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults;

namespace StEditor.Application.Messages;

/// <summary>
/// Команда на получения исходного кода текущей программы
/// </summary>
public sealed class GetSourceCode
{
    /// <summary>
    /// Marker message without data; the request carries no program id.
    /// </summary>
    public GetSourceCode()
    {
    }
}
