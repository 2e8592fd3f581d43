/*
 * Tests for changing and removing variables, rolling components back to a snapshot, and resetting
 * repositories, all run through services taken from an Editor test host. Each test builds
 * components, triggers a job through a service or a rollback orchestrator, and then checks the
 * effects. Those effects arrive asynchronously, so the tests poll with Editor.Eventually until
 * they show up in the presenter's received messages, the recorded IDE events or the repository.
 * Helpers at the end add, change and rename, and each ends with an Ask to the repository, which
 * the test awaits.
 */
using AgentModel;
using AgentModel.Contract;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Domain.ProgramCode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.FunctionBlockRepository;
using StEditor.Application.Messages.FunctionRepository;
using StEditor.Application.Messages.ProgramCodeRepository;
using StEditor.Hosts;
using ChangeVariableByUId = StEditor.Application.Messages.ChangeVariableByUId;
using RemoveVariable = StEditor.Application.Messages.VariableEditorPresenter.RemoveVariable;
using RemoveVariableByUId = StEditor.Application.Messages.VariableEditorPresenter.RemoveVariableByUId;

namespace StEditor.Application.Tests;

/// <summary>J11 roll back, J14 change a variable, J15 remove a variable, J16 reset.</summary>
public sealed class VariableJobsTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test gets its own Editor, and Dispose
    /// releases it afterwards.
    /// </summary>
    private readonly Editor _editor = new();

    public void Dispose() => _editor.Dispose();

    [Fact]
    public async Task ChangeVariable_ChangesItAndTellsThePresenterAndTheIde()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var variable = await AddVariable(uid);
        var presenter = NewPresenter(uid);

        // Both the empty property and the empty array of variables in error leave the edit
        // unconstrained. The default value "42" is later read back through ToString.
        await Change(uid, variable, "Speed", "VAR", "INT", "", [], presenter, defaultValue: "42");

        await Editor.Eventually(() => presenter.Received.OfType<UpdateErrors>().Any());
        // Single requires exactly one UpdateErrors message, and an empty error list means INT was
        // accepted as a type.
        Assert.Empty(presenter.Received.OfType<UpdateErrors>().Single().Errors);
        var changed = Assert.Single((await Program(uid)).GetAllVariables());
        Assert.Equal(("Speed", "INT", "42"), (changed.Name, changed.TypeName, changed.DefaultValue?.ToString()));
        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableChangedEvent>().Any());
        var changedEvent = _editor.Events.Events.OfType<VariableChangedEvent>().Single();
        // The event carries the edited variable's UId, its new name, a valid flag and the owning
        // program's name.
        Assert.Equal((variable, "Speed", true, "Main"), (changedEvent.VariableUId, changedEvent.VariableName, changedEvent.IsValid, changedEvent.ProgramName));
    }

    [Fact]
    public async Task ChangeVariable_WithAnInvalidType_ShowsAnErrorNotAnException()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var variable = await AddVariable(uid);
        var presenter = NewPresenter(uid);

        // An unknown type name must be reported as a validation error, not thrown.
        await Change(uid, variable, "Speed", "VAR", "NOSUCHTYPE", "", [], presenter);

        await Editor.Eventually(() => presenter.Received.OfType<UpdateErrors>().Any());
        var error = Assert.Single(presenter.Received.OfType<UpdateErrors>().Single().Errors);
        // The error is tied to exactly one property, VariableTypeName.
        Assert.Equal("VariableTypeName", string.Join(",", error.PropertyNames));
        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableChangedEvent>().Any());
        Assert.False(_editor.Events.Events.OfType<VariableChangedEvent>().Single().IsValid);
        // The editor's error handler stays empty, which shows that nothing threw.
        Assert.Empty(_editor.Errors.Errors);
    }

    /// <summary>
    /// The other variable flips: into a name clash when the edit takes its name, out of one when
    /// the presenter showed it in error and the edit ends the clash.
    /// </summary>
    [Theory]
    [InlineData("Other", false, false)]
    [InlineData("Speed", true, true)]
    public async Task ChangeVariable_AlsoReportsTheVariablesWhoseErrorStateFlipped(string newName, bool otherWasInError, bool isValid)
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var edited = await AddVariable(uid);
        var other = await AddVariable(uid);
        // The other variable is named "Other" first, which produces the first
        // VariableChangedEvent. That event is awaited so the later count starts from one.
        await Change(uid, other, "Other", "VAR", "INT", "", [], NewPresenter(uid));
        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableChangedEvent>().Any());
        var presenter = NewPresenter(uid);

        // In the first case, renaming the edited variable to "Other" creates a clash. In the
        // second, the edit passes both UIds as previously in error and renames to "Speed", which
        // ends the clash.
        await Change(uid, edited, newName, "VAR", "INT", "", otherWasInError ? [edited, other] : [], presenter);

        // Three events means the one from setup plus one each for the edited and the flipped
        // variable. Skip(1) drops the setup event.
        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableChangedEvent>().Count() == 3);
        var events = _editor.Events.Events.OfType<VariableChangedEvent>().Skip(1).ToList();
        // Both variables must report the same validity: false when they now clash, true when the
        // clash has ended.
        Assert.Equal(isValid, events.Single(e => e.VariableUId == edited).IsValid);
        Assert.Equal(isValid, events.Single(e => e.VariableUId == other).IsValid);
    }

    [Fact]
    public async Task RemoveVariable_RemovesItThenTellsThePresenterAndTheIde()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var variable = await AddVariable(uid);
        var kept = await AddVariable(uid);
        var presenter = NewPresenter(uid);

        await _editor.Get<IRemoveVariableService>().Handle(new RemoveVariableByUId(variable, uid, presenter));

        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableRemovedEvent>().Any());
        // The presenter is awaited separately from the IDE event because the two may arrive in
        // either order.
        await Editor.Eventually(() => presenter.Received.Any());
        var removed = Assert.Single(presenter.Received.OfType<RemoveVariable>());
        Assert.Equal(variable, removed.VariableUId);
        // Removing a variable with no clash leaves no variable errors to pass on.
        Assert.Empty(removed.VariableErrors);
        Assert.Equal(kept, Assert.Single((await Program(uid)).GetAllVariables()).UniqueId);
        Assert.Equal(variable, _editor.Events.Events.OfType<VariableRemovedEvent>().Single().VariableUId);
    }

    [Fact]
    public async Task RemoveVariable_WithAnUnknownVariable_GoesToTheErrorHandler()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        await AddVariable(uid);
        var presenter = NewPresenter(uid);

        // A random UId names no variable in the program.
        await _editor.Get<IRemoveVariableService>().Handle(new RemoveVariableByUId(Guid.NewGuid(), uid, presenter));

        // The failure goes to the editor's error handler as an InvalidOperationException, and the
        // program, the presenter and the events all stay untouched.
        await Editor.Eventually(() => _editor.Errors.Errors.OfType<InvalidOperationException>().Any());
        Assert.Single((await Program(uid)).GetAllVariables());
        Assert.Empty(presenter.Received);
        Assert.Empty(_editor.Events.Events.OfType<VariableRemovedEvent>());
    }

    [Fact]
    public async Task RollbackProgram_BringsNameAndVariablesBackToTheSnapshot()
    {
        var (uid, changed, removed) = (Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        // Opening from written files gives two BOOL variables with known UIds, so the rollback can
        // be checked against them.
        await _editor.OpenProgram(uid, _editor.WriteFiles("Main", "PROGRAM Main\nEND_PROGRAM",
            [Editor.Variable("VAR_1", "BOOL", changed), Editor.Variable("VAR_2", "BOOL", removed)]));
        var program = await Program(uid);
        // The snapshot is taken before any edits; rollback must make the program equal to it
        // again.
        var snapshot = program.CreateSnapshot();
        await _editor.Get<IRemoveVariableService>().Handle(new RemoveVariableByUId(removed, uid, NewPresenter(uid)));
        var added = await AddVariable(uid); // takes the removed one's name
        await Change(uid, changed, "Speed", "VAR", "INT", "", [], NewPresenter(uid));
        // The rename is made directly in the repository, so it bypasses the change services.
        await Rename<Program>(uid, new UpdateProgramByComponentUId(uid, p => Execute(p, new Rename(p.ComponentName.WithName("Pump")))));
        // The current event count marks where the events raised by the rollback begin.
        var events = _editor.Events.Events.Count;

        var (reply, header) = await Rollback(f => f.CreateForProgram, uid);

        var result = Assert.IsType<RollbackComponentChangesResult>(reply);
        Assert.Equal((uid, "Main"), (result.Component!.UniqueId, result.Component.Name));
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        // Snapshot equality covers both the name (Pump back to Main) and the variables.
        Assert.Equal(snapshot, program.CreateSnapshot());
        var raised = _editor.Events.Events.Skip(events).ToList();
        // Rollback reverses each edit with a matching event: the removed variable is added back,
        // the added one is removed, and the changed one is changed back.
        Assert.Equal(removed, Assert.Single(raised.OfType<VariableAddedEvent>()).VariableUId);
        Assert.Equal(added, Assert.Single(raised.OfType<VariableRemovedEvent>()).VariableUId);
        Assert.Equal(changed, Assert.Single(raised.OfType<VariableChangedEvent>()).VariableUId);
        // Rollback also asks for diagnostics on the program's file in the POU folder.
        Assert.Contains(_editor.Get<DiagnosticService>().Requests, r => r.FileName == Path.Combine(_editor.PouFolder, "Main.st"));
        Assert.Empty(_editor.Errors.Errors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task RollbackFunctionOrFunctionBlock_BringsTheNameBackAndTellsTheIde(bool functionBlock)
    {
        var uid = Guid.NewGuid();
        var (_, header) = await _editor.Open(f => functionBlock ? f.CreateForFunctionBlock : f.CreateForFunction, uid,
            _editor.WriteFiles("Scale", functionBlock ? "FUNCTION_BLOCK Scale\nEND_FUNCTION_BLOCK" : "FUNCTION Scale : INT\nEND_FUNCTION"));
        // Opening completes asynchronously, so the test waits for the header before renaming.
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        await (functionBlock
            ? Rename<FunctionBlock>(uid, new UpdateFunctionBlockByComponentUId(uid, b => Execute(b, new Rename(b.ComponentName.WithName("Other")))))
            : Rename<Function>(uid, new UpdateFunctionByComponentUId(uid, f => Execute(f, new Rename(f.ComponentName.WithName("Other"))))));

        var (reply, _) = await Rollback(f => functionBlock ? f.CreateForFunctionBlock : f.CreateForFunction, uid);

        Assert.Equal("Scale", Assert.IsType<RollbackComponentChangesResult>(reply).Component!.Name);
        // Single shows that the direct repository rename raised no name event. Only the rollback
        // raised one, with "Other" as the old name.
        var renamed = Assert.Single(_editor.Events.Events.OfType<ComponentNameChangedEvent>());
        Assert.Equal(("Other", uid), (renamed.OldName, renamed.Component!.UniqueId));
    }

    [Fact]
    public async Task Rollback_OfAComponentWithNoSnapshot_AnswersASystemError()
    {
        var uid = Guid.NewGuid();
        // CreateProgram is used here, and the program is not opened from files as in the rollback
        // test.
        await _editor.CreateProgram("Main", uid);

        var (reply, header) = await Rollback(f => f.CreateForProgram, uid);

        // The reply is a SystemErrorResult, the error handler records an
        // InvalidOperationException, and the program keeps its name.
        Assert.IsType<SystemErrorResult>(reply);
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Contains(_editor.Errors.Errors, e => e is InvalidOperationException);
        Assert.Equal("Main", (await Program(uid)).ComponentName.Value);
    }

    [Fact]
    public async Task ResetAll_ClearsEveryPartAndAnswersOnceAllHaveSignalled()
    {
        await _editor.Initialize();
        var first = Guid.NewGuid();
        await _editor.CreateProgram("Main", first);
        // "Main" and "main" differ only in case.
        await _editor.CreateProgram("main", Guid.NewGuid());
        var throttle = _editor.Get<ValidationThrottle>();
        // The wait ends once the throttle holds two name errors after both programs are created.
        // The reset must clear them.
        await Editor.Eventually(() => throttle.NameErrors.Count == 2);
        var channel = new MessageChannel<SuccessfulResult>();

        await _editor.Get<IResetAllService>().ResetAll(channel);

        // Editor.Reply reads one answer from the channel, and it must be the shared
        // SuccessfulResult instance.
        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        Assert.Null(await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(first)));
        // After the reset, loading breakpoints from the debug mode repository answers null.
        Assert.Null(await _editor.Get<IRepositoryAgent<DebugMode>>().Ask<FunctionalProgramming.FList<Breakpoint>>(new LoadBreakpoints()));
        Assert.Empty(throttle.NameErrors);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task ResetFunctionOrFunctionBlockRepository_ClearsThatRepositoryOnly(bool functionBlock)
    {
        var program = Guid.NewGuid();
        var function = Guid.NewGuid();
        var block = Guid.NewGuid();
        await _editor.CreateProgram("Main", program);
        var creator = _editor.Get<IAddNewComponentService>();
        var created = new MessageChannel<CreateComponentResult>();
        // Both creations reply on the same channel, so the two Replies below consume one result
        // each, in whatever order they arrive.
        await creator.CreateNewFunction("Scale", function, _editor.PouFolder, new ReturnAddressHeader<CreateComponentResult>(created));
        await creator.CreateNewFunctionBlock("Motor", block, _editor.PouFolder, new ReturnAddressHeader<CreateComponentResult>(created));
        await Editor.Reply(created);
        await Editor.Reply(created);
        var channel = new MessageChannel<SuccessfulResult>();

        var reset = _editor.Get<IResetAllService>();
        await (functionBlock ? reset.ResetFunctionBlockRepository(channel) : reset.ResetFunctionRepository(channel));

        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        var functionLeft = await _editor.Get<IRepositoryAgent<Function>>().Ask(new LoadComponentByComponentUId(function));
        var blockLeft = await _editor.Get<IRepositoryAgent<FunctionBlock>>().Ask(new LoadComponentByComponentUId(block));
        // Resetting the function block repository leaves the function in place and removes the
        // block; resetting the function repository does the reverse.
        Assert.Equal((functionBlock, !functionBlock), (functionLeft is not null, blockLeft is not null));
        // The program repository is never touched by either reset.
        Assert.NotNull(await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(program)));
    }

    private Presenter NewPresenter(Guid uid) => new(uid, "", _editor.Errors, _editor.Get<IAgent<LogMessage>>());

    /// <summary>
    /// The null-forgiving operator assumes the program exists, so a missing program surfaces later
    /// as a NullReferenceException.
    /// </summary>
    private async Task<Program> Program(Guid uid) =>
        (await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid)))!;

    /// <summary>J13; answers the new variable's UId.</summary>
    private async Task<Guid> AddVariable(Guid uid)
    {
        // The UIds are captured before adding so that the new one can be found afterwards by set
        // difference.
        var before = (await Program(uid)).GetAllVariables().Select(v => v.UniqueId).ToList();
        await _editor.Get<IAddNewVariableService>().Handle(new AddNewVariableByComponentUId(uid, NewPresenter(uid)));
        // The predicate is synchronous, so it blocks on Result; the wait ends when the variable
        // count has grown by one.
        await Editor.Eventually(() => Program(uid).Result.GetAllVariables().Count() == before.Count + 1);
        // Except against the earlier UIds leaves exactly the added variable's UId, and Single
        // asserts there is only one.
        return (await Program(uid)).GetAllVariables().Select(v => v.UniqueId).Except(before).Single();
    }

    /// <summary>J14; returns once the program repository has handled the change.</summary>
    private async Task Change(Guid uid, Guid variable, string name, string scope, string type, string property,
        Guid[] withErrors, Presenter presenter, string defaultValue = "")
    {
        // The two fixed arguments, 0 and the empty string, are passed as they stand in every test.
        await _editor.Get<IChangeVariableService>().Handle(new ChangeVariableByUId(
            variable, uid, 0, name, scope, type, defaultValue, property, "", withErrors, presenter));
        // The reply to this load is not used.
        await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid));
    }

    /// <summary>A rename made in the repository, as J8 would; returns once the repository has run it.</summary>
    private async Task Rename<T>(Guid uid, object update)
    {
        // The update is typed as object, so any update message for the repository of T can be
        // sent.
        await _editor.Get<IRepositoryAgent<T>>().Send(update);
        await _editor.Get<IRepositoryAgent<T>>().Ask(new LoadComponentByComponentUId(uid));
    }

    /// <summary>
    /// The repository update delegates expect a Task, so this runs the command synchronously and
    /// returns an already completed task.
    /// </summary>
    private static Task Execute(AggregateRoot<Guid> aggregate, AggregateCommand command)
    {
        aggregate.Execute(command);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The create argument picks a factory method, such as CreateForProgram, that builds an
    /// orchestrator from a context.
    /// </summary>
    private async Task<(object Reply, CompletionHeader Header)> Rollback(
        Func<IRollbackComponentOrchestratorFactory, Func<RollbackComponentContext, AgentModel.Implementations.Saga.IOrchestrator>> create,
        Guid uid)
    {
        var channel = new MessageChannel<RollbackComponentChangesResult>();
        // The header is returned as well, so callers can wait on its Completion after the reply
        // arrives.
        var header = new CompletionHeader();
        var orchestrator = create(_editor.Get<IRollbackComponentOrchestratorFactory>())(new RollbackComponentContext(uid, channel, header));
        // The reply is read only after Start has been awaited.
        await orchestrator.Start();
        return (await Editor.Reply(channel), header);
    }
}
