/*
 * Display states a code line can have with respect to breakpoints.
 */
namespace StEditor.Application.BoundaryObjects;

/// <summary>
/// Enabled and Blocked both mean the line has a breakpoint. Blocked only adds that the editor
/// cursor is on that line, which changes the background colour.
/// </summary>
public enum BreakpointDisplayState
{
    /// <summary>
    /// Точка останова не установлена на этой строке.
    /// Корректировку, если она будет, делать классом выше
    /// </summary>
    Disabled,

    /// <summary>
    /// В текушей строке кода есть точка останова
    /// Фон красный
    /// </summary>
    Enabled,

    /// <summary>
    /// Строка кода под полем зрения курсора редактора
    /// На строке есть точка останова.
    /// Фон меняем на другой цвет.
    /// </summary>
    Blocked
}
