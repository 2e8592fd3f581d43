/*
 * The start of the plug-in: the Ninject module that the IDE loads. It binds every service,
 * factory, repository and own agent of the application layer, one instance each. Agents that are
 * picked by InjectAgent carry the attribute's metadata key. What the IDE hands in (event handler,
 * language server, presenter manager, error handler, log agent, ...) is bound by the host.
 */
using AgentModel;
using AgentModel.Contract;
using Ninject;
using Ninject.Modules;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.ApplicationLayer.Debug;
using StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Infrastructure;
using StEditor.Application.Messages;

namespace StEditor.Application;

public sealed class StEditorApplicationModule : NinjectModule
{
    /// <summary>
    /// Ninject calls Load when the module is loaded into a kernel. Every binding is resolved
    /// lazily, so nothing is built before its first request, and the order of these Bind calls does
    /// not change how constructor dependencies between the classes resolve.
    /// </summary>
    public override void Load()
    {
        // Own agents.
        Bind<IRepositoryAgent<Program>>().To<ProgramRepository>().InSingletonScope();
        // Each aggregate type has its own closed IRepositoryAgent<T> binding, so a consumer picks
        // the repository by the type argument it asks for. InSingletonScope gives every request in
        // the kernel the same repository instance.
        Bind<IRepositoryAgent<Function>>().To<FunctionRepository>().InSingletonScope();
        Bind<IRepositoryAgent<FunctionBlock>>().To<FunctionBlockRepository>().InSingletonScope();
        Bind<IRepositoryAgent<DebugMode>>().To<DebugModeRepository>().InSingletonScope();
        // This binding is under the untyped IReplyAgent, so only its metadata tells it apart. If
        // another IReplyAgent binding exists, a request with no metadata constraint is ambiguous
        // and Ninject throws. The key is typeof(InjectAgentAttribute).FullName, so moving or
        // renaming that attribute type changes the key stored here.
        Bind<IReplyAgent>().To<VariableTypeRepository>().InSingletonScope()
            .WithMetadata(typeof(InjectAgentAttribute).FullName, InjectingAgentType.VariableTypeRepository);
        // The serializer's single lifetime comes from this self-binding. Without InSingletonScope
        // here, the next line would hand out a new Serializer on each resolution.
        Bind<Serializer>().ToSelf().InSingletonScope();
        // ToMethod has no scope of its own and calls Kernel.Get each time, so both interfaces
        // resolve to the one Serializer from the line above.
        Bind<IAgent<ISerializerMessage>, IReplyAgent<ISerializerMessage>>().ToMethod(c => c.Kernel.Get<Serializer>());

        // Domain and own services.
        Bind<IParseSourceCodeService>().To<ParseSourceCodeService>().InSingletonScope();
        // These services are singletons too, so any field they keep is shared by all consumers in
        // the kernel.
        Bind<IGenerateUniqueVariableNameService>().To<GenerateUniqueVariableNameService>().InSingletonScope();
        Bind<IValidateVariablesService>().To<ValidateVariablesService>().InSingletonScope();
        Bind<IActualizeBreakpointService>().To<ActualizeBreakpointService>().InSingletonScope();

        // Services.
        Bind<IInitializeStEditorService>().To<InitializeStEditorService>().InSingletonScope();
        Bind<IAddNewComponentService>().To<AddNewComponentService>().InSingletonScope();
        Bind<IAddNewVariableService>().To<AddNewVariableService>().InSingletonScope();

        // Components.
        Bind<IOpenFromFileServiceOrchestratorFactory>().To<OpenFromFileServiceOrchestratorFactory>().InSingletonScope();
        Bind<IOpenComponentInEditorService>().To<OpenComponentInEditorService>().InSingletonScope();
        Bind<ISaveComponentService>().To<SaveComponentService>().InSingletonScope();
        Bind<IBuildComponentService>().To<BuildComponentService>().InSingletonScope();
        Bind<IRemoveComponentService>().To<RemoveComponentService>().InSingletonScope();

        // Names.
        Bind<IRenameComponentOrchestratorFactory>().To<RenameComponentOrchestratorFactory>().InSingletonScope();
        // The factories are bound here, not the orchestrators they create. Only the factory
        // instance is shared, and each created object's lifetime is left to the factory.
        Bind<ISyncComponentNameOrchestratorFactory>().To<SyncComponentNameOrchestratorFactory>().InSingletonScope();
        Bind<IChangeFileNameService>().To<ChangeFileNameService>().InSingletonScope();
        Bind<IVerifyComponentOrchestratorFactory>().To<VerifyComponentOrchestratorFactory>().InSingletonScope();

        // Variables and state.
        Bind<IChangeVariableService>().To<ChangeVariableService>().InSingletonScope();
        Bind<IRemoveVariableService>().To<RemoveVariableService>().InSingletonScope();
        Bind<IRollbackComponentOrchestratorFactory>().To<RollbackComponentOrchestratorFactory>().InSingletonScope();
        Bind<IResetAllService>().To<ResetAllService>().InSingletonScope();

        // Online mode.
        Bind<IEnableOnlineModeOrchestratorFactory>().To<EnableOnlineModeOrchestratorFactory>().InSingletonScope();
        Bind<IDisableOnlineModeServiceFactory>().To<DisableOnlineModeServiceFactory>().InSingletonScope();
        Bind<IUpdateOnlineVariableService>().To<UpdateOnlineVariableService>().InSingletonScope();
        Bind<IChangeOnlineVariableService>().To<ChangeOnlineVariableService>().InSingletonScope();
        Bind<IVerifyOnlineVariableService>().To<VerifyOnlineVariableService>().InSingletonScope();
        Bind<IRemoveOnlineVariablesServiceFactory>().To<RemoveOnlineVariablesServiceFactory>().InSingletonScope();

        // Debugging.
        Bind<IAddNewBreakpointServiceFactory>().To<AddNewBreakpointServiceFactory>().InSingletonScope();
        // Each new interface needs its own Bind line. Ninject cannot construct an unbound
        // interface, so a constructor that asks for one fails at activation.
        Bind<IRemoveBreakpointServiceFactory>().To<RemoveBreakpointServiceFactory>().InSingletonScope();
        Bind<IUpdateBreakpointCollectionServiceFactory>().To<UpdateBreakpointCollectionServiceFactory>().InSingletonScope();
        Bind<IUpdateComponentBreakpointsService>().To<UpdateComponentBreakpointsService>().InSingletonScope();
        Bind<IPollBreakpointsService>().To<PollBreakpointsService>().InSingletonScope();
        Bind<IUpdateDebuggerLocationServiceFactory>().To<UpdateDebuggerLocationServiceFactory>().InSingletonScope();
        Bind<IShowDebuggerLocationOrchestratorFactory>().To<ShowDebuggerLocationOrchestratorFactory>().InSingletonScope();
        Bind<IRemoveDebuggerLocationServiceFactory>().To<RemoveDebuggerLocationServiceFactory>().InSingletonScope();
    }
}
