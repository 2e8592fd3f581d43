/*
 * Asks for the component validation throttle to be reset, with an optional async callback stored
 * as OnReset.
 */
using FunctionalProgramming;
using System.Threading.Tasks;

namespace StEditor.Application.Messages
{
    public class ResetComponentValidationThrottle
    {
        public Option<System.Func<Task>> OnReset { get; }

        internal ResetComponentValidationThrottle(System.Func<Task> onReset = null)
        {
            OnReset = onReset;
        }
    }
}
