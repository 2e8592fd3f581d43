namespace StEditor.Application.Messages.PresenterManager;

/// <summary>
/// Signal to enter online mode; it carries no data.
/// </summary>
public sealed class EnableOnlineMode { }
