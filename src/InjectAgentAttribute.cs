/*
 * A Ninject constraint attribute that accepts a binding only when the binding's metadata holds an
 * entry keyed by this attribute's full type name whose value equals the agent type given to the
 * constructor.
 */
using Ninject;
using Ninject.Planning.Bindings;

namespace StEditor.Application
{
    public class InjectAgentAttribute : ConstraintAttribute
    {
        private InjectingAgentType _agentType;

        public InjectAgentAttribute(InjectingAgentType agentType)
        {
            _agentType = agentType;
        }

        public override bool Matches(IBindingMetadata metadata)
        {
            // Bindings without that key are rejected here, before the typed Get below reads the
            // value.
            if (!metadata.Has(GetType().FullName))
            {
                return false;
            }

            return metadata.Get<InjectingAgentType>(GetType().FullName) == _agentType;
        }
    }
}
