/*
 * Handles rename requests for programs, functions and function blocks. Each public method sends an
 * update message to the matching repository, and that message carries a callback which receives
 * the loaded component. The callback builds the new path from the directory of the component's
 * file name template plus the new name, and rejects it if its .st form is too long. It then
 * executes a Rename command, takes a snapshot, tells the serializer to rename the file, asks
 * whether the component is saved and answers on the caller's return channel. Any exception inside
 * the callback is sent back as a SystemErrorResult instead, and rename events drive presenter
 * updates.
 */
using System.IO;
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Events;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.PresenterManager;
using StEditor.Application.Messages.ProgramCodeRepository;
using Ninject;
using StEditor.Application.Properties;
using UniformResourceName;

namespace StEditor.Application.ApplicationLayer;

/// implementation of the inbound services of the application layer.
internal sealed class RenameComponentService : BaseAgent, IRenameComponentService
{
   /// <summary>
   /// Repositories addressed by component id, one per component kind; each receives an update
   /// message whose callback gets the loaded component.
   /// </summary>
   private readonly IRepositoryAgent<Program> _programCodeRepo;
   private readonly IRepositoryAgent<Function> _functionRepo;
   private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
   /// <summary>
   /// Asked by component id for the open presenter whose displayed name must follow a rename.
   /// </summary>
   private readonly IReplyAgent _presenterManager;
   /// <summary>
   /// Receives the file rename commands and answers whether a snapshot has been saved; that answer
   /// is inverted into HasUnsavedChanges in the reply.
   /// </summary>
   private readonly IReplyAgent<ISerializerMessage> _serializeAgent;
   /// <summary>
   /// Creates the transactional handlers that route rename domain events to the presenter update
   /// and, for programs, to Handle.
   /// </summary>
   private readonly IDomainHandlers _domainHandlers;
   /// <summary>
   /// Carries the ProgramNameChangedEvent that Handle publishes with the sender plugin URN.
   /// </summary>
   private readonly IEventHandler _eventHandler;

   /// Constructor called via dependency injection.
   public RenameComponentService(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent,
                                 IRepositoryAgent<Program> programCodeRepo,
                                 IRepositoryAgent<Function> functionRepo,
                                 IRepositoryAgent<FunctionBlock> functionBlockRepo,
                                 [InjectAgent(InjectingAgentType.PresenterManager)] IReplyAgent presenterManager,
                                 IEventHandler eventHandler,
                                 IReplyAgent<ISerializerMessage> serializeAgent, IDomainHandlers domainHandlers)
      : base(errorHandler, logAgent)
   {
      _programCodeRepo = programCodeRepo;
      _functionRepo = functionRepo;
      _functionBlockRepo = functionBlockRepo;
      _presenterManager = presenterManager;
      _serializeAgent = serializeAgent;
      _domainHandlers = domainHandlers;
      _eventHandler = eventHandler;
   }

   /// <summary>
   /// Renames a program; unlike the function paths, no event handler travels with the update
   /// message, because RenameProgram registers its own ProgramRenamed handler.
   /// </summary>
   public Task RenameProgramBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel)
   {
      // The repository looks up the program by component id and passes it to the callback as code.
      return _programCodeRepo.Send(new UpdateProgramByComponentUId(componentUId,
                                                                   code =>
                                                                   {
                                                                      // Any exception from RenameProgram, including the
                                                                      // path length and missing directory checks, reaches
                                                                      // the caller as a SystemErrorResult on the same
                                                                      // channel that would otherwise carry the
                                                                      // RenameComponentResult.
                                                                      return Prelude
                                                                            .TryCatch(() => RenameProgram(code, newName,
                                                                                                          returnChannel))
                                                                            .MatchError(ex
                                                                                           => returnChannel
                                                                                             .Send(new
                                                                                                      SystemErrorResult(ex))
                                                                                             .AsTask());
                                                                   }));
   }

   /// <inheritdoc />
   public Task RenameFunctionBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel)
   {
      // The FunctionRenamed handler is passed along with the update message, so a function rename
      // updates only the presenter name and publishes no ProgramNameChangedEvent.
      return _functionRepo.Send(new UpdateFunctionByComponentUId(componentUId, function =>
      {
         return Prelude.TryCatch(() =>
                                  {
                                     // The new file keeps the template's directory and takes the
                                     // new name as its file name, e.g. template C:\proj\Add.st
                                     // with name Sum gives C:\proj\Sum, checked as C:\proj\Sum.st.
                                     Option<string> fileNameTemplate = Prelude.Some(function.FileNameTemplate);

                                     return fileNameTemplate
                                           .Tap(file => Path.GetDirectoryName(file)
                                                            .AsOption()
                                                            .Match(path =>
                                                                    {
                                                                       // Path.Combine gets only the bare name, so the
                                                                       // candidate has no extension until GenerateFileName
                                                                       // adds .st for the length check and for the reply.
                                                                       Option<string> newFileName = Prelude.Some(Path.Combine(path, newName));

                                                                       // The limit is measured on the .st form: a generated
                                                                       // path of 260 or more characters throws here, before
                                                                       // Execute, so the function keeps its old name and
                                                                       // the error goes back as a SystemErrorResult.
                                                                       newFileName = newFileName
                                                                                    .Where(newFileName => GenerateFileName(newFileName).Length < 260)
                                                                                    .OrElse(() =>
                                                                                             {
                                                                                                throw new
                                                                                                   InvalidOperationException($"{StEditor.Application.Properties.Resources.FilePathIsGreaterThanAllowed} {StEditor.Application.Properties.Resources.FunctionWasNotRenamed}");
                                                                                             });

                                                                       // The domain object is renamed first and only then
                                                                       // snapshotted, so the snapshot's name and file name
                                                                       // are the new ones. The serializer rename uses the
                                                                       // untouched template path captured as file as its
                                                                       // source and the snapshot's file name as its target.
                                                                       // The reply follows the saved-state question.
                                                                       return newFileName
                                                                             .Tap(newFileName => function
                                                                                                .Execute(new Rename(newName, newFileName)))
                                                                             .Map(_ => function.CreateSnapshot())
                                                                             .Tap(updatedSnapshot => Prelude
                                                                                                    .Some(Unit.Default)
                                                                                                    .Tap(_ => _serializeAgent
                                                                                                             .Send(new
                                                                                                                      RenameFunctionFile(file,
                                                                                                                       updatedSnapshot.FileName,
                                                                                                                       updatedSnapshot.UniqueId)))
                                                                                                    .Tap(_ => _serializeAgent
                                                                                                             .Ask<bool>(new
                                                                                                                           HasFunctionBeenSaved(updatedSnapshot))
                                                                                                             .AsOption()
                                                                                                             .Tap(hasSavedChanges
                                                                                                                     => SendRenameResult(updatedSnapshot
                                                                                                                             .FunctionComponentUId,
                                                                                                                                         updatedSnapshot.Name,
                                                                                                                                         updatedSnapshot.FileName,
                                                                                                                                         hasSavedChanges,
                                                                                                                                         returnChannel))));
                                                                    },
                                                                    () => throw new InvalidOperationException()))
                                           .Ignore();
                                  })
                         .MatchError(ex => returnChannel
                                          .Send(new SystemErrorResult(ex))
                                          .AsTask());
      }, _domainHandlers.RegisterTransactionalHandler<FunctionRenamed>(ev
                                                                          => TryUpdateStEditorPresenter(ev.NewName,
                                                                                                        ev.ComponentUId))));
   }

   /// <inheritdoc />
   public Task RenameFunctionBlockBy(Guid componentUId, string newName, IMessageChannel<RenameComponentResult> returnChannel)
   {
      // Follows RenameFunctionBy step for step; only the repository, the error resource, the
      // serializer commands and the renamed event type differ.
      return _functionBlockRepo.Send(new UpdateFunctionBlockByComponentUId(componentUId, functionBlock =>
      {
         return Prelude.TryCatch(() =>
                                  {
                                     // The current template path is kept as file because the
                                     // serializer needs it as the source of the file rename.
                                     Option<string> fileNameTemplate = Prelude.Some(functionBlock.FileNameTemplate);

                                     return fileNameTemplate
                                           .Tap(file => Path.GetDirectoryName(file)
                                                            .AsOption()
                                                            .Match(path =>
                                                                    {
                                                                       // Same layout as for functions: template directory
                                                                       // plus the bare new name, e.g. C:\proj\Timer.st with
                                                                       // name Delay gives C:\proj\Delay.
                                                                       Option<string> newFileName = Prelude.Some(Path.Combine(path, newName));

                                                                       newFileName = newFileName
                                                                                    .Where(newFileName => GenerateFileName(newFileName).Length < 260)
                                                                                    .OrElse(() =>
                                                                                             {
                                                                                                // Thrown before Execute, so the function block is
                                                                                                // left unchanged when the generated .st path is too
                                                                                                // long.
                                                                                                throw new
                                                                                                   InvalidOperationException($"{StEditor.Application.Properties.Resources.FilePathIsGreaterThanAllowed} {StEditor.Application.Properties.Resources.FunctionBlockWasNotRenamed}");
                                                                                             });

                                                                       // Rename, then snapshot, then serializer rename and
                                                                       // saved-state question, in that order, so every
                                                                       // later step sees the new name and file name.
                                                                       return newFileName
                                                                             .Tap(newFileName => functionBlock
                                                                                                .Execute(new Rename(newName, newFileName)))
                                                                             .Map(_ => functionBlock.CreateSnapshot())
                                                                             .Tap(updatedSnapshot => Prelude
                                                                                                    .Some(Unit.Default)
                                                                                                    .Tap(_ => _serializeAgent
                                                                                                             .Send(new
                                                                                                                      RenameFunctionBlockFile(file,
                                                                                                                       updatedSnapshot.FileName,
                                                                                                                       updatedSnapshot.UniqueId)))
                                                                                                    .Tap(_ => _serializeAgent
                                                                                                             .Ask<bool>(new
                                                                                                                           HasFunctionBlockBeenSaved(updatedSnapshot))
                                                                                                             .AsOption()
                                                                                                             .Tap(hasSavedChanges
                                                                                                                     => SendRenameResult(updatedSnapshot
                                                                                                                             .FunctionBlockComponentUId,
                                                                                                                                         updatedSnapshot.Name,
                                                                                                                                         updatedSnapshot.FileName,
                                                                                                                                         hasSavedChanges,
                                                                                                                                         returnChannel))));
                                                                    },
                                                                    () => throw new InvalidOperationException()))
                                           .Ignore();
                                  })
                         .MatchError(ex => returnChannel
                                          .Send(new SystemErrorResult(ex))
                                          .AsTask());
      }, _domainHandlers.RegisterTransactionalHandler<FunctionBlockRenamed>(ev
                                                                               => TryUpdateStEditorPresenter(ev.NewName,
                                                                                                             ev.ComponentUId))));
   }

   /// <summary>
   /// Runs inside the repository callback. After executing Rename it registers the ProgramRenamed
   /// handler itself and hands it the program's recorded events, whose callback is Handle. Only
   /// after that are the snapshot, the file rename and the reply produced.
   /// </summary>
   private Task RenameProgram(Program program, string newName,
                              IMessageChannel<RenameComponentResult> returnChannel)
   {
      return Prelude.Some(program.FileNameTemplate)
                    .Tap(fileName =>
                          {
                             // A template whose directory part is null, such as a root path like
                             // C:\, aborts the rename with an exception that RenameProgramBy turns
                             // into a SystemErrorResult.
                             string programPath = Path.GetDirectoryName(fileName) ??
                                                  throw new InvalidOperationException();

                             // e.g. template C:\proj\Main.st with name Motor gives C:\proj\Motor,
                             // checked and reported as C:\proj\Motor.st.
                             Option<string> newFileName = Prelude.Some(Path.Combine(programPath, newName));

                             // Candidates whose .st form has 260 or more characters throw before
                             // Execute, so the program keeps its old name.
                             return newFileName
                                   .Where(newFileName => GenerateFileName(newFileName).Length < 260)
                                   .OrElse(() =>
                                            {
                                               throw new
                                                  InvalidOperationException($"{StEditor.Application.Properties.Resources.FilePathIsGreaterThanAllowed} {StEditor.Application.Properties.Resources.ProgramWasNotRenamed}");
                                            })
                                   .Tap(newFileName => program
                                                      .Execute(new Rename(newName, newFileName)))
                                   .Map(_ => _domainHandlers.RegisterTransactionalHandler<ProgramRenamed>(Handle))
                                   .Tap(handler =>
                                         {
                                            // Delivers the events recorded on the program to the
                                            // newly registered handler.
                                            return handler.SendAllRecordedEvents(program);
                                         })
                                   .Map(_ => program.CreateSnapshot())
                                   .Tap(updatedSnapshot => _serializeAgent
                                                          .Send(new
                                                                   RenameProgramFile(fileName, updatedSnapshot.FileName,
                                                                       updatedSnapshot.UniqueId)))
                                   .Tap(updatedSnapshot => _serializeAgent
                                                          .Ask<bool>(new HasProgramBeenSaved(updatedSnapshot))
                                                          .AsOption()
                                                          .Tap(hasSavedChanges => SendRenameResult(
                                                                   updatedSnapshot.ProgramComponentUId,
                                                                   updatedSnapshot.Name,
                                                                   updatedSnapshot.FileName,
                                                                   hasSavedChanges,
                                                                   returnChannel)));
                          })
                    .Ignore();
   }

   /// <summary>
   /// Runs the presenter update and the ProgramNameChangedEvent publication together. The event
   /// carries old and new names and lists the new file in its .st form, e.g. C:\proj\Motor becomes
   /// C:\proj\Motor.st.
   /// </summary>
   private Task Handle(ProgramRenamed ev) =>
      Task.WhenAll(TryUpdateStEditorPresenter(ev.NewName, ev.ComponentUId),
                   _eventHandler.Send(new ProgramNameChangedEvent
                                      {
                                         SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
                                         NewName = ev.NewName,
                                         OldName = ev.OldName,
                                         ComponentUId = ev.ComponentUId,
                                         NewFileNames = [GenerateFileName(ev.NewFileName)]
                                      }));

   /// <summary>
   /// Shared by all three rename paths: sends UpdateName with the new name to the presenter that
   /// the presenter manager returns for the component id.
   /// </summary>
   private Task TryUpdateStEditorPresenter(string name, Guid componentUId)
   {
      return _presenterManager
            .Ask<IAgent>(new GetPresenterByComponentUId(componentUId))
            .AsOption()
            .Tap(presenter => presenter.Send(new UpdateName(name)))
            .Ignore();
   }

   /// <summary>
   /// Builds the success reply: FileNames holds the single .st path, and HasUnsavedChanges is the
   /// negation of the serializer's answer, so a saved component reports false.
   /// </summary>
   private static Task SendRenameResult(Guid componentUId, string newName, string fileName,
                                        bool hasSavedChanges,
                                        IMessageChannel<RenameComponentResult> returnChannel)
   {
      return returnChannel.Send(new RenameComponentResult
                                {
                                   ComponentUId = componentUId,
                                   NewName = newName,
                                   FileNames = [GenerateFileName(fileName)],
                                   HasUnsavedChanges = !hasSavedChanges
                                }).AsTask();
   }

   /// <summary>
   /// Path.ChangeExtension replaces an existing extension or appends one. C:\proj\Motor becomes
   /// C:\proj\Motor.st, and C:\proj\Motor.v2 also becomes C:\proj\Motor.st, because the text after
   /// the last dot counts as an extension.
   /// </summary>
   private static string GenerateFileName(string templateFileName) => Path.ChangeExtension(templateFileName, "st");
}
