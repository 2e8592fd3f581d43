/*
 * A repository request that carries a new DebugMode aggregate, stored as passed without a null
 * check.
 */
using AgentModel;
using StEditor.Application.Domain.DebugMode;

namespace StEditor.Application.Messages.DebugModeRepository
{
    internal sealed class CreateDebugMode
    {
        public DebugMode Aggregate { get; }
        public CreateDebugMode(DebugMode aggregate)
        {
            Aggregate = aggregate;
        }
    }
}
