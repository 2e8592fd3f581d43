// Stand-in for the outside library AgentModel: IRepositoryAgent<TAggregate> and AsReplyAgent.
using AgentModel.Contract;

namespace AgentModel;

/// <summary>A reply agent that keeps aggregates; Ask(query) answers one aggregate or null.</summary>
public interface IRepositoryAgent<TAggregate> : IReplyAgent
{
    Task<TAggregate?> Ask(object query);
}

public static class RepositoryAgentExtensions
{
    public static IReplyAgent AsReplyAgent<TAggregate>(this IRepositoryAgent<TAggregate> repository) => repository;
}
