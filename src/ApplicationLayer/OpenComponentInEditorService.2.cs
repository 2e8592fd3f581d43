/*
 * Opens a stored program, function or function block in the editor. Each public method loads the
 * component by its UId from its repository, reads its source text through the serializer agent,
 * derives a ".st" file name and hands everything to a private presenter method that parses the
 * text. When parsing succeeds, that method sends an add-presenter message to the presenter manager
 * and a ProgramOpenedV2 message to the language server dispatcher. It then marks the presenter
 * saved when the serializer reports the snapshot as saved and the parsed instance name matches.
 * When parsing fails, it raises a ComponentBecameUnavailableEvent instead; only the program path
 * also validates variables against every known variable type.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Immutable;
using System.Threading.Tasks;
using AgentModel;
using FunctionalProgramming;
using EditorModule.MessageSystem;
using AgentModel.Contract;
using LanguageServerProxy.Messages;
using static FunctionalProgramming.Prelude;
using static FunctionalProgramming.OptionExtensions;

using StEditor.Application.Domain;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;

using EditorModule.Messages.Events;
using EditorMessages = EditorModule.Messages;

using AppMessages = StEditor.Application.Messages;
using static StEditor.Application.Messages.PresenterManager;

using UniformResourceName;

namespace StEditor.Application.ApplicationLayer
{
    internal sealed class OpenComponentInEditorService : IOpenComponentInEditorService
    {
        private readonly IAgent<Exception> _errorHandler;
        private readonly IRepositoryAgent<Program> _programCodeRepository;
        private readonly IRepositoryAgent<Function> _functionRepository;
        private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository;
        /// <summary>
        /// The presenter manager receives the add-presenter messages and answers
        /// GetPresenterByComponentUId with the presenter's agent, which MarkPresenterAsSaved relies
        /// on.
        /// </summary>
        private readonly IReplyAgent _presenterManager;
        /// <summary>
        /// Answers LoadAllVariableTypes with a VariableType array; only ShowProgramBy asks it, for
        /// validation and for the type names shown in the program presenter.
        /// </summary>
        private readonly IReplyAgent _variableTypeRepository;
        private readonly IValidateVariablesService _validateVariablesService;
        private readonly IReplyAgent<AppMessages.ISerializerMessage> _serializer;
        private readonly IEventHandler _eventHandler;
        private readonly IAgent<ILanguageServerMessage> _lspDispatcher;
        private readonly IParseSourceCodeService _parseSourceCodeService;

        /// <summary>
        /// The two IReplyAgent parameters share one type, so the InjectAgent attributes tell the
        /// injector which agent is the presenter manager and which is the variable type repository.
        /// </summary>
        public OpenComponentInEditorService(
            IAgent<Exception> errorHandler,
            IRepositoryAgent<Program> programCodeRepository,
            IRepositoryAgent<Function> functionRepository,
            IRepositoryAgent<FunctionBlock> functionBlockRepository,
            [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
            [InjectAgent(InjectingAgentType.VariableTypeRepository)]IReplyAgent variableTypeRepository,
            IValidateVariablesService validateVariablesService,
            IReplyAgent<AppMessages.ISerializerMessage> serializer,
            IAgent<ILanguageServerMessage> lspDispatcher,
            IParseSourceCodeService parseSourceCodeService,
            IEventHandler eventHandler)
        {
            _errorHandler = errorHandler;
            _programCodeRepository = programCodeRepository;
            _functionRepository = functionRepository;
            _functionBlockRepository = functionBlockRepository;
            _presenterManager = presenterManager;
            _validateVariablesService = validateVariablesService;
            _serializer = serializer;
            _lspDispatcher = lspDispatcher;
            _parseSourceCodeService = parseSourceCodeService;
            _variableTypeRepository = variableTypeRepository;
            _eventHandler = eventHandler;
        }

        /// <summary>
        /// Lift combines the loaded program with the variable type list. A missing program, a
        /// missing type list or a source read that yields nothing throws InvalidOperationException
        /// inside the TryCatch wrapper, so the failure comes back through the returned result. The
        /// validation result then picks the branch: its errors branch opens the presenter with
        /// those errors translated for display, while its exception branch only forwards the
        /// exception to the error handler and opens nothing. A template such as "Main.prg" becomes
        /// the file name "Main.st".
        /// </summary>
        public Task<Result<Unit>> ShowProgramBy(Guid componentUId) =>
            TryCatch(
                () => Lift(
                    (programCodeOpt, variableTypesOpt) => programCodeOpt
                        .IfNone(() => throw new InvalidOperationException())
                        .Map(async programCode => (programCode, programSourceCode: await _serializer
                            .Ask<Option<string>>(new AppMessages.ReadSourceCodeFile(programCode.FileNameTemplate))
                            .GetOrElse(() => throw new InvalidOperationException())))
                        .Tap(tuple =>
                            variableTypesOpt
                                .IfNone(() => throw new InvalidOperationException())
                                .Tap(variableTypes => _validateVariablesService
                                    .ValidateBy(tuple.programCode, variableTypes)
                                    .Match(
                                        errors => AsOption(Path.ChangeExtension(tuple.programCode.FileNameTemplate, "st"))
                                            .IfNone(() => throw new InvalidOperationException())
                                            .Tap(fileName => AddNewProgramPresenter(
                                                tuple.programSourceCode,
                                                fileName,
                                                ImmutableList.Create(tuple.programCode.GetAllVariables().Select(VariableData.From).ToArray()),
                                                ImmutableList.Create(variableTypes.Select(type => type.Name).ToArray()),
                                                Translator.To(errors),
                                                tuple.programCode.CreateSnapshot())),
                                        ex => _errorHandler.Send(ex))))
                        .Ignore(),
                    AsOption(_programCodeRepository.Ask(new AppMessages.LoadComponentByComponentUId(componentUId))),
                    AsOption(_variableTypeRepository.Ask<VariableType[]>(new AppMessages.LoadAllVariableTypes()))).Unwrap());

        /// <summary>
        /// Same lookup as ShowProgramBy but without variable validation. The Tap step receives the
        /// source only when the serializer's read yields a value, so no presenter is added for an
        /// empty read rather than an exception being thrown. A missing function, or a null from
        /// Path.ChangeExtension, throws InvalidOperationException inside TryCatch.
        /// </summary>
        public Task<Result<Unit>> ShowFunctionBy(Guid componentUId) =>
            TryCatch(
                () => AsOption(_functionRepository.Ask(new AppMessages.LoadComponentByComponentUId(componentUId)))
                    .Match(
                        function => _serializer
                            .Ask<Option<string>>(new AppMessages.ReadSourceCodeFile(function.FileNameTemplate))
                            .Tap(sourceCode =>
                                AsOption(Path.ChangeExtension(function.FileNameTemplate, "st"))
                                   .Match(
                                        fileName => AddNewFunctionPresenter(sourceCode, fileName, function.CreateSnapshot()),
                                        () => throw new InvalidOperationException()))
                            .Ignore(),
                        () => throw new InvalidOperationException()));

        /// <summary>
        /// Mirrors ShowFunctionBy, using the function block repository and presenter.
        /// </summary>
        public Task<Result<Unit>> ShowFunctionBlockBy(Guid componentUId) =>
            TryCatch(
                () => AsOption(_functionBlockRepository.Ask(new AppMessages.LoadComponentByComponentUId(componentUId)))
                    .Match(
                        functionBlock => _serializer
                            .Ask<Option<string>>(new AppMessages.ReadSourceCodeFile(functionBlock.FileNameTemplate))
                            .Tap(sourceCode =>
                                AsOption(Path.ChangeExtension(functionBlock.FileNameTemplate, "st"))
                                   .Match(
                                        fileName => AddNewFunctionBlockPresenter(sourceCode, fileName, functionBlock.CreateSnapshot()),
                                        () => throw new InvalidOperationException()))
                            .Ignore(),
                        () => throw new InvalidOperationException()));

        /// <summary>
        /// The source is parsed first, and a parse exception is routed to the failure branch
        /// instead of propagating. On success, the presenter message and the language server open
        /// message are sent together, with "st" as the language id. After that, the presenter is
        /// marked saved only if the serializer says this snapshot was saved and the parsed instance
        /// name equals the snapshot name by ordinal comparison. For example, "Main" against "main"
        /// fails that check, so the presenter stays unsaved.
        /// </summary>
        private Task AddNewProgramPresenter(
            string programSourceCode,
            string fileName,
            IImmutableList<VariableData> variables,
            IImmutableList<string> typeNames,
            IImmutableList<VariableError> errors,
            ProgramSnapshot snapshot) =>
            TryCatch(() => _parseSourceCodeService.ParseProgram(programSourceCode))
                .Match(
                    componentData => Some(Task
                        .WhenAll(
                            _presenterManager.Send(new AddNewProgramPresenter(snapshot.ProgramComponentUId, componentData, variables, typeNames, errors, Path.GetFileNameWithoutExtension(fileName), fileName)),
                            _lspDispatcher.Send(new ProgramOpenedV2(programSourceCode, CreateFileUri(fileName), "st"))))
                        .Tap(async t =>
                            await AsOption(await _serializer
                                .Ask<bool>(new AppMessages.HasProgramBeenSaved(snapshot)))
                                .If(saved => saved && string.Equals(componentData.InstanceName, snapshot.Name, StringComparison.Ordinal), _ => MarkPresenterAsSaved(snapshot.ProgramComponentUId))),
                    async ex =>
                    {
                        // A program that fails to parse is both reported unavailable and announced
                        // as removed, with the two events sent concurrently. The function and
                        // function block paths only raise the unavailable event.
                        await Task.WhenAll(
                            MarkComponentAsUnavailable(snapshot.ProgramComponentUId, Constants.ProgramPluginName),
                            _eventHandler.Send(new ProgramRemovedEvent { ProgramName = snapshot.Name, SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName) }));
                    });

        /// <summary>
        /// Same parse, open and saved-check sequence as AddNewProgramPresenter, but without
        /// variables, type names or errors. The saved check uses HasFunctionBeenSaved.
        /// </summary>
        private Task AddNewFunctionPresenter(string functionSourceCode, string fileName, FunctionSnapshot snapshot) =>
            TryCatch(() => _parseSourceCodeService.ParseFunction(functionSourceCode))
                .Match(
                    componentData => Some(Task
                        .WhenAll(
                            _presenterManager.Send(new AddNewFunctionPresenter(snapshot.FunctionComponentUId, componentData, Path.GetFileNameWithoutExtension(fileName), fileName)),
                            _lspDispatcher.Send(new ProgramOpenedV2(functionSourceCode, CreateFileUri(fileName), "st"))))
                        .Tap(async t =>
                            await AsOption(await _serializer
                                .Ask<bool>(new AppMessages.HasFunctionBeenSaved(snapshot)))
                                .If(saved => saved && string.Equals(componentData.InstanceName, snapshot.Name, StringComparison.Ordinal), _ => MarkPresenterAsSaved(snapshot.FunctionComponentUId))),
                    ex => MarkComponentAsUnavailable(snapshot.FunctionComponentUId, Constants.FunctionPluginName));

        /// <summary>
        /// Function block counterpart of AddNewFunctionPresenter. The saved check uses
        /// HasFunctionBlockBeenSaved, and a parse failure marks the block unavailable under the
        /// function block plugin name.
        /// </summary>
        private Task AddNewFunctionBlockPresenter(string functionBlockSourceCode, string fileName, FunctionBlockSnapshot snapshot) =>
            TryCatch(() => _parseSourceCodeService.ParseFunctionBlock(functionBlockSourceCode))
                .Match(
                    componentData => Some(Task
                        .WhenAll(
                            _presenterManager.Send(new AddNewFunctionBlockPresenter(snapshot.FunctionBlockComponentUId, componentData, Path.GetFileNameWithoutExtension(fileName), fileName)),
                            _lspDispatcher.Send(new ProgramOpenedV2(functionBlockSourceCode, CreateFileUri(fileName), "st"))))
                        .Tap(async t =>
                            await AsOption(await _serializer
                                .Ask<bool>(new AppMessages.HasFunctionBlockBeenSaved(snapshot)))
                                .If(saved => saved && string.Equals(componentData.InstanceName, snapshot.Name, StringComparison.Ordinal), _ => MarkPresenterAsSaved(snapshot.FunctionBlockComponentUId))),
                    ex => MarkComponentAsUnavailable(snapshot.FunctionBlockComponentUId, Constants.FunctionBlockPluginName));

        /// <summary>
        /// Asks the presenter manager for the presenter registered under the component UId and
        /// sends it MarkAsSaved. When the manager answers with no presenter, this throws
        /// InvalidOperationException.
        /// </summary>
        private Task MarkPresenterAsSaved(Guid componentUId) =>
            AsOption(_presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(componentUId)))
                .Match(
                    presenter => presenter.Send(new AppMessages.MarkAsSaved()),
                    () => throw new InvalidOperationException());

        /// <summary>
        /// The plugin name becomes the namespace-specific string of the sender URN, so receivers
        /// can tell which plugin's component became unavailable.
        /// </summary>
        private Task MarkComponentAsUnavailable(Guid componentUId, string pluginName) =>
            _eventHandler.Send(new ComponentBecameUnavailableEvent() { ComponentUId = componentUId, SenderPluginUrn = Urn.FromNss(pluginName) });

        private static string CreateFileUri(string fileName) => $"file:///{fileName}";
    }
}
