// Stand-in for the outside library EditorModule.Messages: project components and built components.
namespace EditorModule.Messages;

/// <summary>A component of the project as the editor sees it.</summary>
public abstract class ProjectComponent
{
    public Guid UniqueId { get; init; }

    public string Name { get; init; } = string.Empty;
}

public sealed class ProgramComponent : ProjectComponent;

public sealed class FunctionComponent : ProjectComponent;

public sealed class FunctionBlockComponent : ProjectComponent;

/// <summary>A component with its source text, as produced by a build.</summary>
public abstract class BuildedProjectComponent
{
    public Guid UniqueId { get; init; }

    public string Name { get; init; } = string.Empty;

    public string FileName { get; init; } = string.Empty;

    public string SourceCode { get; init; } = string.Empty;
}

public sealed class BuildedProgramComponent : BuildedProjectComponent;

/// <summary>A built function or function block.</summary>
public sealed class BuildedPouComponent : BuildedProjectComponent;
