// Stand-in for the outside library AgentModel.Implementations.Saga: IOrchestrator and the saga engine Orchestrator.
using AgentModel.Contract;

namespace AgentModel.Implementations.Saga;

/// <summary>A saga agent; Start is queued behind the messages already sent to it.</summary>
public interface IOrchestrator : IAgent
{
    Task Start();
}

/// <summary>A registered saga step.</summary>
public sealed class SagaStep
{
    internal SagaStep(string name, Func<Task> action, Func<Task>? compensation)
    {
        Name = name;
        Action = action;
        Compensation = compensation;
    }

    public string Name { get; }

    internal Func<Task> Action { get; }

    internal Func<Task>? Compensation { get; }
}

/// <summary>
/// A saga engine on the orchestrator's own mailbox. Steps run in registration order; a step moves
/// on only when it signals ContinueSaga. SagaFailure ends the saga without undoing; CompensateSaga
/// runs, in reverse order, the compensations of the completed steps that have one, each signalling
/// CompensateSaga (on) or CriticalCompensationFailure. Signals after the end are ignored.
/// </summary>
public abstract class Orchestrator : BaseAgent, IOrchestrator
{
    private enum Stage
    {
        NotStarted,
        Forward,
        Compensating,
        Ended
    }

    private readonly List<SagaStep> _steps = [];
    private Stage _stage = Stage.NotStarted;

    /// <summary>Forward: the running step. Compensating: the step whose compensation runs.</summary>
    private int _current;

    protected Orchestrator(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
    }

    public Task Start() => Post(() => _stage == Stage.NotStarted ? RunStep(0) : Task.CompletedTask);

    protected SagaStep AddReadOnlyStep(string name, Func<Task> step) => Add(name, step, null);

    protected SagaStep AddCompensableStep(string name, Func<Task> step, Func<Task> compensation) =>
        Add(name, step, compensation);

    protected SagaStep AddPivotingStep(string name, Func<Task> step, Func<Task>? compensation = null) =>
        Add(name, step, compensation);

    protected SagaStep AddRepeatableStep(string name, Func<Task> step) => Add(name, step, null);

    protected Task ContinueSaga() =>
        Post(() => _stage == Stage.Forward ? RunStep(_current + 1) : Task.CompletedTask);

    protected Task SagaFailure() =>
        Post(() => _stage is Stage.Forward or Stage.Compensating ? End(OnSagaFailed) : Task.CompletedTask);

    protected Task RejectSaga(string reason) =>
        Post(async () =>
        {
            if (_stage == Stage.Forward)
            {
                await Log($"{GetType().Name} rejected: {reason}");
                await End(OnSagaRejected);
            }
        });

    protected Task CompensateSaga() =>
        Post(() => _stage is Stage.Forward or Stage.Compensating ? Compensate(_current - 1) : Task.CompletedTask);

    protected Task CriticalCompensationFailure() =>
        Post(() => _stage == Stage.Compensating
            ? End(() => OnCompensationFailed(_steps[_current].Name))
            : Task.CompletedTask);

    protected abstract Task OnSagaCompleted();

    protected abstract Task OnSagaFailed();

    protected virtual Task OnSagaRejected() => Task.CompletedTask;

    protected virtual Task OnCompensationCompleted() => Task.CompletedTask;

    protected virtual Task OnCompensationFailed(string stepName) => Task.CompletedTask;

    private SagaStep Add(string name, Func<Task> step, Func<Task>? compensation)
    {
        var sagaStep = new SagaStep(name, step, compensation);
        _steps.Add(sagaStep);
        return sagaStep;
    }

    /// <summary>Runs the step at index, or completes the saga after the last one.</summary>
    private async Task RunStep(int index)
    {
        if (index >= _steps.Count)
        {
            await End(OnSagaCompleted);
            return;
        }
        _stage = Stage.Forward;
        _current = index;
        try
        {
            await _steps[index].Action();
        }
        catch (Exception ex)
        {
            await ReportError(ex);
            await End(OnSagaFailed);
        }
    }

    /// <summary>Runs the next compensation at or below index, or ends the compensation.</summary>
    private async Task Compensate(int index)
    {
        _stage = Stage.Compensating;
        while (index >= 0 && _steps[index].Compensation is null)
        {
            index--;
        }
        if (index < 0)
        {
            await End(OnCompensationCompleted);
            return;
        }
        _current = index;
        try
        {
            await _steps[index].Compensation!();
        }
        catch (Exception ex)
        {
            await ReportError(ex);
            await End(() => OnCompensationFailed(_steps[index].Name));
        }
    }

    private Task End(Func<Task> hook)
    {
        _stage = Stage.Ended;
        return hook();
    }
}
