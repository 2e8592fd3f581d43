/*
 * Renames the source file of a program, function or function block so that it matches the
 * component's name, then brings the editor and the language server in line. Each public method
 * runs inside a repository update: it renames the domain object and asks the serializer to rename
 * the file. Only from the serializer's success callback does it reopen the language server
 * document and update the open presenter, both at once, and then report the new file name. A
 * serializer failure goes back on the same return channel as a system error.
 */
using System;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using LanguageServerProxy.Messages;
using LanguageServerProxy.Messages.Commands;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Application.Messages.StEditorPresenter;
using GetSourceCode = StEditor.Application.Messages.StEditorPresenter.GetSourceCode;
using static FunctionalProgramming.Prelude;
// ReSharper disable PossibleMultipleEnumeration

namespace StEditor.Application.ApplicationLayer;

internal class ChangeFileNameService(
    IRepositoryAgent<Program> programRepository,
    IRepositoryAgent<Function> functionRepository,
    IRepositoryAgent<FunctionBlock> functionBlockRepository,
    IReplyAgent<ISerializerMessage> serializer,
    [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
    IAgent<ILanguageServerMessage> lspDispatcher) : IChangeFileNameService
{
    private readonly IRepositoryAgent<Program> _programRepository = programRepository;
    private readonly IRepositoryAgent<Function> _functionRepository = functionRepository;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepository = functionBlockRepository;
    private readonly IReplyAgent<ISerializerMessage> _serializer = serializer;
    private readonly IReplyAgent _presenterManager = presenterManager;
    private readonly IAgent<ILanguageServerMessage> _lspDispatcher = lspDispatcher;

    /// <summary>
    /// The lambda receives the program that the repository finds for componentUId. The old name is
    /// captured before Rename, so the serializer still gets the file name the program had before.
    /// The new name comes from WithFileNameFromName applied to the current component name.
    /// </summary>
    public Task ChangeProgramFileNameByName(Guid componentUId, IMessageChannel<ChangeFileNameByComponentResult> returnChannel) => _programRepository.Send(new UpdateProgramByComponentUId(componentUId, program =>
        Some<(Name oldName, Name newName)>((program.ComponentName, program.ComponentName.WithFileNameFromName()))
            .Tap(tuple => program.Execute(new Domain.ProgramCode.Commands.Rename(tuple.newName)))
            .Tap(async tuple =>
            {
                // The steps after the file rename run only inside the serializer's callbacks, so
                // the language server, the presenter and the caller are touched only after the
                // rename succeeds. On failure the error is wrapped in a SystemErrorResult, and no
                // ChangeFileNameByComponentResult is sent.
                await _serializer.Send(new RenameProgramFile(tuple.oldName.FileName, tuple.newName.FileName,
                    program.UniqueId, async () =>
                    {
                        // Both steps run concurrently and are awaited together, so the result
                        // below is sent only after the editor and the language server have both
                        // been given the new name.
                        await Task.WhenAll(this.ReopenLspServerDocument(tuple.newName, tuple.oldName, componentUId), this.UpdatePresenterByComponentUId(program.ProgramComponentUId, tuple.newName));
                        
                        // The reported file name is the new name's source code file name, the same
                        // one the document is reopened under.
                        await returnChannel.Send(new ChangeFileNameByComponentResult()
                        {
                            ComponentUId = program.ProgramComponentUId,
                            NewFileName = tuple.newName.GetSourceCodeFileName()
                        }).AsTask();
                    }, async error => await returnChannel.Send(new SystemErrorResult(error))));
            })
            .Ignore()));

    /// <summary>
    /// Same sequence as for programs, using the function repository and RenameFunctionFile with the
    /// same domain Rename command.
    /// </summary>
    public Task ChangeFunctionFileNameByName(Guid componentUId,
        IMessageChannel<ChangeFileNameByComponentResult> returnChannel) => _functionRepository.Send(new UpdateFunctionByComponentUId(componentUId, function =>
        Some<(Name oldName, Name newName)>((function.ComponentName, function.ComponentName.WithFileNameFromName()))
            .Tap(tuple => function.Execute(new Domain.ProgramCode.Commands.Rename(tuple.newName)))
            .Tap(async tuple =>
            {
                await _serializer.Send(new RenameFunctionFile(tuple.oldName.FileName, tuple.newName.FileName,
                    function.UniqueId, async () =>
                    {
                        await Task.WhenAll(this.ReopenLspServerDocument(tuple.newName, tuple.oldName, componentUId), this.UpdatePresenterByComponentUId(function.FunctionComponentUId, tuple.newName));

                        await returnChannel.Send(new ChangeFileNameByComponentResult()
                        {
                            ComponentUId = function.FunctionComponentUId,
                            NewFileName = tuple.newName.GetSourceCodeFileName()
                        }).AsTask();
                    }, async error => await returnChannel.Send(new SystemErrorResult(error))));
            })
            .Ignore()));

    /// <summary>
    /// Same sequence again for function blocks, reporting FunctionBlockComponentUId as the renamed
    /// component.
    /// </summary>
    public Task ChangeFunctionBlockFileNameByName(Guid componentUId,
        IMessageChannel<ChangeFileNameByComponentResult> returnChannel) => _functionBlockRepository.Send(new UpdateFunctionBlockByComponentUId(componentUId, functionBlock =>
        Some<(Name oldName, Name newName)>((functionBlock.ComponentName, functionBlock.ComponentName.WithFileNameFromName()))
            .Tap(tuple => functionBlock.Execute(new Domain.ProgramCode.Commands.Rename(tuple.newName)))
            .Tap(async tuple =>
            {
                await _serializer.Send(new RenameFunctionBlockFile(tuple.oldName.FileName, tuple.newName.FileName,
                    functionBlock.UniqueId, async () =>
                    {
                        await Task.WhenAll(this.ReopenLspServerDocument(tuple.newName, tuple.oldName, componentUId), this.UpdatePresenterByComponentUId(functionBlock.FunctionBlockComponentUId, tuple.newName));

                        await returnChannel.Send(new ChangeFileNameByComponentResult()
                        {
                            ComponentUId = functionBlock.FunctionBlockComponentUId,
                            NewFileName = tuple.newName.GetSourceCodeFileName()
                        }).AsTask();
                    }, async error => await returnChannel.Send(new SystemErrorResult(error))));
            })
            .Ignore()));

    /// <summary>
    /// If the presenter manager has no presenter for the component, AsOption yields nothing and no
    /// UpdateName is sent. Otherwise the presenter gets both the plain name value and the derived
    /// source file name.
    /// </summary>
    private Task UpdatePresenterByComponentUId(Guid componentUId, Name newName) =>
        _presenterManager.Ask<IAgent>(new GetPresenterByComponentUId(componentUId)).AsOption()
            .Tap(presenter => presenter.Send(new UpdateName(newName.Value, newName.GetSourceCodeFileName())))
            .Ignore();

    /// <summary>
    /// Moves the language server's view of the document from the old file name to the new one,
    /// using the text currently held by the component's presenter.
    /// </summary>
    private Task ReopenLspServerDocument(Name newName, Name oldName, Guid componentUId) => Some(newName.GetSourceCodeFileName()).Tap(fileName =>
        this._presenterManager.Ask<IReplyAgent>(new GetPresenterByComponentUId(componentUId)).AsOption()
            .Map(async presenter =>
            {
                // The content is read from the open presenter rather than from the file, so the
                // reopened document matches what the editor shows. A presenter that returns no
                // source code raises InvalidOperationException.
                var sourceCode = await presenter.Ask<string>(new GetSourceCode()).AsOption()
                    .GetOrElse(() => throw new InvalidOperationException());

                return await Some(presenter).Tap(async _ =>
                {
                    // Close for the old identifier is issued before open for the new one. Both
                    // commands use no-op success and failure callbacks, so their outcome does not
                    // change the result sent to the caller.
                    await _lspDispatcher.Send(new CloseDocumentCommand
                    {
                        Identifier = new FileIdentifier(oldName.GetSourceCodeFileName()),
                        OnSuccess = () => Task.CompletedTask,
                        OnFailure = () => Task.CompletedTask
                    });
                }).Tap(async _ => 
                {
                    // LanguageId "st" tells the language server to treat the content as structured
                    // text.
                    await _lspDispatcher.Send(new OpenDocumentCommand
                    {
                        Content = sourceCode,
                        Identifier = new FileIdentifier(fileName),
                        LanguageId = "st",
                        OnSuccess = () => Task.CompletedTask,
                        OnFailure = () => Task.CompletedTask
                    });
                });
            }).Ignore()).Ignore();
}
