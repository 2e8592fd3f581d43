/*
 * Base of the program, function and function block repositories: keeps the aggregates of one kind
 * in memory, keyed by their component UId, and answers the repository messages the three kinds
 * share (load by component UId, UIds by name, all UIds, remove, reset). Create and update run
 * through Store and Update, which hand the aggregate's recorded events to the caller's handler
 * and then call the caller's callbacks.
 */
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Messages;

namespace StEditor.Application.Infrastructure;

internal abstract class ComponentRepository<TAggregate> : BaseAgent, IRepositoryAgent<TAggregate>
    where TAggregate : AggregateRoot<Guid>
{
    private readonly Dictionary<Guid, TAggregate> _components = [];

    protected ComponentRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<LoadComponentByComponentUId, TAggregate?>(query =>
            Task.FromResult(_components.GetValueOrDefault(query.ComponentUId)));
        // Names that differ only in case count as the same name.
        RegisterHandler<LoadComponentUIdsByName, FList<Guid>>(query =>
            Task.FromResult(_components.Values
                .Where(component => string.Equals(ComponentNameOf(component).Value, query.ComponentName, StringComparison.OrdinalIgnoreCase))
                .Select(ComponentUIdOf)
                .ToFList()));
        RegisterHandler<LoadAllComponentUIds, FList<Guid>>(_ => Task.FromResult(_components.Keys.ToFList()));
        RegisterHandler<RemoveComponentByComponentUId>(Remove);
        RegisterHandler<ResetRepository>(Reset);
    }

    public Task<TAggregate?> Ask(object query) => Ask<TAggregate>(query);

    protected IEnumerable<TAggregate> All => _components.Values;

    protected TAggregate? Find(Guid componentUId) => _components.GetValueOrDefault(componentUId);

    protected abstract Guid ComponentUIdOf(TAggregate component);

    protected abstract Name ComponentNameOf(TAggregate component);

    /// <summary>The *Removed event: no aggregate records it, so the repository raises it.</summary>
    protected abstract DomainEvent RemovedEvent(TAggregate component);

    /// <summary>Stores the aggregate (replacing one with the same component UId), sends its recorded events, then calls back.</summary>
    protected async Task Store(TAggregate component, DomainEventHandler? handler, Func<Task> onStored)
    {
        _components[ComponentUIdOf(component)] = component;
        await SendRecordedEvents(component, handler);
        await onStored();
    }

    /// <summary>
    /// Runs the update on the found aggregate and sends its recorded events; any exception, "not
    /// found" included, goes to onFailure when given, else to the error handler. onSuccess runs last.
    /// </summary>
    protected async Task Update(TAggregate? component, Func<TAggregate, Task> update, DomainEventHandler? handler,
        Func<Task>? onSuccess, Func<Exception, Task>? onFailure)
    {
        try
        {
            var found = component ?? throw new InvalidOperationException($"{GetType().Name}: the component was not found.");
            await update(found);
            await SendRecordedEvents(found, handler);
        }
        catch (Exception ex) when (onFailure is not null)
        {
            await onFailure(ex);
            return;
        }
        finally
        {
            // Events of a failed update must not reach the next one.
            component?.ClearRecordedEvents();
        }

        if (onSuccess is not null)
        {
            await onSuccess();
        }
    }

    private static async Task SendRecordedEvents(TAggregate component, DomainEventHandler? handler)
    {
        if (handler is not null)
        {
            await handler.SendAllRecordedEvents(component);
        }
        component.ClearRecordedEvents();
    }

    private async Task Remove(RemoveComponentByComponentUId command)
    {
        if (!_components.Remove(command.ComponentUId, out var component))
        {
            throw new InvalidOperationException($"{GetType().Name}: no component {command.ComponentUId} to remove.");
        }
        if (command.Handler is not null)
        {
            await command.Handler.Send(RemovedEvent(component));
        }
    }

    private Task Reset(ResetRepository command)
    {
        _components.Clear();
        return command.OnReseted.Match(onReseted => onReseted(), () => Task.CompletedTask);
    }
}
