using System.Collections.Immutable;
using System.Runtime.InteropServices;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Messages;
using StEditor.Application.Messages.OnlineVariablesMessage;
using StEditor.Application.Messages.PresenterManager;
using EditorModule.Messages.OnlineMode;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Routes live values and prepared-value states to the editor presenter that shows the owning
/// program component.
/// </summary>
internal sealed class UpdateOnlineVariableService : IUpdateOnlineVariableService
{
    #region readonly properties

    private readonly IReplyAgent _presenterManager;

    #endregion

    #region constructor

    public UpdateOnlineVariableService(
        [InjectAgent(InjectingAgentType.PresenterManager)]
        IReplyAgent presenterManager)
    {
        _presenterManager = presenterManager;
    }

    #endregion

    /// <summary>
    /// An empty array is filtered out first, so no presenter lookups are made and no messages are
    /// sent for it.
    /// </summary>
    public Task UpdateOnlineVariables(ImmutableArray<OnlineVariable> variables) => 
        Prelude.Some(variables)
            .Where(_ => variables.Length > 0)
            .Map(_ => Task.WhenAll(variables.GroupBy(v => v.ProgramComponentUId).Select(group =>
                GetEditorPresenter(group.Key).Match(presenter =>
                {
                    var variablesToUpdate = new List<OnlineVariable>();
                    foreach (var v in group)
                    {
                        variablesToUpdate.Add(v);
                    }

                    // AsImmutableArray wraps the freshly built array without copying it. This only
                    // works because nothing else holds a reference to that array.
                    return presenter.Send(new UpdateOnlineVariables(ImmutableCollectionsMarshal.AsImmutableArray(variablesToUpdate.ToArray())));
                }, () => Task.CompletedTask))))
            .Unwrap();

    /// <summary>
    /// If no editor is open for the component, the message is dropped.
    /// </summary>
    public Task UpdatePreparedValue(Guid variableUId, Guid programComponentUId) => 
        GetEditorPresenter(programComponentUId).Map(presenter => presenter.Send(new Messages.UpdatePreparedValue(variableUId)));

    public Task ResetPreparedValue(Guid variableUId, Guid programComponentUId) => 
        GetEditorPresenter(programComponentUId).Map(presenter => presenter.Send(new Messages.ResetPreparedValue(variableUId)));

    public Task UpdatePreparedValueError(Guid variableUId, Guid programComponentUId, string errorMessage) =>
        GetEditorPresenter(programComponentUId).Map(presenter => presenter.Send(new Messages.UpdatePreparedValueError(variableUId, errorMessage)));

    #region private function

    /// <summary>
    /// The Ask reply is exposed as an Option, so a missing presenter can be handled as an empty
    /// value rather than as an error.
    /// </summary>
    private Task<Option<IAgent>> GetEditorPresenter(Guid programComponentUId) =>
        _presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(programComponentUId)).AsOption();

    #endregion
}
