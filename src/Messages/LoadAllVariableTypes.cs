namespace StEditor.Application.Messages;

/// <summary>
/// Команда на возвращает существующие типы данных
/// </summary>
internal sealed class LoadAllVariableTypes
{
    /// <summary>
    /// Marker message without parameters.
    /// </summary>
    internal LoadAllVariableTypes()
    {
    }
}
