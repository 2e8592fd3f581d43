/*
 * Routes live variable values and prepared-value updates, resets and errors to the editor
 * presenter of the owning component. Each presenter is looked up through the presenter manager by
 * component id.
 */
using AgentModel.Contract;
using EditorModule.Messages.OnlineMode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.PresenterManager;
using System.Collections.Immutable;
using System.Runtime.InteropServices;
using FunctionalProgramming;

namespace StEditor.Application.ApplicationLayer;

internal sealed class UpdateOnlineVariableService : IUpdateOnlineVariableService
{
    private readonly IReplyAgent _presenterManager;

    public UpdateOnlineVariableService([InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager)
    {
        _presenterManager = presenterManager;
    }

    /// <summary>
    /// Splits the batch by component and sends one message to each presenter. For example, three
    /// variables from components A, A and B produce two sends: two variables to A and one to B. A
    /// component with no presenter adds an already completed task, so it never blocks Task.WhenAll.
    /// An empty array is filtered out first, so no presenter lookups are made and no messages are
    /// sent for it.
    /// </summary>
    public Task UpdateOnlineVariables(ImmutableArray<OnlineVariable> variables)
    {
        return variables
            .Some()
            .Where(_ => variables.Length > 0)
            .Map(_ => Task.WhenAll(variables
                .GroupBy(v => v.ComponentUId) // Group by ComponentUId
                .Select(group => GetEditorPresenter(group.Key)
                    .Match(presenter =>
                        // AsImmutableArray wraps the freshly built array without copying it. This only
                        // works because nothing else holds a reference to that array.
                        presenter.Send(
                            new Messages.OnlineVariablesMessage.UpdateOnlineVariables(ImmutableCollectionsMarshal.AsImmutableArray(group.ToArray()))),
                        () => Task.CompletedTask))))
            .Unwrap();
    }

    /// <summary>
    /// If no editor is open for the component, the message is dropped.
    /// </summary>
    public Task UpdatePreparedValue(Guid variableUId, Guid programComponentUId)
    {
        return GetEditorPresenter(programComponentUId)
            .Map(presenter => presenter.Send(new UpdatePreparedValue(variableUId)));
    }

    public Task ResetPreparedValue(Guid variableUId, Guid programComponentUId)
    {
        return GetEditorPresenter(programComponentUId)
            .Map(presenter => presenter.Send(new ResetPreparedValue(variableUId)));
    }

    public Task UpdatePreparedValueError(Guid variableUId, Guid programComponentUId, string errorMessage)
    {
        return GetEditorPresenter(programComponentUId)
            .Map(presenter => presenter.Send(new UpdatePreparedValueError(variableUId, errorMessage)));
    }

    /// <summary>
    /// Asks the presenter manager for the agent that shows the given component and turns the reply
    /// into an Option, so callers can handle a missing presenter.
    /// </summary>
    private Task<Option<IAgent>> GetEditorPresenter(Guid programComponentUId)
    {
        return _presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(programComponentUId)).AsOption();
    }
}
