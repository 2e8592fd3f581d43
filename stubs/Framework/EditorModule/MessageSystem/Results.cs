// Stand-in for the outside library EditorModule.MessageSystem: reply results and user errors.
using System.Collections.Immutable;

namespace EditorModule.MessageSystem;

/// <summary>
/// A success reply. Instance is the one shared plain success; richer results derive from it.
/// </summary>
public class SuccessfulResult
{
    protected SuccessfulResult()
    {
    }

    public static SuccessfulResult Instance { get; } = new();
}

/// <summary>An unexpected technical failure sent back instead of a result.</summary>
public sealed class SystemErrorResult(Exception exception)
{
    public Exception Exception { get; } = exception;
}

/// <summary>User-facing errors about the named component of the named plug-in.</summary>
public sealed class UserProjectErrorResult(
    ImmutableArray<UserProjectError> errors,
    string pluginName,
    string componentName)
{
    public ImmutableArray<UserProjectError> Errors { get; } = errors;

    public string PluginName { get; } = pluginName;

    public string ComponentName { get; } = componentName;
}

public sealed class UserProjectError(string title, string message, ErrorCode code, object source)
{
    public string Title { get; } = title;

    public string Message { get; } = message;

    public ErrorCode Code { get; } = code;

    public object Source { get; } = source;
}

public sealed class ErrorCode(ErrorCategory category, int code)
{
    public ErrorCategory Category { get; } = category;

    public int Code { get; } = code;
}

public enum ErrorCategory
{
    Warning,
    User
}
