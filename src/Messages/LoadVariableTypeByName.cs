namespace StEditor.Application.Messages;

/// <summary>
/// Команда на загрузку информации о конкретном типе данных
/// </summary>
internal sealed class LoadVariableTypeByName
{
    internal string Name { get; }

    /// <summary>
    /// Type name to look up; it is passed on unchanged.
    /// </summary>
    internal LoadVariableTypeByName(string name) => Name = name;
}
