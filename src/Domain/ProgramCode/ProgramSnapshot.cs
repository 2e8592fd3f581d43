/*
 * Immutable copy of a program's identity, name and variable snapshots, used to rebuild a Program
 * and to compare states. The variables are copied into an array on construction, and equality
 * compares identity, name, component UID and every variable snapshot in order.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode
{
    public sealed class ProgramSnapshot : ValueObject<ProgramSnapshot>
    {
        public Guid UniqueId { get; }
        public Name Name { get; }

        public Guid ProgramComponentUId { get; }


        public IReadOnlyCollection<VariableSnapshot> Variables { get; }

        internal ProgramSnapshot(Guid uniqueId, Name name, Guid programComponentUId, IEnumerable<VariableSnapshot> variables)
        {
            UniqueId = uniqueId;
            Name = name;
            ProgramComponentUId = programComponentUId;
            Variables = variables.ToArray();
        }

        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return UniqueId;
            yield return Name;
            yield return ProgramComponentUId;

            foreach (var variableSnapshot in Variables)
            {
                yield return variableSnapshot;
            }

        }
    }

}
