/*
 * Creates programs, functions and function blocks. The combined path must be under 260 characters.
 * The new component goes to its repository with a store callback, which writes the starter source
 * through the serializer and answers the caller on its return channel. The name is then looked up
 * in all three repositories, and the matching UIds go to a name-intersection producer that reports
 * duplicates through the validation throttle and the presenter manager. Programs also raise an
 * added or removed event, chosen by how many programs carry the name. An overlong path gets a
 * warning result, and nothing is stored.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Properties;
using EditorModule.Messages;
using EditorModule.Messages.Events;
using StEditor.Application.Messages.FunctionBlockRepository;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages.CommandResults;
using AgentModel;
using AgentModel.Contract;
using UniformResourceName;
using CreateProgram = StEditor.Application.Messages.ProgramCodeRepository.CreateProgram;
using CreateFunction = StEditor.Application.Messages.FunctionRepository.CreateFunction;
using CreateFunctionBlock = StEditor.Application.Messages.FunctionBlockRepository.CreateFunctionBlock;

namespace StEditor.Application.ApplicationLayer
{
    internal class AddNewComponentService : IAddNewComponentService
    {
        private readonly IRepositoryAgent<Program> _programCodeRepo;
        private readonly IRepositoryAgent<Function> _functionRepo;
        private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
        /// <summary>
        /// Receives the Serialize* messages, which carry starter source text built from resource
        /// templates.
        /// </summary>
        private readonly IAgent<ISerializerMessage> _serializer;
        private readonly IEventHandler _eventHandler;
        /// <summary>
        /// This field and the presenter manager are used only by the name-intersection producer.
        /// The InjectAgent attributes on the constructor select which agent each one is.
        /// </summary>
        private readonly IAgent _componentValidationThrottle;
        private readonly IReplyAgent _presenterManager;

        public AddNewComponentService(IRepositoryAgent<Program> programCodeRepo, IRepositoryAgent<Function> functionRepo, IRepositoryAgent<FunctionBlock> functionBlockRepo,
                                      IAgent<ISerializerMessage> serializer, IEventHandler eventHandler,
                                      [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager, [InjectAgent(InjectingAgentType.ComponentValidationThrottle)] IAgent componentValidationThrottle)
        {
            _programCodeRepo = programCodeRepo;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _serializer = serializer;
            _eventHandler = eventHandler;
            _presenterManager = presenterManager;
            _componentValidationThrottle = componentValidationThrottle;
        }

        /// <summary>
        /// The follow-up lookups are chained with Then, so they start only after the create
        /// message's Send task completes. The whole chain's result is then discarded with Ignore.
        /// </summary>
        public Task CreateNewProgram(string programName, Guid programComponentUId, string componentPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            // The combined folder plus name must be under 260 characters. For example, a
            // 7-character folder, a separator and a 252-character name total 260 and are rejected;
            // a 251-character name totals 259 and passes.
            var programFileName = Prelude.Some(Path.Combine(componentPath, programName)).Where(programFileName => programFileName.Length < Constants.MaxFileNameLength);
            // On Some, the path is stored and the names are checked. On None, a
            // UserProjectErrorResult with warning code 0 and the program plugin name is sent, and
            // no repository is contacted.
            return programFileName.Match(
                programFileName => _programCodeRepo.Send(new CreateProgram(Program.Create(Guid.NewGuid(), new Name(value: programName, fileName: programFileName), programComponentUId),
                    snapshot => HandleProgramStored(snapshot, header.ReturnChannel)))
                .Then(() => _programCodeRepo.AsReplyAgent().Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName: programName)).AsOption()
                    .Tap(programUids => SendProgramEvent(programUids, programName, programComponentUId, Urn.FromNss(Constants.ProgramPluginName)))
                    .Bind(_ => LoadComponentUIdsByNameFromAllRepositories(programName))
                    .Tap(componentUIds => ProduceNameIntersectionEvents(programComponentUId, programName, componentUIds, Urn.FromNss(Constants.ProgramPluginName)))
                ).Ignore(),
                async () => await header.ReturnChannel.Send(new UserProjectErrorResult([new UserProjectError(Resources.FilePathIsGreaterThanAllowedTitle, Resources.FilePathIsGreaterThanAllowed + " " + Resources.ProgramWasNotCreated, new ErrorCode(ErrorCategory.Warning, 0), new object())], Constants.ProgramPluginName, programName))
            );
        }

        /// <summary>
        /// Follows the same flow as program creation, but sends no added or removed event. Only the
        /// cross-repository name lookup and duplicate reporting follow the store.
        /// </summary>
        public Task CreateNewFunction(string functionName, Guid functionComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            // Uses the same under-260-character limit on the combined path as programs.
            var functionFileName = Prelude.Some(Path.Combine(projectPath, functionName)).Where(functionFileName => functionFileName.Length < Constants.MaxFileNameLength);
            return functionFileName.Match(
                functionFileName => _functionRepo.Send(new CreateFunction(Function.Create(Guid.NewGuid(), new Name(value: functionName, fileName: functionFileName), functionComponentUId),
                        snapshot => HandleFunctionStored(snapshot, header.ReturnChannel)))
                    .Then(() => LoadComponentUIdsByNameFromAllRepositories(functionName)
                        .Map(componentUIds => ProduceNameIntersectionEvents(functionComponentUId, functionName, componentUIds, Urn.FromNss(Constants.FunctionPluginName)))),
                async () => await header.ReturnChannel.Send(new UserProjectErrorResult([new UserProjectError(Resources.FilePathIsGreaterThanAllowedTitle, Resources.FilePathIsGreaterThanAllowed + " " + Resources.FunctionWasNotCreated, new ErrorCode(ErrorCategory.Warning, 0), new object())], Constants.FunctionPluginName, functionName))
            );
        }

        /// <summary>
        /// Follows the same flow and path limit as functions, using the function block repository
        /// and plugin name.
        /// </summary>
        public Task CreateNewFunctionBlock(string functionBlockName, Guid functionBlockComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            var functionBlockFileName = Prelude.Some(Path.Combine(projectPath, functionBlockName)).Where(functionBlockFileName => functionBlockFileName.Length < Constants.MaxFileNameLength);
            return functionBlockFileName.Match(
                functionBlockFileName => _functionBlockRepo.Send(new CreateFunctionBlock(FunctionBlock.Create(Guid.NewGuid(), new Name(value: functionBlockName, fileName: functionBlockFileName), functionBlockComponentUId),
                        snapshot => HandleFunctionBlockStored(snapshot, header.ReturnChannel)))
                    .Then(() => LoadComponentUIdsByNameFromAllRepositories(functionBlockName)
                        .Map(componentUIds => ProduceNameIntersectionEvents(functionBlockComponentUId, functionBlockName, componentUIds, Urn.FromNss(Constants.FunctionBlockPluginName)))),
                async () => await header.ReturnChannel.Send(new UserProjectErrorResult([new UserProjectError(Resources.FilePathIsGreaterThanAllowedTitle, Resources.FilePathIsGreaterThanAllowed + " " + Resources.FunctionBlockWasNotCreated, new ErrorCode(ErrorCategory.Warning, 0), new object())], Constants.FunctionBlockPluginName, functionBlockName))
            );
        }

        /// <summary>
        /// Runs as the repository's store callback. It writes the starter source (the
        /// ProgramSourceCode template with the name filled in) and replies to the caller at the
        /// same time. The returned task finishes only when both are done. The reply lists the one
        /// source file name and, for programs only, the display name.
        /// </summary>
        private Task HandleProgramStored(ProgramSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            return Task.WhenAll(
                    _serializer.Send(new SerializeProgram(snapshot, fileName: snapshot.Name.FileName, sourceCode: string.Format(Resources.ProgramSourceCode, snapshot.Name.Value))),
                    channel.Send(new CreateComponentResult
                    {
                        Component = new ProgramComponent { UniqueId = snapshot.ProgramComponentUId, Name = snapshot.Name.Value },
                        FileNames = [
                            snapshot.Name.GetSourceCodeFileName(),
                        ]
                    }).AsTask()
                );
        }

        /// <summary>
        /// Function counterpart of the program callback. The reply's component holds only the UId,
        /// not the name.
        /// </summary>
        private Task HandleFunctionStored(FunctionSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            return Task.WhenAll(
                    _serializer.Send(new SerializeFunction(snapshot, fileName: snapshot.Name.FileName, sourceCode: string.Format(Resources.FunctionSourceCode, snapshot.Name.Value, "void"))),
                    channel.Send(new CreateComponentResult
                    {
                        Component = new FunctionComponent { UniqueId = snapshot.FunctionComponentUId },
                        FileNames = [
                            snapshot.Name.GetSourceCodeFileName(),
                        ]
                    }).AsTask()
                );
        }

        /// <summary>
        /// Function block counterpart of the program callback. It also replies with the UId only.
        /// </summary>
        private Task HandleFunctionBlockStored(FunctionBlockSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            return Task.WhenAll(
                    _serializer.Send(new SerializeFunctionBlock(snapshot, fileName: snapshot.Name.FileName, sourceCode: string.Format(Resources.FunctionBlockSourceCode, snapshot.Name.Value))),
                    channel.Send(new CreateComponentResult
                    {
                        Component = new FunctionBlockComponent { UniqueId = snapshot.FunctionBlockComponentUId },
                        FileNames = [
                            snapshot.Name.GetSourceCodeFileName(),
                        ]
                    }).AsTask()
                );
        }

        /// <summary>
        /// Asks the three repositories for UIds with this name and joins the lists in program,
        /// function, function block order, treating a null list as empty. For example, program
        /// [p1], function null and function block [b1] give [p1, b1]. The joined list is wrapped as
        /// an Option so callers can chain on it.
        /// </summary>
        private Task<Option<FList<Guid>>> LoadComponentUIdsByNameFromAllRepositories(string componentName)
        {
            return Prelude.Lift<FList<Guid>, FList<Guid>, FList<Guid>, Option<FList<Guid>>>(
                (programUids, functionUIds, functionBlockUids) => (programUids ?? FList.CreateRange<Guid>()).Concat(functionUIds ?? FList.CreateRange<Guid>()).Concat(functionBlockUids ?? FList.CreateRange<Guid>()).ToFList().AsOption())(
                _programCodeRepo.AsReplyAgent().Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName: componentName)),
                _functionRepo.AsReplyAgent().Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName: componentName)),
                _functionBlockRepo.AsReplyAgent().Ask<FList<Guid>>(new LoadComponentUIdsByName(componentName: componentName))
            );
        }

        /// <summary>
        /// Picks the event by how many programs carry the name. Zero raises
        /// InvalidOperationException. One sends ProgramAddedEvent with the component UId. Two sends
        /// ProgramRemovedEvent with no UId. Three or more send nothing.
        /// </summary>
        private Task SendProgramEvent(FList<Guid> programUids, string programName, Guid programComponentUId, Urn senderUrn)
        {
            return programUids.Count() switch
            {
                0 => throw new InvalidOperationException(),
                1 => _eventHandler.Send(new ProgramAddedEvent { SenderPluginUrn = senderUrn, ProgramName = programName, ComponentUId = programComponentUId }),
                2 => _eventHandler.Send(new ProgramRemovedEvent { SenderPluginUrn = senderUrn, ProgramName = programName }),
                _ => Task.CompletedTask,
            };
        }

        /// <summary>
        /// Builds a new producer on each call, bound to this component's UId, name and plugin URN.
        /// The UIds found by name go in as componentUIdsWithNewName, and componentUIdsWithOldName is always empty.
        /// </summary>
        private Task ProduceNameIntersectionEvents(Guid componentUId, string componentName, FList<Guid> duplicateNameComponentUIds, Urn senderPluginUrn)
        {
            return new NameIntersectionValidationEventProducer(
                    componentUId: componentUId,
                    newName: componentName,
                    senderPluginUrn: senderPluginUrn,
                    componentValidationThrottle: _componentValidationThrottle,
                    presenterManager: _presenterManager
                )
                .Produce(componentUIdsWithNewName: duplicateNameComponentUIds, componentUIdsWithOldName: FList.CreateRange<Guid>());
        }
    }
}
