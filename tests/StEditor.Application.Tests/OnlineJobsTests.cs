/*
 * Exercises the online-mode services: enabling and disabling online mode, routing live and
 * prepared values to program editors, changing and verifying prepared values, and removing online
 * variables. Each test gets a fresh Editor host. OpenProgram writes a program "Main" with a
 * two-line body and shows it, which gives a presenter that records what it receives. The stored
 * DebugMode is seeded by ChangeDebugMode. Proxy stands in for the user interface's online-variable
 * proxy and records its messages. Assertions read the PlcAdapter's reader state, messages sent to
 * the presenter manager and to the editor presenters, raised events and the DebugMode repository.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using AgentModel.Messages;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.Messages.OnlineMode;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Messages.OnlineVariablesMessage;
using StEditor.Application.Messages.StEditorPresenter;
using StEditor.Application.Properties;
using StEditor.Hosts;
using Breakpoint = StEditor.Application.Domain.DebugMode.Breakpoint;
using OnlineVariable = EditorModule.Messages.OnlineMode.OnlineVariable;
using PM = StEditor.Application.Messages.PresenterManager;
using ShownPossibleLocations = StEditor.Application.Messages.StEditorPresenter.UpdatePossibleBreakpointLocations;
using UpdatePossibleBreakpointLocations = StEditor.Application.Domain.DebugMode.Commands.UpdatePossibleBreakpointLocations;

namespace StEditor.Application.Tests;

/// <summary>
/// J17 enable online mode, J18 disable it, J19 live values, J20 prepared values, J21 value check,
/// J22 remove online variables.
/// </summary>
public sealed class OnlineJobsTests : IDisposable
{
    /// <summary>
    /// Two statement lines inside the program; together with the header they give lines for
    /// breakpoints and possible locations.
    /// </summary>
    private const string Body = "  x := 1;\n  y := 2;";

    private readonly Editor _editor = new();

    public void Dispose() => _editor.Dispose();

    private string MainFile => Path.Combine(_editor.PouFolder, "Main.st");

    [Fact]
    public async Task EnableOnlineMode_StartsTheReaderFitsTheBreakpointsAndSwitchesTheViews()
    {
        await _editor.Initialize();
        var uid = Guid.NewGuid();
        var presenter = await OpenProgram(uid);
        await _editor.AddBreakpoint(uid, 1, MainFile);
        var plc = _editor.Get<PlcAdapter>();
        // Seeds the PLC adapter with one value, which the enabled session should deliver through
        // its variable channel.
        plc.Variables = [new OnlineVariable { ComponentUId = uid, VariableUId = Guid.NewGuid(), Value = "42" }];
        var channel = new MessageChannel<EnableOnlineModeResult>();
        var possible = new PossibleBreakpoint
        {
            ComponentUId = uid,
            FileName = MainFile,
            Ranges = [new DocumentRange { Start = new DocumentPosition { Line = 1 }, End = new DocumentPosition { Line = 2 } }]
        };

        await _editor.Get<IEnableOnlineModeOrchestratorFactory>()
            .Create(new EnableOnlineModeContext(channel, [possible], 7, new CompletionHeader())).Start();

        var result = Assert.IsType<EnableOnlineModeResult>(await Editor.Reply(channel));
        Assert.Equal(uid, Assert.Single(result.ComponentUIds));
        var breakpoint = Assert.Single(result.Breakpoints);
        Assert.Equal((1u, 2u, true), (breakpoint.LineNumber, breakpoint.Offset, breakpoint.IsEnabled));
        // Reading the first value proves the reader was started and is wired to the seeded "42".
        Assert.Equal("42", (await result.VariableChannel!.Reader.ReadAsync()).Value);
        Assert.Equal(7, Assert.Single(_editor.Presenters.Received.OfType<PM.EnableOnlineMode>()).OnlineSessionId);
        Assert.Contains(_editor.Events.Events.OfType<ProgramMonitoringStartedEvent>(), e => e.ProgramComponentUId == uid);
        await Editor.Eventually(() => presenter.Received.OfType<ShownPossibleLocations>().Any());
        // Exactly one SetBreakpoints message, holding exactly one breakpoint, is sent to the
        // editor.
        var shown = Assert.Single(Assert.Single(presenter.Received.OfType<SetBreakpoints>()).Breakpoints);
        Assert.Equal((1, 2, BreakpointDisplayState.Enabled), (shown.LineNumber, shown.Offset, shown.State));
        Assert.Equal([1, 2], presenter.Received.OfType<ShownPossibleLocations>().Single().LineNumbers);
    }

    [Theory]
    [InlineData(false)] // no debug mode: the pivot fails
    [InlineData(true)] // the source of a possible breakpoint cannot be read
    public async Task EnableOnlineMode_WhenAStepAfterTheReaderFails_StopsTheReaderAndAnswersASystemError(bool missingSource)
    {
        // Without Initialize no debug mode is stored. With Initialize but an unknown component and
        // no file written, the possible breakpoint's source cannot be read.
        ImmutableArray<PossibleBreakpoint> possible = [];
        if (missingSource)
        {
            await _editor.Initialize();
            possible = [new PossibleBreakpoint { ComponentUId = Guid.NewGuid(), FileName = MainFile }];
        }
        var channel = new MessageChannel<EnableOnlineModeResult>();

        await _editor.Get<IEnableOnlineModeOrchestratorFactory>()
            .Create(new EnableOnlineModeContext(channel, possible, 7, new CompletionHeader())).Start();

        Assert.IsType<SystemErrorResult>(await Editor.Reply(channel));
        // The reader started before the failing step must be stopped exactly once.
        await Editor.Eventually(() => _editor.Get<PlcAdapter>().Stopped == 1);
        // The failure happens before the views switch, so the presenter manager never gets
        // EnableOnlineMode.
        Assert.Empty(_editor.Presenters.Received.OfType<PM.EnableOnlineMode>());
    }

    [Fact]
    public async Task EnableOnlineMode_WhenAStepAfterThePivotFails_StopsTheReaderToo()
    {
        await _editor.Initialize();
        await OpenProgram(Guid.NewGuid());
        // The program's editor stays open while its repository is cleared, so its monitoring cannot start.
        await _editor.Get<IRepositoryAgent<Domain.ProgramCode.Program>>().Send(new ResetRepository());
        var channel = new MessageChannel<EnableOnlineModeResult>();

        await _editor.Get<IEnableOnlineModeOrchestratorFactory>()
            .Create(new EnableOnlineModeContext(channel, [], 7, new CompletionHeader())).Start();

        Assert.IsType<SystemErrorResult>(await Editor.Reply(channel));
        // Here too the reader is stopped exactly once.
        await Editor.Eventually(() => _editor.Get<PlcAdapter>().Stopped == 1);
    }

    [Fact]
    public async Task DisableOnlineMode_RemovesTheDebuggerLocationDisablesTheBreakpointsAndSwitchesTheViewsBack()
    {
        await _editor.Initialize();
        var uid = Guid.NewGuid();
        var presenter = await OpenProgram(uid);
        var location = new BreakpointLocation(uid, 1, 2);
        // Seeds an enabled breakpoint, a debugger location and a possible location, so that
        // disabling has state to undo.
        await ChangeDebugMode(
            new AddNewBreakpoint(new Breakpoint(location, new EnabledDebug(new EnabledBreakpoint()), MainFile)),
            new UpdateDebuggerLocation(uid, 1),
            new UpdatePossibleBreakpointLocations(FList.CreateRange(location)));
        var channel = new MessageChannel<DisableOnlineModeResult>();
        var header = new CompletionHeader();

        await _editor.Get<IDisableOnlineModeServiceFactory>().Create(new DisableOnlineModeContext(header, channel)).Start();

        Assert.IsType<DisableOnlineModeResult>(await Editor.Reply(channel));
        // The reply can come before the saga ends, so the test waits for completion before
        // checking its effects.
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Single(_editor.Presenters.Received.OfType<PM.DisableOnlineMode>());
        await Editor.Eventually(() => presenter.Received.OfType<SetBreakpoints>().Any());
        Assert.Single(presenter.Received.OfType<RemoveDebuggerMarker>());
        Assert.Equal(location.LineNumber, Assert.Single(presenter.Received.OfType<SetBreakpoints>().Single().Breakpoints).LineNumber);
        var repository = _editor.Get<IRepositoryAgent<DebugMode>>();
        // Default here means no debugger location is stored anymore.
        Assert.Equal(default, await repository.Ask<Option<DebuggerLocation>>(new LoadDebuggerLocation()));
        // The breakpoint is kept but switched to DisabledDebug.
        Assert.IsType<DisabledDebug>(Assert.Single((await repository.Ask<FList<Breakpoint>>(new LoadBreakpoints()))!).State);
        // The possible locations for the component are cleared.
        Assert.Empty((await repository.Ask<FList<BreakpointLocation>>(new LoadPossibleLocationsByComponentUId(uid)))!);
    }

    [Fact]
    public async Task UpdateOnlineVariables_SendsEachOpenProgramItsOwnValuesAndAClosedOneNothing()
    {
        var open = Guid.NewGuid();
        var closed = Guid.NewGuid();
        // Only this program is shown; closed never gets an editor.
        var presenter = await OpenProgram(open);
        OnlineVariable[] values =
        [
            new() { ComponentUId = open, Value = "1" },
            new() { ComponentUId = closed, Value = "2" },
            new() { ComponentUId = open, Value = "3" }
        ];

        await _editor.Get<IUpdateOnlineVariableService>().UpdateOnlineVariables([.. values]);

        await Editor.Eventually(() => presenter.Received.OfType<UpdateOnlineVariables>().Any());
        // The open program receives only its own values, "1" and "3", in the order they were sent,
        // all in one message.
        Assert.Equal(["1", "3"], Assert.Single(presenter.Received.OfType<UpdateOnlineVariables>()).Variables.Select(v => v.Value));
        // The service still asks the presenter manager for the closed program's presenter and
        // sends nothing once none is found.
        Assert.Contains(_editor.Presenters.Received.OfType<PM.GetPresenterByComponentUId>(), m => m.ComponentUId == closed);
    }

    [Theory]
    [InlineData(typeof(UpdatePreparedValue))]
    [InlineData(typeof(ResetPreparedValue))]
    [InlineData(typeof(UpdatePreparedValueError))]
    public async Task PreparedValueStates_ReachTheOpenProgramsPresenterOnly(Type expected)
    {
        var open = Guid.NewGuid();
        var presenter = await OpenProgram(open);
        var variableUId = Guid.NewGuid();
        var service = _editor.Get<IUpdateOnlineVariableService>();
        Task Send(Guid componentUId) =>
            expected == typeof(UpdatePreparedValue) ? service.UpdatePreparedValue(variableUId, componentUId)
            : expected == typeof(ResetPreparedValue) ? service.ResetPreparedValue(variableUId, componentUId)
            : service.UpdatePreparedValueError(variableUId, componentUId, "out of range");

        // The first send targets a component without an editor; Assert.Single below proves that it
        // reached no presenter.
        await Send(Guid.NewGuid());
        await Send(open);

        await Editor.Eventually(() => presenter.Received.OfType<IOnlineVariableProxyMessage>().Any());
        Assert.IsType(expected, Assert.Single(presenter.Received.OfType<IOnlineVariableProxyMessage>()));
    }

    [Fact]
    public async Task ChangePreparedValue_SendsAValueToTheProxy()
    {
        var (proxy, presenter) = (new Proxy(), NewPresenter());
        var variableUId = Guid.NewGuid();

        await _editor.Get<IChangeOnlineVariableService>().ChangePreparedValue(variableUId, "5", true, proxy, presenter);

        var changed = Assert.IsType<VariablePreparedValueChanged>(Assert.Single(proxy.Received));
        // The value reaches the proxy unchanged, with IsForced taken from the true argument and
        // IsWriteImmediately false.
        Assert.Equal((variableUId, "5", false, true), (changed.VariableUId, changed.NewValue, changed.IsWriteImmediately, changed.IsForced));
        // A non-empty value is not a reset, so no reset event is raised.
        Assert.Empty(_editor.Events.Events.OfType<VariableValueWasResetEvent>());
    }

    [Fact]
    public async Task ChangePreparedValue_WithAnEmptyValue_ResetsItOnThePresenterAndTellsTheIde()
    {
        var (proxy, presenter) = (new Proxy(), NewPresenter());
        var variableUId = Guid.NewGuid();

        // An empty value counts as a reset: the presenter is told, the IDE gets an event and the
        // proxy gets nothing.
        await _editor.Get<IChangeOnlineVariableService>().ChangePreparedValue(variableUId, "", false, proxy, presenter);

        await Editor.Eventually(() => presenter.Received.OfType<ResetVariablePreparedValue>().Any());
        Assert.Equal(variableUId, presenter.Received.OfType<ResetVariablePreparedValue>().Single().VariableUId);
        Assert.Equal(variableUId, Assert.Single(_editor.Events.Events.OfType<VariableValueWasResetEvent>()).VariableUId);
        Assert.Empty(proxy.Received);
    }

    [Theory]
    [InlineData("12", true)]
    [InlineData("twelve", false)]
    public async Task VerifyValue_ShowsTheLanguageServersVerdictOnThePresenter(string value, bool isValid)
    {
        var presenter = NewPresenter();

        // The language server judges the value; a valid one gets an empty error message.
        await _editor.Get<IVerifyOnlineVariableService>().VerifyValue(value, "hash", false, 7, presenter);

        await Editor.Eventually(() => presenter.Received.OfType<ShowPreparedValueError>().Any());
        Assert.Equal(isValid ? "" : Resources.VariableValueValidationFailure,
            presenter.Received.OfType<ShowPreparedValueError>().Single().ErrorMessage);
    }

    [Fact]
    public async Task RemoveOnlineVariables_TellsTheComponentsPresenterAndAnswers()
    {
        var uid = Guid.NewGuid();
        var presenter = await OpenProgram(uid);
        Guid[] variables = [Guid.NewGuid(), Guid.NewGuid()];
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();

        await _editor.Get<IRemoveOnlineVariablesServiceFactory>()
            .Create(new RemoveOnlineVariablesContext(uid, variables.ToFList(), channel, header)).Start();

        // Assert.Same checks that the shared singleton instance is the reply.
        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        await Editor.Eventually(() => presenter.Received.OfType<RemoveOnlineVariables>().Any());
        // The presenter receives exactly the variable UIds that were passed in, in the same order.
        Assert.Equal(variables, presenter.Received.OfType<RemoveOnlineVariables>().Single().VariableUIds);
    }

    [Fact]
    public async Task RemoveOnlineVariables_OfAClosedComponent_AnswersASystemError()
    {
        var channel = new MessageChannel<SuccessfulResult>();

        await _editor.Get<IRemoveOnlineVariablesServiceFactory>()
            .Create(new RemoveOnlineVariablesContext(Guid.NewGuid(), [Guid.NewGuid()], channel, new CompletionHeader())).Start();

        // With no editor open for the component, the saga answers a SystemErrorResult whose
        // exception is an InvalidOperationException.
        Assert.IsType<InvalidOperationException>(Assert.IsType<SystemErrorResult>(await Editor.Reply(channel)).Exception);
    }

    /// <summary>Opens the program "Main" whose body is Body from its files (J3) and shows it in an editor (J4).</summary>
    private async Task<Presenter> OpenProgram(Guid uid)
    {
        // Main.st is written first and then opened, so the program is stored before its editor is
        // shown.
        await _editor.OpenProgram(uid, _editor.WriteFiles("Main", $"PROGRAM Main\n{Body}\nEND_PROGRAM", []));
        return await _editor.Show(uid);
    }

    /// <summary>
    /// A presenter with a fresh UId that belongs to no stored program, used where a service only
    /// needs a target to reply to.
    /// </summary>
    private Presenter NewPresenter() => new(Guid.NewGuid(), "", _editor.Errors, _editor.Get<IAgent<LogMessage>>());

    /// <summary>Runs the commands on the stored DebugMode; later messages to the repository queue behind them.</summary>
    private Task ChangeDebugMode(params AggregateCommand[] commands) =>
        _editor.Get<IRepositoryAgent<DebugMode>>().Send(new UpdateDebugMode(
            debugMode =>
            {
                // Commands run in the given order, so a breakpoint is added before the locations
                // that refer to it.
                foreach (var command in commands)
                {
                    debugMode.Execute(command);
                }
                return Task.CompletedTask;
            },
            () => Task.CompletedTask,
            ex => throw ex));

    /// <summary>The online variable proxy of the user interface: keeps what it is sent.</summary>
    private sealed class Proxy : IAgent<IOnlineVariableProxyMessage>
    {
        /// <summary>
        /// A concurrent queue, because sends can come from agent threads while the test reads
        /// Received.
        /// </summary>
        private readonly ConcurrentQueue<IOnlineVariableProxyMessage> _received = new();

        /// <summary>
        /// The collection expression copies the queue, so callers get a snapshot that later sends
        /// do not change.
        /// </summary>
        public IReadOnlyCollection<IOnlineVariableProxyMessage> Received => [.. _received];

        public Task Send(IOnlineVariableProxyMessage message)
        {
            _received.Enqueue(message);
            return Task.CompletedTask;
        }
    }
}
