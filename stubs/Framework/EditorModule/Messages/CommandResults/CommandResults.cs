// Stand-in for the outside library EditorModule.Messages.CommandResults: command results.
using System.Collections.Immutable;
using EditorModule.MessageSystem;

namespace EditorModule.Messages.CommandResults;

public sealed class BuildComponentResult
{
    public BuildedProjectComponent? BuildedComponent { get; init; }
}

public sealed class CreateComponentResult
{
    public ProjectComponent? Component { get; init; }

    public ImmutableArray<string> FileNames { get; init; } = [];
}

public sealed class RenameComponentResult
{
    public Guid ComponentUId { get; init; }

    public string NewName { get; init; } = string.Empty;

    public ImmutableArray<string> FileNames { get; init; } = [];

    public bool HasUnsavedChanges { get; init; }
}

public sealed class ChangeFileNameByComponentResult
{
    public Guid ComponentUId { get; init; }

    public string NewFileName { get; init; } = string.Empty;
}

public sealed class RollbackComponentChangesResult
{
    public ProjectComponent? Component { get; init; }
}

/// <summary>Sent where a SuccessfulResult is expected, so it derives from it.</summary>
public sealed class OpenComponentFromFileResult : SuccessfulResult
{
    public ProjectComponent? Component { get; init; }
}
