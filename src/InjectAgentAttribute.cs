/*
 * A Ninject constraint attribute that accepts a binding only when the binding's metadata holds an
 * entry keyed by this attribute's full type name whose value equals the agent type given to the
 * constructor.
 */
using Ninject;
using Ninject.Planning.Bindings;

namespace StEditor.Application
{
    /// <summary>
    /// Ограничения привязки для определенных агентов
    /// </summary>
    public class InjectAgentAttribute : ConstraintAttribute
    {
        private InjectingAgentType _agentType;

        public InjectAgentAttribute(InjectingAgentType agentType)
        {
            _agentType = agentType;
        }

        /// <summary>
        /// A binding matches only if its metadata holds this attribute's full type name as key with the
        /// same agent type; bindings without that key never match.
        /// </summary>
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
