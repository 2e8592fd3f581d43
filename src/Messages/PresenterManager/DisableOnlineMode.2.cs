namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Signal to leave online mode; it carries no data.
/// </summary>
public sealed class DisableOnlineMode { }
