namespace StEditor.Application.Messages;

/// <summary>
/// Команда на возвращает названия существующих типов данных
/// </summary>
internal sealed class LoadAllVariableTypeNames
{
    /// <summary>
    /// Marker message without parameters.
    /// </summary>
    internal LoadAllVariableTypeNames()
    {
    }
}
