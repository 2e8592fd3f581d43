/*
 * Reacts to a rename by looking only at how many components now carry the old name and the new
 * name. Producers form a chain. Each link emits its own events, then awaits the next link with the
 * same two lists, so the links run strictly one after another, outermost first. The validation
 * link reports duplicate-name errors and their repair to the validation throttle and to the
 * affected component's presenter. The program link keeps the symbol tracking told which program
 * owns which name. Both treat an old-name count of 1 as a remaining holder that is now unique, and
 * a new-name count of 2 as a clash that has just arisen.
 */
using System.Threading.Tasks;
using AgentModel.Contract;
using EditorModule.Messages.Events;
using FunctionalProgramming;
using StEditor.Application.Messages;
using StEditor.Application.Properties;
using UniformResourceName;
using EditorModule.Messages;
using EditorModule.MessageSystem;
using PresenterManager = StEditor.Application.Messages.PresenterManager;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// This is a recursive data structure which should be built from the bottom.
/// i.e.
/// ..new NameIntersectionEventProducer(... , new NameIntersectionEventProducer(...))
/// </summary>
public abstract class NameIntersectionEventProducer
{
    /// <summary>
    /// Null ends the chain.
    /// </summary>
    private NameIntersectionEventProducer _next;

    protected NameIntersectionEventProducer(NameIntersectionEventProducer next = null)
    {
        _next = next;
    }
    
    /// <summary>
    /// A link's own events are awaited before the next link starts, so an exception here stops the
    /// rest of the chain.
    /// </summary>
    public async Task Produce(
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName)
    {
        await ProduceEvents(componentUIdsWithNewName, componentUIdsWithOldName);
        if (_next != null)
        {
            await _next.Produce(componentUIdsWithNewName, componentUIdsWithOldName);
        }
    }
    
    protected abstract Task ProduceEvents(
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName);
}

public sealed class NameIntersectionValidationEventProducer : NameIntersectionEventProducer
{

    private Guid _componentUId;
    private string _newName;
    private Urn _senderPluginUrn;
    private IAgent _componentValidationThrottle;
    private IReplyAgent _presenterManager;

    public NameIntersectionValidationEventProducer(Guid componentUId, string newName, Urn senderPluginUrn, 
        IAgent componentValidationThrottle, IReplyAgent presenterManager, NameIntersectionEventProducer next = null)
        : base(next)
    {
        _componentUId = componentUId;
        _newName = newName;
        _senderPluginUrn = senderPluginUrn;
        _componentValidationThrottle = componentValidationThrottle;
        _presenterManager = presenterManager;
    }

    protected override async Task ProduceEvents(
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName)
    {
        // The lists describe the state after the rename, so the renamed component is counted under
        // the new name; the filter in the count-2 case depends on this.
        var oldNameComponentCount = componentUIdsWithOldName.Count();
        var newNameComponentCount = componentUIdsWithNewName.Count();
        
        // When there is only a component left with the old name, hurray, the name intersection is fixed for it.
        if (oldNameComponentCount == 1)
        {
            // Example: A and B are both "P1" and A becomes "P2"; the old list is [B], so B's error
            // is cleared.
            await SendComponentErrorFixedEvents(componentUIdsWithOldName.Head);
        }
        
        // Let's see the state of the newName components.
        
        // If There is more than one with the new name, an error will be displayed for the current component
        if (newNameComponentCount > 1)
        {
            // With three or more holders, only the renamed component gets an error here, because
            // the others were reported when their clash arose.
            await SendComponentErrorDetectedEvents(_componentUId);
        }
        // If only one component has the new name, it was fixed if it used to be wrong
        else if (oldNameComponentCount > 0 && newNameComponentCount == 1)
        {
            // The old-name count must be above zero, because only then was the renamed component
            // part of a duplicate; a rename from a unique name to a unique name (0, 1) sends
            // nothing.
            await SendComponentErrorFixedEvents(_componentUId);
        }

        // When there is already another component with the new name (means were are now including two),
        // we display an error for this other component.
        if (newNameComponentCount == 2)
        {
            // At exactly two holders, the other one was unique until now and gets its first error.
            var theOtherComponent = componentUIdsWithNewName
                .Where(uid => uid != _componentUId);
            foreach (var c in theOtherComponent)
            {
                await SendComponentErrorDetectedEvents(c);
            }
        }
    }

    /// <summary>
    /// The throttle is sent the event first; only after that completes is the component's presenter
    /// looked up. If no presenter is found, nothing is shown. The title is formatted with the new
    /// name, which is also the name of every holder reported here.
    /// </summary>
    private Task SendComponentErrorDetectedEvents(Guid uid)
    {
        return _componentValidationThrottle
            .Send(new ComponentErrorDetectedEvent()
            {
                SenderPluginUrn = _senderPluginUrn,
                ComponentUId = uid,
            }).Then(() => _presenterManager.Ask<IAgent>(new PresenterManager.GetPresenterByComponentUId(uid))
                .AsOption()
                .Tap(presenter => 
                    presenter.Send(UpdateNameIntersectionError.WithError(Error.WithMessage(
                        Resources.DuplicateProgramName, 
                        string.Format(Resources.DuplicateProgramNameTitle, _newName)))))
            ).Ignore();
    }

    /// <summary>
    /// Follows the same order as the detected path, but tells the presenter that the name error is
    /// gone.
    /// </summary>
    private Task SendComponentErrorFixedEvents(Guid uid)
    {
        return _componentValidationThrottle
            .Send(new ComponentErrorFixedEvent()
            {
                SenderPluginUrn = _senderPluginUrn,
                ComponentUId = uid,
            }).Then(() => _presenterManager.Ask<IAgent>(new PresenterManager.GetPresenterByComponentUId(uid))
                .AsOption()
                .Tap(presenter => presenter.Send(UpdateNameIntersectionError.AsFixed()))
            ).Ignore();
    }
}

public sealed class NameIntersectionProgramEventProducer : NameIntersectionEventProducer
{
    private Guid _componentUId;
    private string _oldName;
    private string _newName;
    private Urn _senderPluginUrn;
    private IEventHandler _eventHandler;

    public NameIntersectionProgramEventProducer(Guid componentUId, string oldName, string newName,
        Urn senderPluginUrn, IEventHandler eventHandler, 
        NameIntersectionEventProducer next = null):base(next)
    {
        _componentUId = componentUId;
        _oldName = oldName;
        _newName = newName;
        _senderPluginUrn = senderPluginUrn;
        _eventHandler = eventHandler;
    }

    protected override async Task ProduceEvents(
        FList<Guid> componentUIdsWithNewName, FList<Guid> componentUIdsWithOldName)
    {
        var oldNameComponentCount = componentUIdsWithOldName.Count();
        var newNameComponentCount = componentUIdsWithNewName.Count();

        // Example: A and B are both "P1" and A becomes "P2"; B is announced again as program "P1",
        // since it is unique now.
        if (oldNameComponentCount == 1)
        {
            await _eventHandler.Send((Event)CreateProgramAddedEvent(
                _senderPluginUrn, componentUIdsWithOldName.Head, _oldName));
        }

        // An old-name count of 0 means the renamed component was the only holder of the old name,
        // so the symbol tracking already knew it.
        if (oldNameComponentCount == 0)
        {
            if (newNameComponentCount == 1)
            {
                // This signals that the symbol manager so far saw nothing and has to be updated with the new name 
                await _eventHandler.Send((Event)CreateComponentNameChangedEvent(
                    _senderPluginUrn, _componentUId, _oldName, _newName));
            }
            
            if (newNameComponentCount > 1)
            {
                // The renamed component joined a clash, so its old entry is dropped by name.
                await _eventHandler.Send((Event)CreateProgramRemovedEvent(_senderPluginUrn, _oldName));
            }
        }
        else if (newNameComponentCount == 1)
        {
            // The component had been part of a duplicate under its old name, so it was untracked;
            // now that its new name is unique, it is added.
            await _eventHandler.Send((Event)CreateProgramAddedEvent(
                _senderPluginUrn, _componentUId, _newName));
        }

        if (newNameComponentCount == 2)
        {
            // The other holder was tracked under this name and is now duplicated. With counts (0,
            // 2), both the old-name and the new-name removals are sent, in that order.
            await _eventHandler.Send((Event)CreateProgramRemovedEvent(_senderPluginUrn, _newName));
        }
    }

    /// <summary>
    /// The event carries the old name separately, while the component carries the new name, so the
    /// receiver can find the entry and rename it.
    /// </summary>
    private static ComponentNameChangedEvent CreateComponentNameChangedEvent(Urn senderPluginUrn, Guid componentUId, 
        string oldName, string newName)
    {
        return new ComponentNameChangedEvent()
        {
            SenderPluginUrn = senderPluginUrn,
            OldName = oldName,
            Component = new ProgramComponent{UniqueId = componentUId, Name = newName}
        };
    }

    private static ProgramRemovedEvent CreateProgramRemovedEvent(Urn senderPluginUrn, string programName)
    {
        return new ProgramRemovedEvent()
        {
            SenderPluginUrn = senderPluginUrn,
            ProgramName = programName
        };
    }

    private static ProgramAddedEvent CreateProgramAddedEvent(
        Urn senderPluginUrn, Guid componentUId, string programName)
    {
        return new ProgramAddedEvent()
        {
            SenderPluginUrn = senderPluginUrn,
            ProgramName = programName,
            ComponentUId = componentUId
        };
    }
}
