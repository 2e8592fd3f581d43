/*
 * Opens a program, function or function block from source files as a saga. A configure method
 * picks the steps. The deserialize step asks the serializer for a snapshot and hands the rebuilt
 * domain object to its repository. The repository's persist callback then appends the snapshot to
 * the event store, records the component and advances the saga. Name-mismatch domain events raised
 * along the way are re-sent as integration events tagged with the kind's plugin URN. Every outcome
 * ends by sending the component or the recorded error to the caller's channel and then completing
 * the header.
 */
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Implementations;
using AgentModel.Implementations.Saga;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using ProgramCodeRepository = StEditor.Application.Messages.ProgramCodeRepository;
using FunctionRepository = StEditor.Application.Messages.FunctionRepository;
using FunctionBlockRepository = StEditor.Application.Messages.FunctionBlockRepository;
using UniformResourceName;
using static FunctionalProgramming.Prelude;

namespace StEditor.Application.ApplicationLayer;

/// <summary>
/// Request inputs shared by every step: the component id and file names go into the serializer
/// request, and the channel later receives either the result or the error before the header is
/// completed.
/// </summary>
public readonly struct OpenComponentContext(Guid componentUId, IImmutableList<string> fileNames,
    IMessageChannel<SuccessfulResult> resultChannel, AgentModel.Messages.CompletionHeader header)
{
    internal Guid ComponentUId { get; } = componentUId;
    internal IImmutableList<string> FileNames { get; } = fileNames;
    internal IMessageChannel<SuccessfulResult> ReturnChannel { get; } = resultChannel;
    public AgentModel.Messages.CompletionHeader Header { get; } = header;
}

internal sealed class OpenFromFileService : Orchestrator
{
    private readonly IReplyAgent<ISerializerMessage> _serializer;
    private readonly IRepositoryAgent<Program> _programCodeRepo;
    private readonly IRepositoryAgent<Function> _functionRepo;
    private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
    private readonly IEventStore _eventStore;
    private readonly IEventHandler _eventHandler;
    private readonly IDomainHandlers _domainHandlers;
    private readonly OpenComponentContext _context;
    /// <summary>
    /// Set only by HandleFailure; if it is still empty when the saga fails, OnSagaFailed reports a
    /// plain InvalidOperationException instead.
    /// </summary>
    private Option<Exception> _failureReason;
    /// <summary>
    /// Set by whichever persist callback runs; OnSagaCompleted unwraps it, so a successful saga
    /// relies on that callback having run first.
    /// </summary>
    private Option<ProjectComponent> _component;
    /// <summary>
    /// Set only on the program path, because only the program configuration has a step that reads
    /// it.
    /// </summary>
    private Option<string> _componentName;

    public OpenFromFileService(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent,
        IReplyAgent<ISerializerMessage> serializer, IRepositoryAgent<Program> programCodeRepository,
        IRepositoryAgent<Function> functionRepository,
        IRepositoryAgent<FunctionBlock> functionBlockRepository, IEventStore eventStore,
        IEventHandler eventHandler, IDomainHandlers domainHandlers,
        OpenComponentContext context) : base(errorHandler, logAgent)
    {
        _serializer = serializer;
        _programCodeRepo = programCodeRepository;
        _eventStore = eventStore;
        _eventHandler = eventHandler;
        _domainHandlers = domainHandlers;
        _functionRepo = functionRepository;
        _functionBlockRepo = functionBlockRepository;
        _context = context;
    }

    /// <summary>
    /// Programs get a second step after deserialization; the function and function block
    /// configurations stop after deserialization and never publish an added event.
    /// </summary>
    internal void ConfigureForProgram()
    {
        AddPivotingStep("DeserializeProgram", DeserializeProgram);
        AddRepeatableStep("PublishProgramAddedEventIfNoConflicts", PublishProgramAddedEventIfNoConflicts);
    }

    internal void ConfigureForFunction()
    {
        AddPivotingStep("DeserializeFunction", DeserializeFunction);
    }

    internal void ConfigureForFunctionBlock()
    {
        AddPivotingStep("DeserializeFunctionBlock", DeserializeFunctionBlock);
    }

    private Task DeserializeProgram()
    {
        // A successful Result goes on to repository creation; a failed one records the exception
        // and fails the saga.
        return _serializer.Ask<Result<ProgramSnapshot>>(new DeserializeProgram(_context.FileNames, _context.ComponentUId,
                _context.ReturnChannel))
            .Match(snapshot => UpdateCode(snapshot), HandleFailure);


        // Along with the domain object, the repository receives the persist callback and a
        // name-mismatch handler registered with the domain handlers, tagged with the program
        // plugin URN.
        Task UpdateCode(ProgramSnapshot snapshot) => _programCodeRepo.Send(
            new ProgramCodeRepository.CreateProgram(Program.FromSnapshot(snapshot), PersistToDatabase, _domainHandlers
                .RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameDetected>(
                    HandleNameMismatchWithFileNameDetected(Urn.FromNss(Constants.ProgramPluginName)))));

        // Invoked with the created program's snapshot. It appends the snapshot to the stream whose
        // id is the snapshot's UniqueId as a string. _componentName is assigned before
        // ContinueSaga because the following step unwraps it.
        Task PersistToDatabase(ProgramSnapshot snapshot)
        {
            return Some(Unit.Default)
                .Tap(_ => _eventStore.Send(
                    new AgentModel.Messages.EventStore.AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                .Tap(_ => _component = new ProgramComponent
                {
                    Name = snapshot.Name.Value,
                    UniqueId = snapshot.ProgramComponentUId
                })
                .Tap(_ => _componentName = snapshot.Name.Value)
                .Tap(_ => ContinueSaga())
                .Ignore();
        }
    }

    /// <summary>
    /// Returns a closure that turns a domain name-mismatch event into a message for the event
    /// handler. Elementary components produce a component event that carries the file name.
    /// Anything else produces an instance event keyed by InstanceUId, with no file name.
    /// </summary>
    private Func<Domain.Events.NameMismatchWithFileNameDetected, Task> HandleNameMismatchWithFileNameDetected(
        Urn senderPluginUrn)
    {
        return ev =>
        {
            NameMismatchWithFileNameDetected message = ev.ComponentName.IsElementaryComponent
                ? new ComponentNameMismatchWithFileNameDetectedEvent
                {
                    SenderPluginUrn = senderPluginUrn,
                    ComponentUId = ev.ComponentUId,
                    ComponentName = ev.ComponentName.Value,
                    FileName = ev.ComponentName.FileName
                }
                : new InstanceNameMismatchWithFileNameDetectedEvent
                {
                    SenderPluginUrn = senderPluginUrn,
                    InstanceUId = ev.ComponentUId,
                    InstanceName = ev.ComponentName.Value
                };

            return _eventHandler.Send(message);
        };
    }

    /// <summary>
    /// All three Ask calls are started before Lift combines them, so the repositories are queried
    /// concurrently. A null reply counts as an empty list: replies [a], null and [b] give [a, b].
    /// </summary>
    private Task<Option<FList<Guid>>> LoadComponentUIdsByNameFromAllRepositories(string componentName)
    {
        Task<FList<Guid>> programUids = _programCodeRepo.Ask<FList<Guid>>(
            new LoadComponentUIdsByName(componentName));

        Task<FList<Guid>> functionUIds = _functionRepo.Ask<FList<Guid>>(
            new LoadComponentUIdsByName(componentName));

        Task<FList<Guid>> functionBlockUids = _functionBlockRepo.Ask<FList<Guid>>(
            new LoadComponentUIdsByName(componentName));

        return Lift(
            (programUids, functionUIds, functionBlockUids) => (programUids ?? [])
                .Concat(functionUIds ?? [])
                .Concat(functionBlockUids ?? [])
                .ToFList().AsOption(),
            programUids,
            functionUIds,
            functionBlockUids);
    }

    private Task PublishProgramAddedEventIfNoConflicts()
    {
        // Exceptions and a missing id list both end in HandleFailure; otherwise the saga continues
        // whether or not the event was sent.
        return TryCatch(LoadComponentUIdsByNameFromRepositoryOrIgnore)
            .Match(_ => ContinueSaga(), HandleFailure);

        // A None from the lookup becomes a thrown InvalidOperationException, which TryCatch turns
        // into a failure result.
        Task<Option<Option<FList<Guid>>>> LoadComponentUIdsByNameFromRepositoryOrIgnore() =>
            LoadComponentUIdsByNameFromAllRepositories(_componentName.Unwrap())
                .IfNone(() => throw new InvalidOperationException())
                .Map(PublishByNameIfOnlyOneComponentWithNameExists);

        // The event goes out only when exactly one id across programs, functions and function
        // blocks has this name. For example, a function sharing the program's name makes the count
        // 2, and nothing is published.
        Task<Option<FList<Guid>>> PublishByNameIfOnlyOneComponentWithNameExists(FList<Guid> programUids)
        {
            return Some(programUids)
                .If(componentUids => componentUids.Count() == 1,
                    _ => _eventHandler.Send(new ProgramAddedEvent
                    {
                        SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
                        ProgramName = _componentName.Unwrap(),
                        ComponentUId = _context.ComponentUId
                    }));
        }
    }

    /// <summary>
    /// Unlike the other two kinds, this path is wrapped in TryCatch; the name passed to it resolves
    /// to the local function declared below, not to this method.
    /// </summary>
    private Task DeserializeFunction()
    {
        return TryCatch(DeserializeFunction).MatchError(HandleFailure);

        Task DeserializeFunction()
        {
            // A failed Result goes to HandleFailure, just as on the program path.
            return _serializer.Ask<Result<FunctionSnapshot>>(new DeserializeFunction(_context.ReturnChannel,
                    _context.FileNames, _context.ComponentUId))
                .Match(snapshot => UpdateCode(snapshot), HandleFailure);
        }

        Task UpdateCode(FunctionSnapshot snapshot) => _functionRepo.Send(
            new FunctionRepository.CreateFunction(Function.FromSnapshot(snapshot), PersistToDatabase,
                _domainHandlers.RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameDetected>(
                    HandleNameMismatchWithFileNameDetected(Urn.FromNss(Constants.FunctionPluginName)))));

        // Leaves _componentName unset, since no function step reads it; only the stream append and
        // _component assignment precede ContinueSaga.
        Task PersistToDatabase(FunctionSnapshot snapshot)
        {
            return Some(Unit.Default)
                .Tap(_ => _eventStore.Send(
                    new AgentModel.Messages.EventStore.AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                .Tap(_ => _component = new FunctionComponent
                {
                    UniqueId = snapshot.FunctionComponentUId,
                    Name = snapshot.Name.Value
                })
                .Tap(_ => ContinueSaga())
                .Ignore();
        }
    }

    /// <summary>
    /// Same flow as the program path, using function block messages and the function block plugin
    /// URN, but with no duplicate-name step afterwards.
    /// </summary>
    private Task DeserializeFunctionBlock()
    {
        return _serializer.Ask<Result<FunctionBlockSnapshot>>(
                new DeserializeFunctionBlock(_context.ReturnChannel, _context.FileNames, _context.ComponentUId))
            .Match(snapshot => UpdateCode(snapshot), HandleFailure);

        Task UpdateCode(FunctionBlockSnapshot snapshot) =>
            _functionBlockRepo.Send(new FunctionBlockRepository.CreateFunctionBlock(
                FunctionBlock.FromSnapshot(snapshot), PersistToDbAsync,
                _domainHandlers
                    .RegisterTransactionalHandler<Domain.Events.NameMismatchWithFileNameDetected>(
                        HandleNameMismatchWithFileNameDetected(Urn.FromNss(Constants.FunctionBlockPluginName)))));

        // Appends the snapshot to its stream and records the component before advancing, so
        // OnSagaCompleted can unwrap _component.
        Task PersistToDbAsync(FunctionBlockSnapshot snapshot)
        {
            return Some(Unit.Default)
                .Tap(_ => _eventStore.Send(
                    new AgentModel.Messages.EventStore.AppendSnapshotToStream(snapshot.UniqueId.ToString(), snapshot)))
                .Tap(_ => _component = new FunctionBlockComponent
                {
                    UniqueId = snapshot.FunctionBlockComponentUId,
                    Name = snapshot.Name.Value
                })
                .Tap(_ => ContinueSaga())
                .Ignore();
        }
    }

    /// <summary>
    /// The exception is stored before SagaFailure is called, so that OnSagaFailed can report the
    /// real cause.
    /// </summary>
    private Task HandleFailure(Exception error) =>
        Task.CompletedTask
            .Then(() => _failureReason = error)
            .Then(SagaFailure);

    /// <summary>
    /// The result is sent on the return channel first, and the header is completed only after that
    /// send.
    /// </summary>
    protected override Task OnSagaCompleted()
    {
        return _context.ReturnChannel
            .Send(new OpenComponentFromFileResult
            {
                Component = _component.Unwrap()
            })
            .AsTask()
            .Then(_context.Header.Complete);
    }

    /// <summary>
    /// Reports the stored exception, or an InvalidOperationException if none was recorded, then
    /// completes the header just as the success path does.
    /// </summary>
    protected override Task OnSagaFailed()
    {
        return _failureReason.Match(
                Some: reason => _context.ReturnChannel.SendError(reason),
                None: () => _context.ReturnChannel.SendError(new InvalidOperationException()))
            .AsTask()
            .Then(_context.Header.Complete);
    }
}
