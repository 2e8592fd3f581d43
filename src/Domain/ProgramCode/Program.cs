/*
 * Holds one program's name and variables as an aggregate that changes only through registered
 * commands, and records an event for each change. The constructor registers the command handlers
 * and, when the name is flagged as mismatched with its file name, records a detection event, so
 * both creating and restoring from a snapshot can raise that event. Variable commands enforce
 * unique identifiers, and adding also enforces case-insensitive unique names. Changing a variable
 * does neither check, so duplicates that arise later are reported by the intersection check
 * instead of being rejected. Snapshots copy the state out for persistence and reads, and the
 * validity checks return error lists rather than throwing.
 */
using FunctionalProgramming;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.ProgramCode.Errors;
using StEditor.Application.Domain.ProgramCode.Commands;
using AgentModel;
using Language = StEditor.Application.Properties.Resources;
using static FunctionalProgramming.Prelude;


namespace StEditor.Application.Domain.ProgramCode
{
    internal sealed class Program : AggregateRoot<Guid>
    {
        public override Guid UniqueId { get; }

        public Name ComponentName { get; private set; }

        public Guid ProgramComponentUId { get; }

        /// <summary>
        /// Owned by this aggregate: only the handlers mutate it, and reads hand out snapshots or
        /// names, never the Variable objects.
        /// </summary>
        private readonly List<Variable> _variables;

        private Program(Guid uniqueId, Name componentName, Guid programComponentUId, List<Variable>? variables = null)
        {
            ProgramComponentUId = programComponentUId;
            ComponentName = componentName;
            UniqueId = uniqueId;
            // A missing list starts empty, so a newly created program has no variables.
            _variables = variables ?? [];


            RegisterHandlers();


            // Records the detection event only when the name is flagged mismatched; FromSnapshot
            // also comes through here, so restoring a mismatched program records the event again.
            VerifyNameWithFileNameMatch().Tap(RecordEvent);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Program"/> class with the specified properties.
        /// </summary>
        /// <param name="uniqueId">The unique identifier for the program.</param>
        /// <param name="name">The name of the program.</param>
        /// <param name="programComponentUId">The GUID of the program component associated with the program.</param>
        /// <returns>A new instance of the <see cref="Program"/> class.</returns>
        public static Program Create(Guid uniqueId, Name name, Guid programComponentUId)
        {
            return new Program(uniqueId, name, programComponentUId);
        }

        /// <summary>
        /// Rebuilds each Variable from its snapshot into a fresh list, so the program shares no
        /// variable objects with the snapshot.
        /// </summary>
        public static Program FromSnapshot(ProgramSnapshot snapshot)
        {
            return new Program(
                snapshot.UniqueId,
                snapshot.Name,
                snapshot.ProgramComponentUId,
                snapshot.Variables.Select(variable => new Variable(variable)).ToList());
        }

        internal ProgramSnapshot CreateSnapshot()
        {
            // The variable snapshots are produced lazily, but ProgramSnapshot copies them to an
            // array, so the result holds the state as of this call.
            return new ProgramSnapshot(
                UniqueId,
                ComponentName,
                ProgramComponentUId,
                _variables.Select(variable => variable.CreateSnapshot()));
        }


        /// <summary>
        /// Retrieves all variable names from the variables collection.
        /// </summary>
        /// <returns>An enumerable collection of variable names.</returns>
        internal IEnumerable<string> GetAllVariableNames()
        {
            return SelectVariableName();
        }

        /// <summary>
        /// Retrieves all variables from the list of variables.
        /// </summary>
        /// <returns>An enumerable collection of variable snapshots.</returns>
        internal IEnumerable<VariableSnapshot> GetAllVariables()
        {
            // Lazy: snapshots are built when the sequence is enumerated, so enumerating it after
            // later changes reflects those changes.
            return _variables.Select(item => item.CreateSnapshot());
        }

        /// <summary>
        /// Checks the validity of the variables in the program against the specified list of type names.
        /// </summary>
        /// <param name="typeNames">The list of valid type names.</param>
        /// <returns>An enumerable collection of program code errors.</returns>
        internal IEnumerable<ProgramCodeError> CheckVariablesForValidity(IEnumerable<string> typeNames)
        {
            // Runs the four checks for each variable in the order name, scope, property,
            // combination and flattens the results. Each check yields at most one error, so a
            // variable contributes up to four. The sequence is lazy and reads the variables as
            // they are when it is enumerated.
            return _variables
                    .SelectMany(variable =>
                        variable.CheckNameForValidity(typeNames)
                            .Concat(variable.CheckScopeForValidity()).Concat(variable.CheckPropertyForValidity())
                            .Concat(variable.CheckScopePropertyCombinationError()));
        }


        /// <summary>
        /// Checks for intersections among variable names and returns a collection of program code errors.
        /// </summary>
        /// <returns>An IEnumerable of ProgramCodeError representing the errors found.</returns>
        internal IEnumerable<ProgramCodeError> CheckVariableNameIntersection()
        {
            // Groups names ignoring case and reports one error for each group of two or more,
            // carrying every member's UID. Example: Speed, SPEED and Temp give one error with the
            // two Speed UIDs. Distinct with the same comparer collapses the group to one name, the
            // first one seen, so the throw is not reached for a non-empty group.
            return _variables
                 .GroupBy(variable => variable.Name, StringComparer.OrdinalIgnoreCase)
                 .Where(group => group.Count() > 1)
                 .Select(group => new VariableNamesIntersectionError(
                     Language.VariableNameAlreadyExist,
                     group.Select(variable => variable.UniqueId).ToArray().AsImmutableArray(),
                     group.Select(variable => variable.Name)
                             .Distinct(StringComparer.OrdinalIgnoreCase)
                             .SingleOrDefault() ?? throw new InvalidOperationException()
                 ));
        }

        internal Option<string> GetVariableTypeNameByUId(Guid variableUId)
        {
            // SingleOrDefault yields null for an unknown UID, and that null is what is turned into
            // the returned Option; it throws if two variables share the UID.
            return _variables.SingleOrDefault(variable => variable.UniqueId == variableUId)?.TypeName;
        }

        internal Option<object?> GetVariableDefaultValueByUId(Guid variableUId)
        {
            // Same lookup and the same UID rules as the type-name lookup.
            return _variables.SingleOrDefault(variable => variable.UniqueId == variableUId)?.DefaultValue;
        }


        private void RegisterHandlers()
        {
            // Each command type gets exactly one handler here.
            RegisterHandler<AddVariable>(HandleAddVariable);
            RegisterHandler<ChangeVariableByUId>(HandleChangeVariableByUId);
            RegisterHandler<RemoveVariable>(HandleRemoveVariable);
            RegisterHandler<Rename>(HandleRename);
        }

        private void HandleRename(Rename c)
        {
            // Does nothing when the new name equals the current one. Otherwise, in order, it sets
            // the name, records ProgramRenamed, records a detection event if the new name is
            // mismatched, and records the fixed event if the old name was mismatched and the new
            // one is not. The lambdas receive the old Name held by the option, not ComponentName,
            // so they still see the old value after the assignment.
            Some(ComponentName).Where(oldName => oldName != c.NewName)
               .Tap(_ => ComponentName = c.NewName)
               .Tap(oldName => RecordEvent(new ProgramRenamed(oldName, c.NewName, ProgramComponentUId)))
               .Tap(_ => VerifyNameWithFileNameMatch().Tap(RecordEvent))
               .If(oldName => oldName.IsMismatched && !c.NewName.IsMismatched, _ => RecordEvent(new NameMismatchWithFileNameFixed(ProgramComponentUId)))
               .Ignore();

        }
        private void HandleAddVariable(AddVariable c)
        {
            // Both invariants run before the list is touched, so a rejected add leaves the
            // variables and the recorded events unchanged.
            EnforceVariableUniqueInvariant(c.AddingVariable.UniqueId);
            // The comparison ignores case: with Speed present, adding SPEED throws
            // InvalidOperationException.
            EnforceAddingVariableUniqueNameInvariant(c.AddingVariable.Name, c.AddingVariable.UniqueId);

            _variables.Add(c.AddingVariable);
            RecordEvent(new VariableAdded(c.AddingVariable.UniqueId, c.AddingVariable.Name, c.AddingVariable.TypeName, ComponentName.Value));
        }

        private void HandleChangeVariableByUId(ChangeVariableByUId c)
        {
            // An unknown UID is ignored and no event is recorded.
            var variable = _variables.SingleOrDefault(variable => variable.UniqueId == c.VariableUId);

            if (variable == null)
            {
                return;
            }
            // Replaces every field at once without validation, and the new name is not checked
            // against the others, so a change can create a duplicate that
            // CheckVariableNameIntersection later reports.
            variable.Change(c.VariableName, c.VariableTypeName,
                    c.Comment, c.VariableScope, c.VariableProperty, c.DefaultValue);

            RecordEvent(new VariableChanged(c.VariableUId, c.VariableName,
                    c.VariableTypeName, ComponentName.Value));
        }

        private void HandleRemoveVariable(RemoveVariable c)
        {
            // Unlike a change, a removal treats an unknown UID as an error and throws.
            var variable = _variables.SingleOrDefault(variable => variable.UniqueId == c.VariableUId)
                ?? throw new InvalidOperationException();

            _variables.Remove(variable);

            // This event carries the component UID, while the add and change events carry the
            // component name.
            RecordEvent(new VariableRemoved(c.VariableUId, ProgramComponentUId));
        }

        public override string ToString() => $"{nameof(Program)} " +
$"[{nameof(ComponentName)}={ComponentName}, {nameof(UniqueId)}={UniqueId}]";

        private Option<NameMismatchWithFileNameDetected> VerifyNameWithFileNameMatch()
        {
            // Yields an event only when the current name is flagged mismatched and an empty option
            // otherwise, so callers can record it with Tap.
            return Some()
              .Where(_ => ComponentName.IsMismatched)
              .Map(_ => new NameMismatchWithFileNameDetected(ProgramComponentUId, ComponentName));
        }


        /// <summary>
        /// Enforces the unique variable name invariant for a newly added variable.
        /// </summary>
        /// <param name="newVariableName">The name of the new variable.</param>
        /// <param name="variableUId">The unique identifier of the new variable.</param>
        /// <exception cref="InvalidOperationException">Thrown when a variable with the same name already exists.</exception>
        private void EnforceAddingVariableUniqueNameInvariant(string newVariableName, Guid variableUId)
        {
            // Skips the variable's own UID; since the UID check runs first during an add, that
            // exclusion never hides a matching name.
            var existingVariable = _variables.Where(variable => variable.UniqueId != variableUId && string.Equals(variable.Name, newVariableName, StringComparison.OrdinalIgnoreCase)).Select(variable => variable.UniqueId).ToList();

            if (existingVariable.Count > 0)
            {
                throw new InvalidOperationException();
            }
        }


        /// <summary>
        /// Enforces the invariant that a variable with the specified UID does not already exist in the list of variables.
        /// </summary>
        /// <param name="variableUId">The UID of the variable to check for existence.</param>
        /// <exception cref="InvalidOperationException">Thrown when a variable with the specified UID already exists.</exception>
        private void EnforceVariableUniqueInvariant(Guid variableUId)
        {
            var variableExist = _variables.Any(variable => variable.UniqueId == variableUId);

            if (variableExist)
            {
                throw new InvalidOperationException();
            }
        }


        /// <summary>
        /// Selects all variable names from the list of variables.
        /// </summary>
        /// <returns>An <see cref="IEnumerable{T}"/> containing the names of all variables.</returns>
        private IEnumerable<string> SelectVariableName()
        {
            return _variables.Select(variable => variable.Name);
        }
    }
}
