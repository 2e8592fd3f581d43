/*
 * Drives the editor plug-in's debug jobs end to end through a kernel-built Editor, then checks the
 * domain rules behind them directly. Each job test initializes the Editor and seeds the DebugMode
 * repository agent through Seed and Change. It then starts a saga or service taken from the kernel
 * and waits on a reply channel, a CompletionHeader, or Editor.Eventually polling of recorded
 * events and presenter messages. Breakpoints and Location read the stored state back by asking the
 * same repository agent. The later theories call the specifications, ActualizeBreakpointService
 * and DebugMode with no kernel at all.
 */
using AgentModel;
using AgentModel.Messages;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using StEditor.Application.ApplicationLayer.Debug;
using StEditor.Application.ApplicationLayer.Debug.UpdateBreakpointCollectionOrchestrator;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Domain.DebugMode.Specifications;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Hosts;
using PM = StEditor.Application.Messages.PresenterManager;
using StEditorMsg = StEditor.Application.Messages.StEditorPresenter;

namespace StEditor.Application.Tests;

/// <summary>J23-J30: breakpoints and the debugger location, and the rules they rest on.</summary>
public sealed class DebugJobsTests : IDisposable
{
    /// <summary>
    /// Sent as the sender in the configure messages; J23 expects it back as SenderPluginUrn on the
    /// announced event.
    /// </summary>
    private static readonly UniformResourceName.Urn EditorUrn = UniformResourceName.Urn.FromNss("StEditor");
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own kernel and temp folder, and
    /// Dispose removes both.
    /// </summary>
    private readonly Editor _editor = new();
    private readonly Guid _main = Guid.NewGuid();
    /// <summary>
    /// A second component, so tests can show that per-component jobs leave other components'
    /// breakpoints alone.
    /// </summary>
    private readonly Guid _other = Guid.NewGuid();

    public void Dispose() => _editor.Dispose();

    // J23

    [Theory]
    [InlineData(false, BreakpointDisplayState.Enabled, false)]
    [InlineData(true, BreakpointDisplayState.Enabled, true)]
    [InlineData(true, BreakpointDisplayState.Disabled, false)]
    [InlineData(true, BreakpointDisplayState.Blocked, false)]
    public async Task AddNewBreakpoint_StoresItInTheModesWrapperAndAnnouncesOnlyAnEnabledOneOnline(
        bool online, BreakpointDisplayState state, bool announced)
    {
        // Initialize must come first: the error-path theory below shows each job answers a
        // SystemErrorResult when it runs before Initialize.
        await _editor.Initialize();
        var saga = _editor.Get<IAddNewBreakpointServiceFactory>().Create();

        // The configure message is sent before Start: the saga gets its steps from it.
        await saga.Send(online
            ? new ConfigureForOnlineMode(Data(_main, 2, state), EditorUrn)
            : new ConfigureForOfflineMode(Data(_main, 2, state), EditorUrn));
        await saga.Start();

        // The state-change event marks the store as done; Eventually polls up to 500 times at 10
        // ms, about five seconds.
        await Editor.Eventually(() => _editor.Events.Events.OfType<BreakpointsStateChangedEvent>().Any());
        var stored = Assert.Single(await Breakpoints());
        // Data always uses offset 0, so the stored location is (_main, 2, 0).
        Assert.Equal(new BreakpointLocation(_main, 2, 0), stored.Location);
        // Every online row is stored under EnabledDebug and every offline row under DisabledDebug,
        // whatever the display state.
        Assert.IsType(online ? typeof(EnabledDebug) : typeof(DisabledDebug), stored.State);
        // Only the online Enabled row expects an announcement; offline rows and the online
        // Disabled and Blocked rows expect none.
        if (announced)
        {
            await Editor.Eventually(() => _editor.Events.Events.OfType<EnabledBreakpointsAddedEvent>().Any());
            var added = _editor.Events.Events.OfType<EnabledBreakpointsAddedEvent>().Single();
            Assert.Equal(EditorUrn, added.SenderPluginUrn);
            // The announced breakpoint's line is unsigned, so 2u is compared.
            Assert.Equal(2u, Assert.Single(added.Breakpoints).LineNumber);
        }
        else
        {
            Assert.Empty(_editor.Events.Events.OfType<EnabledBreakpointsAddedEvent>());
        }
    }

    // J24

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task RemoveBreakpoint_RemovesItByLocationAndAnnouncesTheRemovalOnlineOnly(bool online)
    {
        await _editor.Initialize();
        await Seed(At(_main, 2, 0, new EnabledDebug(new EnabledBreakpoint())), At(_main, 3, 0, new EnabledDebug(new EnabledBreakpoint())));
        // Data gives location (_main, 2, 0), the first seeded breakpoint; the last argument picks
        // the online or offline path.
        var context = new RemoveBreakpointContext(Data(_main, 2, BreakpointDisplayState.Enabled), EditorUrn, online);

        await _editor.Get<IRemoveBreakpointServiceFactory>().Create(context).Start();

        // Online, this also waits for the removal event, so the count check below sees it.
        // Offline, only the state change is awaited.
        await Editor.Eventually(() => _editor.Events.Events.OfType<BreakpointsStateChangedEvent>().Any()
            && (!online || _editor.Events.Events.OfType<EnabledBreakpointsRemovedEvent>().Any()));
        // Only the line-3 breakpoint survives, so removal matched on the location.
        Assert.Equal(3, Assert.Single(await Breakpoints()).Location.LineNumber);
        var removed = _editor.Events.Events.OfType<EnabledBreakpointsRemovedEvent>().ToList();
        Assert.Equal(online ? 1 : 0, removed.Count);
        Assert.All(removed, e => Assert.Equal(EditorUrn, e.SenderPluginUrn));
    }

    // J25

    [Fact]
    public async Task RemoveAll_EmptiesTheCollectionClearsEachOpenEditorOnceAndAnnouncesTheEnabledOnes()
    {
        await _editor.Initialize();
        // Only _main gets an open editor, whose presenter will receive SetBreakpoints; _other has
        // none.
        var editor = await OpenEditor(_main);
        // Each wrapper mix differs: only (_main, 1) is EnabledDebug around EnabledBreakpoint, and
        // only it is announced below.
        await Seed(
            At(_main, 1, 0, new EnabledDebug(new EnabledBreakpoint())),
            At(_main, 2, 0, new EnabledDebug(new DisabledBreakpoint())),
            At(_other, 1, 0, new DisabledDebug(new EnabledBreakpoint())));
        // Baseline count, since OpenEditor may already have asked the presenter manager; the later
        // check counts only the saga's lookups.
        var asked = _editor.Presenters.Received.OfType<PM.GetPresenterByComponentUId>().Count();
        var channel = new MessageChannel<RemoveAllBreakpointsResult>();
        var header = new CompletionHeader();
        var saga = _editor.Get<IUpdateBreakpointCollectionServiceFactory>().Create(header);

        // As in J23, the configure message carries the reply channel and comes before Start.
        await saga.Send(new ConfigureForRemoveAll(channel));
        await saga.Start();

        Assert.IsType<RemoveAllBreakpointsResult>(await Editor.Reply(channel));
        // Waiting on the header lets the saga finish before the repository and event checks.
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        Assert.Empty(await Breakpoints());
        await Editor.Eventually(() => editor.Received.OfType<StEditorMsg.SetBreakpoints>().Any());
        // The open editor gets exactly one SetBreakpoints, with an empty list.
        Assert.True(Assert.Single(editor.Received.OfType<StEditorMsg.SetBreakpoints>()).Breakpoints.IsEmpty);
        // Exactly two more presenter lookups are expected for three breakpoints in two components.
        Assert.Equal(asked + 2, _editor.Presenters.Received.OfType<PM.GetPresenterByComponentUId>().Count());
        Assert.Single(_editor.Events.Events.OfType<BreakpointsStateChangedEvent>());
        // The nested Single calls demand one removal event holding one breakpoint. The two rows
        // with a disabled layer are left out.
        var removed = Assert.Single(Assert.Single(_editor.Events.Events.OfType<EnabledBreakpointsRemovedEvent>()).Breakpoints);
        Assert.Equal((_main, 1u, true), (removed.ComponentUId, removed.LineNumber, removed.IsEnabled));
    }

    // J26

    [Fact]
    public async Task UpdateBy_ReplacesOnlyThatComponentsBreakpoints()
    {
        await _editor.Initialize();
        await Seed(At(_main, 1, 0, new DisabledDebug(new EnabledBreakpoint())), At(_other, 1, 0, new DisabledDebug(new EnabledBreakpoint())));

        await _editor.Get<IUpdateComponentBreakpointsService>().UpdateBy(
            _main, FList.CreateRange(Data(_main, 4, BreakpointDisplayState.Disabled)), true);

        await Editor.Eventually(() => _editor.Events.Events.OfType<BreakpointsStateChangedEvent>().Any());
        var breakpoints = (await Breakpoints()).ToList();
        Assert.Equal(new[] { (_main, 4), (_other, 1) }, breakpoints.Select(b => (b.Location.ComponentUId, b.Location.LineNumber)));
        // The replacement is stored under EnabledDebug although the seed was DisabledDebug, and
        // the Disabled display state becomes an inner DisabledBreakpoint.
        Assert.IsType<DisabledBreakpoint>(Assert.IsType<EnabledDebug>(breakpoints[0].State).CurrentState);
    }

    [Fact]
    public async Task UpdateBy_WithABlockedBreakpoint_RestoresItBlockedFromEnabled()
    {
        await _editor.Initialize();
        await Seed(At(_main, 1, 0, new DisabledDebug(new EnabledBreakpoint())));

        await _editor.Get<IUpdateComponentBreakpointsService>().UpdateBy(
            _main, FList.CreateRange(Data(_main, 4, BreakpointDisplayState.Blocked)), true);

        await Editor.Eventually(() => _editor.Events.Events.OfType<BreakpointsStateChangedEvent>().Any());
        var restored = Assert.Single(await Breakpoints());
        Assert.Equal(4, restored.Location.LineNumber);
        // A Blocked display state is stored as an EnabledDebug wrapping a BlockedBreakpoint.
        Assert.IsType<BlockedBreakpoint>(Assert.IsType<EnabledDebug>(restored.State).CurrentState);
        // Leaving debug on the restored breakpoint yields an inner EnabledBreakpoint, so the block
        // wrapped an enabled state.
        Assert.IsType<EnabledBreakpoint>(Assert.IsType<DisabledDebug>(restored.DisableDebug().State).CurrentState);
        // No error reaches the ErrorHandler along the blocked path.
        Assert.Empty(_editor.Errors.Errors);
    }

    // J27

    [Fact]
    public async Task PollBreakpoints_AnswersAllBreakpointsWithTheirEnabledFlag()
    {
        await _editor.Initialize();
        // The first breakpoint has a nonzero offset, to show offsets are answered; the second is
        // disabled in both layers.
        await Seed(At(_main, 1, 3, new EnabledDebug(new EnabledBreakpoint())), At(_other, 2, 0, new DisabledDebug(new DisabledBreakpoint())));
        var channel = new MessageChannel<RequestBreakpointsResult>();

        // A plain service with no saga; it answers straight on the given channel.
        await _editor.Get<IPollBreakpointsService>().Start(channel);

        var result = Assert.IsType<RequestBreakpointsResult>(await Editor.Reply(channel));
        // Answered in stored order. IsEnabled is true for the first (enabled in both layers) and
        // false for the second (disabled in both).
        Assert.Equal(
            new[] { (_main, 1u, 3u, true), (_other, 2u, 0u, false) },
            result.Breakpoints.Select(b => (b.ComponentUId, b.LineNumber, b.Offset, b.IsEnabled)));
    }

    // J28

    [Fact]
    public async Task UpdateDebuggerLocation_StoresTheFirstLineAndMovesTheEditorsMarker()
    {
        await _editor.Initialize();
        var editor = await OpenEditor(_main);
        var range = new DocumentRange { Start = new DocumentPosition { Line = 4 }, End = new DocumentPosition { Line = 6 } };
        var channel = new MessageChannel<UpdateDebuggerLocationResult>();
        var header = new CompletionHeader();

        await _editor.Get<IUpdateDebuggerLocationServiceFactory>().Create(channel, _main, range, header).Start();

        Assert.IsType<UpdateDebuggerLocationResult>(await Editor.Reply(channel));
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        // DebuggerLocation takes the line first and the component second.
        Assert.Equal(new DebuggerLocation(4, _main), await Location());
        await Editor.Eventually(() => editor.Received.OfType<StEditorMsg.UpdateDocumentRangeMarker>().Any());
        // The editor's marker message carries the very same range instance.
        Assert.Same(range, Assert.Single(editor.Received.OfType<StEditorMsg.UpdateDocumentRangeMarker>()).Range);
    }

    // J29

    [Fact]
    public async Task ShowDebuggerLocation_TellsTheLocationsEditorAndAnswersSuccess()
    {
        await _editor.Initialize();
        var editor = await OpenEditor(_main);
        await SetLocation(_main, 3);
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();

        await _editor.Get<IShowDebuggerLocationOrchestratorFactory>()
            .Create(new ShowDebuggerLocationOrchestratorContext(channel, header)).Start();

        // A successful run answers with the shared SuccessfulResult instance.
        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        await Editor.Eventually(() => editor.Received.OfType<StEditorMsg.ShowDebuggerLocation>().Any());
    }

    /// <summary>
    /// One row has an open editor but no location; the other has a location but no open editor.
    /// </summary>
    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public async Task ShowDebuggerLocation_WithoutALocationOrWithoutItsEditor_AnswersASystemError(bool hasLocation, bool hasEditor)
    {
        await _editor.Initialize();
        if (hasLocation)
        {
            await SetLocation(_main, 3);
        }
        if (hasEditor)
        {
            await OpenEditor(_main);
        }
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();

        await _editor.Get<IShowDebuggerLocationOrchestratorFactory>()
            .Create(new ShowDebuggerLocationOrchestratorContext(channel, header)).Start();

        var error = Assert.IsType<SystemErrorResult>(await Editor.Reply(channel));
        Assert.IsType<InvalidOperationException>(error.Exception);
        // On the error path, the header still completes.
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
    }

    // J30

    [Fact]
    public async Task RemoveDebuggerLocation_ForgetsItAndClearsTheEditorsMarker()
    {
        await _editor.Initialize();
        var editor = await OpenEditor(_main);
        await SetLocation(_main, 3);
        var channel = new MessageChannel<RemoveDebuggerMarkerResult>();
        var header = new CompletionHeader();

        await _editor.Get<IRemoveDebuggerLocationServiceFactory>().Create(channel, _main, header).Start();

        Assert.IsType<RemoveDebuggerMarkerResult>(await Editor.Reply(channel));
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        // After removal, Location() turns the empty Option into null.
        Assert.Null(await Location());
        await Editor.Eventually(() => editor.Received.OfType<StEditorMsg.RemoveDebuggerMarker>().Any());
    }

    // Error paths shared by J25, J27, J28, J30: no debug mode exists before Initialize.

    [Theory]
    [InlineData("RemoveAll", false)]
    [InlineData("Poll", false)]
    [InlineData("UpdateLocation", true)]
    [InlineData("RemoveLocation", true)]
    public async Task WithoutADebugMode_TheJobAnswersASystemError(string job, bool reported)
    {
        // Initialize is never called, so no debug mode exists. One header is shared, but each row
        // uses at most one job.
        var header = new CompletionHeader();

        // Run makes the typed channel, starts the job and returns its first reply as object, so
        // all four arms share a type.
        var reply = job switch
        {
            "RemoveAll" => await Run<RemoveAllBreakpointsResult>(async channel =>
            {
                var saga = _editor.Get<IUpdateBreakpointCollectionServiceFactory>().Create(header);
                await saga.Send(new ConfigureForRemoveAll(channel));
                await saga.Start();
            }),
            "Poll" => await Run<RequestBreakpointsResult>(channel => _editor.Get<IPollBreakpointsService>().Start(channel)),
            "UpdateLocation" => await Run<UpdateDebuggerLocationResult>(channel =>
                _editor.Get<IUpdateDebuggerLocationServiceFactory>().Create(channel, _main, new DocumentRange(), header).Start()),
            _ => await Run<RemoveDebuggerMarkerResult>(channel =>
                _editor.Get<IRemoveDebuggerLocationServiceFactory>().Create(channel, _main, header).Start()),
        };

        // All four jobs answer a SystemErrorResult wrapping an InvalidOperationException.
        Assert.IsType<InvalidOperationException>(Assert.IsType<SystemErrorResult>(reply).Exception);
        // Only the two debugger-location jobs also report the exception to the ErrorHandler.
        Assert.Equal(reported, _editor.Errors.Errors.OfType<InvalidOperationException>().Any());
    }

    // Rules: the breakpoint location specifications.

    [Theory]
    [InlineData("LineWithin", 0, 0, false)]
    [InlineData("LineWithin", 3, 0, true)]
    [InlineData("LineWithin", 4, 0, false)]
    [InlineData("NotEmptyLine", 1, 0, true)]
    [InlineData("NotEmptyLine", 2, 0, false)]
    [InlineData("OffsetNotWhite", 1, 0, false)]
    [InlineData("OffsetNotWhite", 1, 2, true)]
    [InlineData("OffsetNotWhite", 1, 9, false)]
    [InlineData("SameLine", 1, 5, true)]
    [InlineData("SameLine", 2, 0, false)]
    public void Specifications_AcceptOnlyPlaceableLocations(string specification, int line, int offset, bool satisfied)
    {
        // A four-line program; the third line holds only spaces, and "  x := 1;" is 9 characters
        // with x at offset 2.
        string[] lines = ["PROGRAM Main", "  x := 1;", "   ", "END_PROGRAM"];
        ISpecification<BreakpointLocation> rule = specification switch
        {
            "LineWithin" => new LineNumberWithinSourceCodeSpecification(lines),
            "NotEmptyLine" => new LocationNotInsideEmptyLineSpecification(lines[line]),
            "OffsetNotWhite" => new OffsetNotInsideWhiteSpaceSpecification(lines),
            _ => new SameLineNumberSpecification(1),
        };

        // In the OffsetNotWhite rows on "  x := 1;", offset 0 is a space, 2 is x, and 9 equals the
        // line's length.
        Assert.Equal(satisfied, rule.IsSatisfied(new BreakpointLocation(_main, line, offset)));
    }

    // Rules: ActualizeBreakpointService.

    [Theory]
    [InlineData(1, 2, 1, 2)]
    [InlineData(1, 0, 1, 2)]
    [InlineData(2, 0, -1, -1)]
    [InlineData(9, 0, 3, 11)]
    public void ActualizeLocation_KeepsMovesOrDropsABreakpointForTheSource(int line, int offset, int newLine, int newOffset)
    {
        var moved = new ActualizeBreakpointService()
            .ActualizeLocation(At(_main, line, offset, new DisabledDebug(new EnabledBreakpoint())), "PROGRAM Main\n  x := 1;\n\nEND_PROGRAM")
            .Match(b => (b.Location.LineNumber, b.Location.Offset), () => (-1, -1));

        Assert.Equal((newLine, newOffset), moved);
    }

    [Fact]
    public void ActualizeLocation_OutsideAOneLineSource_DropsTheBreakpoint()
    {
        var moved = new ActualizeBreakpointService()
            .ActualizeLocation(At(_main, 4, 0, new DisabledDebug(new EnabledBreakpoint())), "x := 1;");

        Assert.Equal(default, moved);
    }

    [Theory]
    [InlineData(1, 7, true, 10, false)]
    [InlineData(1, 3, true, 3, false)]
    [InlineData(1, 3, false, 3, true)]
    [InlineData(5, 3, true, 3, true)]
    public void ActualizeBy_SnapsToTheNearestLocationOnItsLineOrBlocksIt(int line, int offset, bool withLocations, int newOffset, bool blocked)
    {
        FList<BreakpointLocation> locations = withLocations
            ? FList.CreateRange(new BreakpointLocation(_main, 1, 3), new BreakpointLocation(_main, 1, 10), new BreakpointLocation(_main, 2, 7))
            : FList<BreakpointLocation>.Empty;

        // Row (1,7) is 4 from offset 3 but 3 from offset 10, so it snaps to 10. Row (1,3) matches
        // exactly. With no location on its line, a breakpoint keeps its offset and is blocked.
        var actual = new ActualizeBreakpointService()
            .ActualizeBy(At(_main, line, offset, new EnabledDebug(new EnabledBreakpoint())), locations);

        Assert.Equal(new BreakpointLocation(_main, line, newOffset), actual.Location);
        // The cast holds because ActualizeBy keeps the EnabledDebug wrapper; blocking shows only
        // in the inner state.
        Assert.Equal(blocked, ((EnabledDebug)actual.State).CurrentState is BlockedBreakpoint);
    }

    // Rules: DebugMode's invariants.

    [Fact]
    public void DebugMode_ReplacesOneComponentsBreakpointsInFrontAndRemovesOnlyAMatchingLocation()
    {
        var debugMode = new DebugMode(Guid.NewGuid(), FList.CreateRange(
            At(_main, 1, 0, new DisabledDebug(new EnabledBreakpoint())),
            At(_other, 1, 0, new DisabledDebug(new EnabledBreakpoint())),
            At(_main, 2, 0, new DisabledDebug(new EnabledBreakpoint()))));

        debugMode.Execute(new UpdateBreakpointCollectionByComponentUId(_main, FList.CreateRange(At(_main, 3, 0, new DisabledDebug(new EnabledBreakpoint())))));
        // The offset 4 differs from the stored offset 0, so nothing is removed.
        debugMode.Execute(new RemoveBreakpoint(new BreakpointLocation(_other, 1, 4)));
        var kept = debugMode.CreateSnapshot().Breakpoints.Select(b => (b.Location.ComponentUId, b.Location.LineNumber));
        // An exact location match removes _other's breakpoint.
        debugMode.Execute(new RemoveBreakpoint(new BreakpointLocation(_other, 1, 0)));

        Assert.Equal(new[] { (_main, 3), (_other, 1) }, kept);
        Assert.Equal(new[] { (_main, 3) }, debugMode.CreateSnapshot().Breakpoints.Select(b => (b.Location.ComponentUId, b.Location.LineNumber)));
    }

    [Fact]
    public void DebugMode_LeavingDebugUnblocksAndKeepsTheInnerStates()
    {
        // One blocked-over-enabled, one enabled-debug but disabled, and one already outside debug.
        var debugMode = new DebugMode(Guid.NewGuid(), FList.CreateRange(
            At(_main, 1, 0, new EnabledDebug(new BlockedBreakpoint(new EnabledBreakpoint()))),
            At(_main, 2, 0, new EnabledDebug(new DisabledBreakpoint())),
            At(_main, 3, 0, new DisabledDebug(new EnabledBreakpoint()))));

        // Every breakpoint ends up under DisabledDebug. The block is unwrapped to its inner
        // EnabledBreakpoint, and other inner states are kept.
        debugMode.Execute(new DisableBreakpointsDebugState());

        Assert.Equal(
            new[] { typeof(EnabledBreakpoint), typeof(DisabledBreakpoint), typeof(EnabledBreakpoint) },
            debugMode.CreateSnapshot().Breakpoints.Select(b => Assert.IsType<DisabledDebug>(b.State).CurrentState.GetType()));
    }

    [Fact]
    public void DebugMode_HoldsAtMostOneDebuggerLocation()
    {
        var debugMode = new DebugMode(Guid.NewGuid(), FList<Breakpoint>.Empty);
        // A fresh mode has no debugger location and no possible breakpoint locations.
        var fresh = debugMode.CreateSnapshot();

        debugMode.Execute(new UpdateDebuggerLocation(_main, 3));
        // The second update replaces the first rather than adding a second location.
        debugMode.Execute(new UpdateDebuggerLocation(_other, 5));
        var moved = debugMode.CreateSnapshot().CurrentDebuggerLocation;
        debugMode.Execute(new RemoveCurrentDebuggerLocation());

        Assert.Equal(default, fresh.CurrentDebuggerLocation);
        Assert.True(fresh.PossibleBreakpointLocations.IsEmpty);
        // Unwrap takes the value out of the Option; only the later location (_other, 5) remains.
        Assert.Equal(new DebuggerLocation(5, _other), moved.Unwrap());
        Assert.Equal(default, debugMode.CreateSnapshot().CurrentDebuggerLocation);
    }

    /// <summary>
    /// Each test's own kernel resolves the same repository agent that the jobs use, so reads and
    /// seeds see their state.
    /// </summary>
    private IRepositoryAgent<DebugMode> Repository => _editor.Get<IRepositoryAgent<DebugMode>>();

    /// <summary>
    /// Offset 0 and file "Main.st" are fixed; only the component, line and display state vary.
    /// </summary>
    private static BreakpointData Data(Guid componentUId, int line, BreakpointDisplayState state) =>
        new(line, 0, state, componentUId, "Main.st");

    private static Breakpoint At(Guid componentUId, int line, int offset, BreakpointDebugState state) =>
        new(new BreakpointLocation(componentUId, line, offset), state, "Main.st");

    /// <summary>
    /// Asks the agent for the whole stored collection; the null-forgiving ! assumes an answer
    /// always comes.
    /// </summary>
    private async Task<FList<Breakpoint>> Breakpoints() =>
        (await Repository.Ask<FList<Breakpoint>>(new LoadBreakpoints()))!;

    /// <summary>
    /// Turns the Option into a nullable so tests can use Assert.Equal and Assert.Null.
    /// </summary>
    private async Task<DebuggerLocation?> Location() =>
        (await Repository.Ask<Option<DebuggerLocation>>(new LoadDebuggerLocation())).Match<DebuggerLocation?>(l => l, () => null);

    /// <summary>
    /// Replaces the whole collection in one UpdateBreakpoints command, bypassing the sagas.
    /// </summary>
    private Task Seed(params Breakpoint[] breakpoints) =>
        Change(debugMode => debugMode.Execute(new UpdateBreakpoints(FList.CreateRange(breakpoints))));

    /// <summary>J28: the debugger stops on the line; returns once the saga has completed.</summary>
    private async Task SetLocation(Guid componentUId, uint line)
    {
        var header = new CompletionHeader();
        // Start and end share one line, which becomes the stored debugger line.
        var range = new DocumentRange { Start = new DocumentPosition { Line = line }, End = new DocumentPosition { Line = line } };
        // The reply channel is thrown away; completion is awaited through the header instead.
        await _editor.Get<IUpdateDebuggerLocationServiceFactory>()
            .Create(new MessageChannel<UpdateDebuggerLocationResult>(), componentUId, range, header).Start();
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
    }

    /// <summary>
    /// Runs an arbitrary change on the DebugMode inside the agent and returns only once the agent
    /// reports success or failure.
    /// </summary>
    private async Task Change(Action<DebugMode> change)
    {
        // Bridges the success and failure callbacks into one awaitable task; TrySet avoids a throw
        // if both fire.
        var done = new TaskCompletionSource();
        await Repository.Send(new UpdateDebugMode(
            debugMode =>
            {
                change(debugMode);
                return Task.CompletedTask;
            },
            () => Task.FromResult(done.TrySetResult()),
            ex => Task.FromResult(done.TrySetException(ex))));
        // Waiting here keeps a test from reading before the change is applied; a reported failure
        // rethrows from this await.
        await done.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    /// <summary>Creates the program (J2) and shows it in an editor (J4); answers its presenter.</summary>
    private async Task<Presenter> OpenEditor(Guid componentUId)
    {
        // The program must exist (J2) before J4 can show it in an editor.
        await _editor.CreateProgram("Main", componentUId);
        return await _editor.Show(componentUId);
    }

    /// <summary>
    /// Each job gets a fresh channel of its own result type, and only the first reply is read.
    /// </summary>
    private static async Task<object> Run<T>(Func<MessageChannel<T>, Task> job)
    {
        var channel = new MessageChannel<T>();
        await job(channel);
        return await Editor.Reply(channel);
    }
}
