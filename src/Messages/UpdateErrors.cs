/*
 * A notice that hands a view the current immutable list of variable errors; only this assembly can
 * create it.
 */
using System.Collections.Immutable;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Application.Messages
{
    /// <summary>
    /// Message that replaces the shown variable errors with the given list.
    /// </summary>
    public sealed class UpdateErrors
    {
        public IImmutableList<VariableError> Errors { get; }
        
        internal UpdateErrors(IImmutableList<VariableError> errors)
        {
            this.Errors = errors;
        }
    }
}
