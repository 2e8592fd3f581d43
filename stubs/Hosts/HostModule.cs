// Stand-in for what the IDE hands the plug-in: binds the host stand-ins and the framework's own services.
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using EditorModule.MessageSystem;
using LanguageServerProxy.Messages;
using Ninject;
using Ninject.Modules;
using StEditor.Application;
using StEditor.Application.ApplicationLayer;

namespace StEditor.Hosts;

/// <summary>
/// One singleton per stand-in, reachable by its own type and by the service type(s) src asks for;
/// the keyed agents carry the InjectAgent metadata on their IAgent and IReplyAgent bindings.
/// </summary>
public sealed class HostModule : NinjectModule
{
    public override void Load()
    {
        BindHost<EventHandler, IEventHandler>();
        BindHost<ErrorHandler, IAgent<Exception>>();
        BindHost<LogAgent, IAgent<LogMessage>>();
        BindHost<LanguageServer, IAgent<ILanguageServerMessage>>();
        BindHost<PlcAdapter, IOnlineVariableAdapter>();
        Bind<IDomainHandlers>().To<DomainHandlers>().InSingletonScope();
        Bind<IEventStore>().To<EventStore>().InSingletonScope();

        BindKeyed<PresenterManager>(InjectingAgentType.PresenterManager);
        BindKeyed<DiagnosticService>(InjectingAgentType.UpdateDiagnosticService);
        BindKeyed<ValidationThrottle>(InjectingAgentType.ComponentValidationThrottle);
    }

    private void BindHost<THost, TService>() where THost : TService
    {
        Bind<THost>().ToSelf().InSingletonScope();
        Bind<TService>().ToMethod(c => c.Kernel.Get<THost>());
    }

    private void BindKeyed<TAgent>(InjectingAgentType key) where TAgent : IReplyAgent
    {
        var metadataKey = typeof(InjectAgentAttribute).FullName!;
        Bind<TAgent>().ToSelf().InSingletonScope();
        Bind<IAgent>().ToMethod(c => c.Kernel.Get<TAgent>()).WithMetadata(metadataKey, key);
        Bind<IReplyAgent>().ToMethod(c => c.Kernel.Get<TAgent>()).WithMetadata(metadataKey, key);
    }
}
