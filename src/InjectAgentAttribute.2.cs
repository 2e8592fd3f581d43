using AgentModel.Contract;
using Ninject;
using Ninject.Planning.Bindings;

namespace StEditor.Application;

/// <summary>
/// Ограничения привязки для определенных агентов
/// </summary>
public class InjectAgentAttribute : ConstraintAttribute
{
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
        return metadata.Has(GetType().FullName) &&
               metadata.Get<InjectingAgentType>(GetType().FullName) == _agentType;
    }

    private InjectingAgentType _agentType;
}
