/*
 * Turns serialized program, function and function block data back into domain objects. Each
 * handler asks the serializer agent for a snapshot and hands a new aggregate built from it to the
 * matching repository. Along with the aggregate it passes a completion callback that appends the
 * snapshot to the event store and then replies success. A serializer error is reported on the
 * caller's channel as a SystemErrorResult instead. Only the program path also announces the
 * addition to other plugins.
 */
namespace StEditor.Application.ApplicationLayer;

using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Messages.EventStore;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using global::UniformResourceName;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using System;
using System.Threading.Tasks;

internal class OpenFromFileService : IOpenFromFileService
{
    private readonly IReplyAgent<ISerializerMessage> _serializer;
    private readonly IRepositoryAgent<Program> _programCodeRepo;
    private readonly IRepositoryAgent<Function> _functionRepo;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
    private readonly IEventStore _eventStore;
    private readonly IEventHandler _eventHandler;

    public OpenFromFileService(
        IReplyAgent<ISerializerMessage> serializer,
        IRepositoryAgent<Program> programCodeRepo,
        IRepositoryAgent<Function> functionRepo,
        IRepositoryAgent<FunctionBlock> functionBlockRepo,
        IEventStore eventStore,
        IEventHandler eventHandler)
    {
        _serializer = serializer;
        _programCodeRepo = programCodeRepo;
        _eventStore = eventStore;
        _eventHandler = eventHandler;
        _functionRepo = functionRepo;
        _functionBlockRepo = functionBlockRepo;
    }

    /// <summary>
    /// The success reply and the ProgramAddedEvent are sent together through Task.WhenAll, so they
    /// go out concurrently. Both come after the snapshot append, which sits earlier in the same
    /// chain.
    /// </summary>
    public Task Handle(DeserializeProgram c)
    {
        // The one snapshot feeds the Program aggregate, the event-store stream named by its
        // UniqueId, and the ProgramAddedEvent fields. The reply goes to Header.ReturnChannel,
        // whereas the function and function block handlers reply on c.Channel.
        return _serializer.Ask<Result<ProgramSnapshot>>(c)
            .Tap(snapshot => _programCodeRepo.Send(new CreateProgram(new Program(snapshot), null,
                _ => Prelude.Some(Unit.Default)
                    .Tap(_ => _eventStore.Send(new AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                    .Tap(_ => Task.WhenAll(
                        c.Header.ReturnChannel.Send(SuccessfulResult.Instance).AsTask(),
                        _eventHandler.Send(new ProgramAddedEvent
                        {
                            SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
                            ProgramName = snapshot.Name,
                            ComponentUId = snapshot.ProgramComponentUId
                        }))))))
            .MatchError(ex => c.Header.ReturnChannel.Send(new SystemErrorResult(ex)).AsTask());
    }

    public Task Handle(DeserializeFunction c)
    {
        // Follows the program handler's flow without the ProgramAddedEvent: create through the
        // function repository, append the snapshot, then reply on c.Channel. An error result skips
        // all three steps and sends a SystemErrorResult.
        return _serializer.Ask<Result<FunctionSnapshot>>(c)
            .Tap(snapshot => _functionRepo.Send(new CreateFunction(
                new Function(snapshot), null,
                _ => Prelude.Some(Unit.Default)
                    .Tap(_ => _eventStore.Send(new AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                    .Tap(_ => c.Channel.Send(SuccessfulResult.Instance).AsTask()))))
            .MatchError(ex => c.Channel.Send(new SystemErrorResult(ex)).AsTask());
    }

    public Task Handle(DeserializeFunctionBlock c)
    {
        // Mirrors the function handler for function blocks, using the function block repository
        // and a FunctionBlock built from the snapshot.
        return _serializer.Ask<Result<FunctionBlockSnapshot>>(c)
            .Tap(snapshot => _functionBlockRepo.Send(new CreateFunctionBlock(new FunctionBlock(snapshot), null,
                _ => Prelude.Some(Unit.Default)
                    .Tap(_ => _eventStore.Send(new AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                    .Tap(_ => c.Channel.Send(SuccessfulResult.Instance).AsTask()))))
            .MatchError(ex => c.Channel.Send(new SystemErrorResult(ex)).AsTask());
    }
}
