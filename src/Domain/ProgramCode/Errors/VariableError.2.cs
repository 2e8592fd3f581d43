namespace StEditor.Application.Domain.ProgramCode.Errors
{
    /// <summary>
    /// Base for errors tied to one variable. Two such errors compare equal only when their variable
    /// ids match too.
    /// </summary>
    internal abstract class VariableError : ProgramCodeError
    {
        internal Guid VariableUId { get; } 
        
        internal string VariableName { get; }

        protected VariableError(string message, Guid variableUId, string variableName) : base(message)
        {
            this.VariableUId = variableUId;
            this.VariableName = variableName;
        }

        /// <summary>
        /// The name is left out of equality, so renaming a variable does not make its error look
        /// new.
        /// </summary>
        protected override IEnumerable<object> GetEqualityAttributes() => base.GetEqualityAttributes().Append(this.VariableUId);
    }
}
