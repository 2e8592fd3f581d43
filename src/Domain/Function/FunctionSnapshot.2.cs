/*
 * An immutable copy of a function's state, used to rebuild the aggregate and handed to the stored
 * callback and the serializer.
 */
using AgentModel;

namespace StEditor.Application.Domain.Function
{
    public sealed class FunctionSnapshot : ValueObject<FunctionSnapshot>
    {
        public Guid UniqueId { get; }

        public string Name { get; }

        public Guid FunctionComponentUId { get; }

        public string FileName { get; }

        /// <summary>
        /// The constructor is internal, so only this assembly creates snapshots.
        /// </summary>
        internal FunctionSnapshot
            (Guid uniqueId, 
             string name,
             Guid functionComponentUId, string fileName)
        {
            this.UniqueId = uniqueId;
            this.Name = name;
            this.FunctionComponentUId = functionComponentUId;
            this.FileName = fileName;
        }

        /// <summary>
        /// Equality compares all four fields, so two snapshots are equal only when the id, name,
        /// component id and file name all match.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes()
        {
            yield return this.UniqueId;

            yield return this.Name;

            yield return this.FunctionComponentUId;

            yield return this.FileName;
        }
    }
}
