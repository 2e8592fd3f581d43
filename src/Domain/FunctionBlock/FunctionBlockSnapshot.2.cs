/*
 * An immutable copy of a function block's state, used to rebuild the aggregate and handed to the
 * stored callback and the serializer.
 */
using AgentModel;

namespace StEditor.Application.Domain.FunctionBlock
{
    public sealed class FunctionBlockSnapshot : ValueObject<FunctionBlockSnapshot>
    {
        public Guid UniqueId { get; }

        public string Name { get; }

        public Guid FunctionBlockComponentUId { get; }

        public string FileName { get; }

        /// <summary>
        /// The constructor is internal, so only this assembly creates snapshots.
        /// </summary>
        internal FunctionBlockSnapshot
            (Guid uniqueId, 
             string name,
             Guid functionBlockComponentUId, string fileName)
        {
            this.UniqueId = uniqueId;
            this.Name = name;
            this.FunctionBlockComponentUId = functionBlockComponentUId;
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

            yield return this.FunctionBlockComponentUId;

            yield return this.FileName;
        }
    }
}
