/*
 * Drives the editor's component jobs end to end through an Editor host, one per test: opening
 * components from their .st and data files, showing them in a presenter, saving, building and
 * removing them. Each test writes source files into the host's POU folder and calls either a
 * service or the Open helper. It then checks the reply, the repository or event store, the events
 * the host's EventHandler kept, and the messages the PresenterManager and Presenter kept. Results
 * that may land after the reply are awaited through the command header's Completion or through
 * Editor.Eventually.
 */
using AgentModel;
using AgentModel.Implementations;
using AgentModel.Messages.EventStore;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.StEditorPresenter;
using StEditor.Hosts;
using PM = StEditor.Application.Messages.PresenterManager;

namespace StEditor.Application.Tests;

/// <summary>J3 open from files, J4 show, J5 save, J6 build, J7 remove.</summary>
public sealed class ComponentJobsTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance of this class for each test case and disposes it afterwards, so
    /// every test gets its own Editor, folder and agents.
    /// </summary>
    private readonly Editor _editor = new();

    public void Dispose() => _editor.Dispose();

    [Fact]
    public async Task OpenProgramFromFiles_StoresItAppendsItsSnapshotAndAnnouncesIt()
    {
        var uid = Guid.NewGuid();
        // The variable list is where the loaded program's variables come from; "a" is the single
        // variable the repository check below expects.
        var file = _editor.WriteFiles("Main", "PROGRAM Main\n    a := TRUE;\nEND_PROGRAM", [Editor.Variable("a", "BOOL")]);

        var (reply, header) = await _editor.Open(f => f.CreateForProgram, uid, file);

        var component = Assert.IsType<OpenComponentFromFileResult>(reply).Component!;
        Assert.Equal(("Main", uid), (component.Name, component.UniqueId));
        // The repository and event store are read only after the header's Completion; WaitAsync
        // throws a TimeoutException if that takes more than 10 seconds.
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        var program = await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid));
        Assert.Equal("a", Assert.Single(program!.GetAllVariables()).Name);
        // The event store is keyed by the component's UId as a string, and the stored snapshot
        // must equal a fresh snapshot of the loaded program, so store and repository agree.
        var stored = await _editor.Get<IEventStore>().Ask<ProgramSnapshot>(new GetLatestSnapshot(program.UniqueId.ToString()));
        Assert.Equal(program.CreateSnapshot(), stored);
        Assert.Contains(_editor.Events.Events, e => e is ProgramAddedEvent { ProgramName: "Main" } added && added.ComponentUId == uid);
    }

    [Theory]
    [InlineData("FUNCTION Scale : INT\nEND_FUNCTION", "Scale")]
    [InlineData("FUNCTION_BLOCK Motor\nEND_FUNCTION_BLOCK", "Motor")]
    public async Task OpenFunctionOrFunctionBlockFromFiles_StoresItWithoutAProgramEvent(string source, string name)
    {
        var uid = Guid.NewGuid();
        var file = _editor.WriteFiles(name, source);

        // "FUNCTION_BLOCK Motor" also starts with "FUNCTION", so only the longer prefix can tell
        // the rows apart: "FUNCTION Scale : INT" does not start with "FUNCTION_BLOCK" and picks
        // CreateForFunction, while the second row picks CreateForFunctionBlock.
        var (reply, header) = await _editor.Open(f => source.StartsWith("FUNCTION_BLOCK") ? f.CreateForFunctionBlock : f.CreateForFunction, uid, file);

        Assert.Equal(name, Assert.IsType<OpenComponentFromFileResult>(reply).Component!.Name);
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        // ProgramAddedEvent belongs to programs only; none may appear once the job has completed.
        Assert.DoesNotContain(_editor.Events.Events, e => e is ProgramAddedEvent);
    }

    [Fact]
    public async Task OpenFromFiles_NameOtherThanTheFile_ReportsTheMismatch()
    {
        var uid = Guid.NewGuid();
        // The file is named Pump while its text declares PROGRAM Main, which is the mismatch under
        // test.
        var file = _editor.WriteFiles("Pump", "PROGRAM Main\nEND_PROGRAM", []);

        await _editor.Open(f => f.CreateForProgram, uid, file);

        // The event's FileName is the path with its extension dropped, so ".../Pump.st" is
        // expected as ".../Pump".
        await Editor.Eventually(() => _editor.Events.Events.OfType<ComponentNameMismatchWithFileNameDetectedEvent>()
            .Any(e => e.ComponentUId == uid && e.ComponentName == "Main" && e.FileName == Path.ChangeExtension(file, null)));
    }

    [Fact]
    public async Task OpenProgramFromFiles_NameAnotherComponentHolds_RaisesNoProgramAddedEvent()
    {
        // A function named Main is opened first, so the program below declares a name another
        // component already holds.
        await _editor.Open(f => f.CreateForFunction, Guid.NewGuid(), _editor.WriteFiles("Main", "FUNCTION Main : INT\nEND_FUNCTION"));

        // The file is named Main2, so the clash is on the declared name Main and not on the file
        // name.
        var (reply, _) = await _editor.Open(f => f.CreateForProgram, Guid.NewGuid(),
            _editor.WriteFiles("Main2", "PROGRAM Main\nEND_PROGRAM", []));

        // The open still answers OpenComponentFromFileResult; the clash shows only as the missing
        // ProgramAddedEvent.
        Assert.IsType<OpenComponentFromFileResult>(reply);
        Assert.DoesNotContain(_editor.Events.Events, e => e is ProgramAddedEvent);
    }

    [Fact]
    public async Task OpenProgramFromFiles_DataFileMissing_AnswersAnError()
    {
        var file = Path.Combine(_editor.PouFolder, "Main.st");
        // Unlike the program tests above, WriteFiles gets no variable list here, which is how this
        // test leaves the program without its data file.
        _editor.WriteFiles("Main", "PROGRAM Main\nEND_PROGRAM");

        var (reply, header) = await _editor.Open(f => f.CreateForProgram, Guid.NewGuid(), file);

        Assert.IsType<SystemErrorResult>(reply);
        await header.Completion.WaitAsync(TimeSpan.FromSeconds(10));
        // A failed open announces nothing at all, not even a name mismatch, once the job has
        // completed.
        Assert.Empty(_editor.Events.Events);
    }

    [Fact]
    public async Task ShowProgram_OpensAPresenterWithItsSourceVariablesTypeNamesErrorsAndBreakpoints()
    {
        var uid = Guid.NewGuid();
        var source = "PROGRAM Main\n    a := 1;\nEND_PROGRAM";
        // Variable "b" has type NOPE, which the assertions below expect as the only variable
        // error.
        var file = _editor.WriteFiles("Main", source, [Editor.Variable("a", "BOOL"), Editor.Variable("b", "NOPE")]);
        await _editor.Open(f => f.CreateForProgram, uid, file);
        await _editor.Initialize();
        await _editor.AddBreakpoint(uid, 1, Path.ChangeExtension(file, null));

        var shown = await _editor.Get<IOpenComponentInEditorService>().ShowProgramBy(uid);

        // Match yields the data or rethrows the failure, so a failed show ends the test with that
        // exception.
        var data = shown.Match(d => d, ex => throw ex);
        Assert.Equal((file, source), (data.FileName, data.SourceCode));
        var presenter = Assert.IsType<Presenter>(data.Presenter);
        Assert.Equal(source, presenter.Text);
        // The PresenterManager keeps every message, so the AddNewProgramPresenter it got shows
        // what the show job sent: both variables in the order given, the type names and the
        // errors.
        var added = Assert.Single(_editor.Presenters.Received.OfType<PM.AddNewProgramPresenter>());
        Assert.Equal(["a", "b"], added.Variables.Select(v => v.Name));
        Assert.Contains("DINT", added.TypeNames);
        Assert.Equal("b", Assert.Single(added.Errors).VariableName);
        // Both checks wait, since marking saved and sending breakpoints may follow the show's
        // result.
        await Editor.Eventually(() => presenter.IsSaved);
        await Editor.Eventually(() => presenter.Received.OfType<SetBreakpoints>().Any());
        var breakpoint = Assert.Single(Assert.Single(presenter.Received.OfType<SetBreakpoints>()).Breakpoints);
        Assert.Equal((1, 4), (breakpoint.LineNumber, breakpoint.Offset));
    }

    [Fact]
    public async Task ShowFunction_SourceOfAnotherKind_FailsAndReportsTheFunctionUnavailable()
    {
        var uid = Guid.NewGuid();
        var file = _editor.WriteFiles("Scale", "FUNCTION Scale : INT\nEND_FUNCTION");
        await _editor.Open(f => f.CreateForFunction, uid, file);
        // The file is rewritten as a PROGRAM after the function was opened, so its source no
        // longer matches the stored kind.
        File.WriteAllText(file, "PROGRAM Scale\nEND_PROGRAM");

        var shown = await _editor.Get<IOpenComponentInEditorService>().ShowFunctionBy(uid);

        // Match maps success to false and failure to true, so this passes only when the show
        // fails.
        Assert.True(shown.Match(_ => false, _ => true));
        Assert.Contains(_editor.Events.Events, e => e is ComponentBecameUnavailableEvent unavailable && unavailable.ComponentUId == uid);
        // The show fails before any presenter is requested, so the manager got no
        // AddNewFunctionPresenter.
        Assert.Empty(_editor.Presenters.Received.OfType<PM.AddNewFunctionPresenter>());
    }

    [Fact]
    public async Task ShowProgram_UnknownComponent_Fails()
    {
        var shown = await _editor.Get<IOpenComponentInEditorService>().ShowProgramBy(Guid.NewGuid());

        Assert.True(shown.Match(_ => false, _ => true));
    }

    [Fact]
    public async Task SaveProgram_WritesTheEditorsTextAndVariablesAndMarksItSaved()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var presenter = await _editor.Show(uid);
        // Setting Text clears the Presenter's saved flag, so the later IsSaved check proves the
        // save marked it again.
        presenter.Text = "PROGRAM Main\n    x := 2;\nEND_PROGRAM";
        var channel = new MessageChannel<SuccessfulResult>();

        await _editor.Get<ISaveComponentService>().SaveProgramBy(uid, new ReturnAddressHeader<SuccessfulResult>(channel));

        // Assert.Same demands the shared SuccessfulResult instance, not just an equal value.
        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        Assert.Equal(presenter.Text, File.ReadAllText(Path.Combine(_editor.PouFolder, "Main.st")));
        // The program was created without variables, so its data file holds an empty JSON array.
        Assert.Equal("[]", File.ReadAllText(Path.Combine(_editor.PouFolder, "Main.vars.json")));
        await Editor.Eventually(() => presenter.IsSaved);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task BuildProgram_AnswersTheOpenEditorsTextElseTheFilesText(bool editorOpen)
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var file = Path.Combine(_editor.PouFolder, "Main.st");
        // The new program's file may appear after CreateProgram returns, so the test waits for it
        // before reading the expected text.
        await Editor.Eventually(() => File.Exists(file));
        var expected = File.ReadAllText(file);
        if (editorOpen)
        {
            (await _editor.Show(uid)).Text = expected = "PROGRAM Main\n    unsaved := 1;\nEND_PROGRAM";
        }
        var channel = new MessageChannel<BuildComponentResult>();

        await _editor.Get<IBuildComponentService>().BuildProgramBy(uid, channel);

        // The file name must be the .st path, and the source must be the open editor's text or
        // else the file's.
        var built = Assert.IsType<BuildedProgramComponent>(Assert.IsType<BuildComponentResult>(await Editor.Reply(channel)).BuildedComponent);
        Assert.Equal((uid, "Main", file, expected), (built.UniqueId, built.Name, built.FileName, built.SourceCode));
    }

    [Fact]
    public async Task BuildFunction_UnknownComponent_Fails()
    {
        var channel = new MessageChannel<BuildComponentResult>();

        // An unknown UId makes the build throw instead of answering, so the channel stays empty.
        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            _editor.Get<IBuildComponentService>().BuildFunctionBy(Guid.NewGuid(), channel));
        Assert.Empty(channel.Received);
    }

    [Fact]
    public async Task RemoveProgram_DropsItAnswersAndAnnouncesTheRemoval()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var channel = new MessageChannel<SuccessfulResult>();

        await _editor.Get<IRemoveComponentService>().RemoveProgramBy(uid, channel);

        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        await Editor.Eventually(() => _editor.Events.Events.OfType<ProgramRemovedEvent>().Any(e => e.ProgramName == "Main"));
        // After the removal the repository gives null for the UId.
        Assert.Null(await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid)));
    }

    [Fact]
    public async Task RemoveFunction_AnswersWithoutAProgramEvent()
    {
        var uid = Guid.NewGuid();
        await _editor.Open(f => f.CreateForFunction, uid, _editor.WriteFiles("Scale", "FUNCTION Scale : INT\nEND_FUNCTION"));
        var channel = new MessageChannel<SuccessfulResult>();

        await _editor.Get<IRemoveComponentService>().RemoveFunctionBy(uid, channel);

        Assert.Same(SuccessfulResult.Instance, await Editor.Reply(channel));
        Assert.Null(await _editor.Get<IRepositoryAgent<Function>>().Ask(new LoadComponentByComponentUId(uid)));
        // A function's removal answers the same SuccessfulResult but announces no
        // ProgramRemovedEvent.
        Assert.DoesNotContain(_editor.Events.Events, e => e is ProgramRemovedEvent);
    }
}
