/*
 * Program aggregate that owns a list of variables and changes it only through four registered
 * command handlers: add, change by id, remove and rename. Each handler that changes state records
 * an event afterwards. A Program is either created empty or rebuilt from a ProgramSnapshot, and
 * CreateSnapshot produces that snapshot again. The query methods hand out names, ids, type names,
 * default values and snapshots rather than the Variable entities. The validation methods return
 * error objects instead of throwing, so a caller can gather every problem in one pass.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Properties;
using System.Runtime.InteropServices;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.Domain.ProgramCode;

internal sealed class Program : AggregateRoot<Guid>
{
    /// <summary>
    /// Only store of the program's variables, kept in insertion order or in snapshot order when
    /// restored.
    /// </summary>
    private readonly List<Variable> _variables;

    public override Guid UniqueId { get; }

    public string Name { get; private set; }

    public Guid ProgramComponentUId { get; }

    public string FileNameTemplate { get; private set; }

    internal Program
    (
        Guid uniqueId,
        string name,
        Guid programComponentUId,
        string fileName
    )
    {
        ProgramComponentUId = programComponentUId;
        Name = name;
        UniqueId = uniqueId;
        FileNameTemplate = fileName;
        // A new program starts with no variables; they arrive only through AddVariable commands.
        _variables = [];

        // Both constructors register the handlers, so a restored aggregate accepts the same
        // commands as a newly created one.
        RegisterHandlers();
    }

    internal Program(ProgramSnapshot snapshot)
    {
        ProgramComponentUId = snapshot.ProgramComponentUId;
        UniqueId = snapshot.UniqueId;
        Name = snapshot.Name;
        FileNameTemplate = snapshot.FileName;
        // Unlike AddVariable, restoring checks neither id nor name uniqueness, so duplicates in a
        // snapshot are kept as they are.
        _variables = snapshot.Variables.Select(variable => new Variable(variable)).ToList();

        RegisterHandlers();
    }

    internal ProgramSnapshot CreateSnapshot()
        => new
        (
            UniqueId,
            Name,
            ProgramComponentUId,
            FileNameTemplate,
            _variables.Select(variable => variable.CreateSnapshot())
        );

    internal IEnumerable<string> GetAllVariableNames()
        => SelectVariableName();

    internal IEnumerable<VariableSnapshot> GetAllVariables()
        => _variables.Select(item => item.CreateSnapshot());

    /// <summary>
    /// For each variable, concatenates the name, scope, property and scope/property-combination
    /// checks. The result is lazy and is empty when every check passes. typeNames is enumerated
    /// again for each variable, because a name that equals a type name is reported as invalid.
    /// </summary>
    internal IEnumerable<ProgramCodeError> CheckVariablesForValidity(IEnumerable<string> typeNames)
        => _variables.SelectMany
        (
            variable => variable.CheckNameForValidity
            (
                    typeNames
                )
                .Concat(variable.CheckScopeForValidity())
                .Concat(variable.CheckPropertyForValidity())
                .Concat(variable.CheckScopePropertyCombinationError())
        );

    /// <summary>
    /// Groups names case-insensitively and reports one error for each group of two or more,
    /// carrying the ids of all its members. For example, "Speed", "speed" and "Temp" give one error
    /// with the first two ids.
    /// </summary>
    internal IEnumerable<ProgramCodeError> CheckVariableNameIntersection()
        => _variables
            .GroupBy
            (
                variable => variable.Name,
                StringComparer.OrdinalIgnoreCase
            )
            .Where(group => group.Count() > 1)
            .Select
            (
                group =>
                {
                    var errorMessage = Resources.VariableNameAlreadyExist;

                    var variableUIds = new List<Guid>();

                    foreach (var variableUId in group.Select(variable => variable.UniqueId))
                    {
                        variableUIds.Add(variableUId);
                    }

                    // The group was formed with the same comparer, so Distinct leaves a single
                    // entry: the spelling of the first variable in the group.
                    var variableName = group.Select(variable => variable.Name)
                                        .Distinct(StringComparer.OrdinalIgnoreCase)
                                        .SingleOrDefault()
                                        ?? throw new InvalidOperationException();

                    return new VariableNamesIntersectionError
                    (
                        errorMessage,
                        ImmutableCollectionsMarshal.AsImmutableArray(variableUIds.ToArray()),
                        variableName
                    );
                }
            );

    internal IEnumerable<Guid> GetAllVariableUIds()
        => _variables.Select(variable => variable.UniqueId);

    /// <summary>
    /// An unknown id yields null through the ?. access, and that null becomes the returned Option.
    /// SingleOrDefault throws if two variables share the id.
    /// </summary>
    internal Option<string> GetVariableTypeNameByUId(Guid variableUId)
        => _variables.SingleOrDefault(variable => variable.UniqueId == variableUId)?.TypeName;

    internal Option<object?> GetVariableDefaultValueByUId(Guid variableUId)
        => _variables.SingleOrDefault(variable => variable.UniqueId == variableUId)?.DefaultValue;

    private void RegisterHandlers()
    {
        RegisterHandler<AddVariable>(HandleAddVariable);
        RegisterHandler<ChangeVariableByUId>(HandleChangeVariableByUId);
        RegisterHandler<RemoveVariable>(HandleRemoveVariable);
        RegisterHandler<Rename>(HandleRename);
    }

    /// <summary>
    /// The old name is captured in the pipeline before Name is overwritten, so the event carries
    /// both the old and the new name. FileNameTemplate is set before the event is built, so the
    /// event holds the new file name.
    /// </summary>
    private void HandleRename(Rename c)
    {
        _ = Some(Unit.Default).Map(_ => Name)
            .Tap(_ => Name = c.NewName)
            .Tap(_ => FileNameTemplate = c.NewFileName)
            .Tap
            (
                oldName => RecordEvent
                (
                    new Events.ProgramRenamed
                    (
                        oldName,
                        c.NewName,
                        ProgramComponentUId,
                        FileNameTemplate
                    )
                )
            )
            .Ignore();
    }

    private void HandleAddVariable(AddVariable c)
    {
        // Both invariants throw InvalidOperationException before the list is touched, so a
        // rejected add leaves the variables and the events unchanged.
        EnforceVariableUniqueInvariant(c.AddingVariable.UniqueId);
        EnforceAddingVariableUniqueNameInvariant(c.AddingVariable.Name, c.AddingVariable.UniqueId);

        _variables.Add(c.AddingVariable);

        RecordEvent
        (
            new Events.VariableAdded
            (
                c.AddingVariable.UniqueId,
                c.AddingVariable.Name,
                c.AddingVariable.TypeName,
                Name
            )
        );
    }

    private void HandleChangeVariableByUId(ChangeVariableByUId c)
    {
        // An unknown id is silently ignored and no event is recorded, whereas RemoveVariable
        // throws in the same case.
        var variable = _variables.SingleOrDefault(variable => variable.UniqueId == c.VariableUId);

        if (variable == null)
        {
            return;
        }

        // Change does not re-check name uniqueness. A rename that collides with another variable
        // is only reported later by CheckVariableNameIntersection.
        variable.Change(c.VariableName, c.VariableTypeName, c.Comment, c.VariableScope, c.VariableProperty, c.DefaultValue);

        RecordEvent
        (
            new Events.VariableChanged
            (
                c.VariableUId,
                c.VariableName,
                c.VariableTypeName,
                Name
            )
        );
    }

    private void HandleRemoveVariable(RemoveVariable c)
    {
        // Removing an id that is not present throws instead of being ignored.
        var variable = _variables.SingleOrDefault(variable => variable.UniqueId == c.VariableUId)
            ?? throw new InvalidOperationException();

        _variables.Remove(variable);

        RecordEvent
        (
            new Events.VariableRemoved
            (
                c.VariableUId,
                ProgramComponentUId
            )
        );
    }

    public override string ToString() => $"{nameof(Program)} [{nameof(Name)}={Name}, {nameof(UniqueId)}={UniqueId}]";

    /// <summary>
    /// Throws if any other variable has the same name ignoring case. For example, an existing
    /// "Speed" blocks adding "SPEED". The variable's own id is excluded. AddVariable has already
    /// rejected a duplicate id, so that exclusion cannot skip anything there.
    /// </summary>
    private void EnforceAddingVariableUniqueNameInvariant(string newVariableName, Guid variableUId)
    {
        static bool Predicate(string? first, string? second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        if
        (
            _variables.Where(variable => variable.UniqueId != variableUId && Predicate(variable.Name, newVariableName))
                .Select(variable => variable.UniqueId)
                .ToList().Count > 0
        )
        {
            throw new InvalidOperationException();
        }
    }

    private void EnforceVariableUniqueInvariant(Guid variableUId)
    {
        if
        (
            _variables.Any(variable => variable.UniqueId == variableUId)
        )
        {
            throw new InvalidOperationException();
        }
    }

    private IEnumerable<string> SelectVariableName()
        => _variables.Select(variable => variable.Name);
}
