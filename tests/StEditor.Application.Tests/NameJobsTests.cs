/*
 * Drives the rename, name-sync, file-rename and verify orchestrators against a fresh Editor host
 * per test, which Dispose tears down. The Rename, SyncName and Verify helpers each build a reply
 * channel and a CompletionHeader, start the orchestrator from its factory, and then read the
 * reply. Assertions check the files on disk, the component stored in the program repository, the
 * messages a shown presenter received, the language server's open documents, raised events and the
 * name errors kept by the ValidationThrottle. Rename and SyncName wait for the header to complete
 * before reading the reply, so every effect of the saga is done when the assertions run.
 */
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using FunctionalProgramming;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Domain;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Hosts;

namespace StEditor.Application.Tests;

/// <summary>J8 rename, J9 take the file name as the name, J10 rename the file after the name, J12 verify.</summary>
public sealed class NameJobsTests : IDisposable
{
    /// <summary>
    /// Bounds each wait for a saga to complete at ten seconds, so a saga that never completes fails
    /// the test instead of hanging it.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
    private readonly Editor _editor = new();

    public void Dispose() => _editor.Dispose();

    /// <summary>
    /// Without an extension this gives the path kept in Name.FileName (see the expected Name
    /// values); with ".st" it gives the source file on disk.
    /// </summary>
    private string Pou(string stem, string extension = "") => Path.Combine(_editor.PouFolder, stem + extension);

    [Fact]
    public async Task Rename_MovesTheFilesBreakpointsEditorTitleAndLanguageServerDocument()
    {
        await _editor.Initialize();
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var presenter = await _editor.Show(uid);
        await _editor.AddBreakpoint(uid, 1, Pou("Main", ".st"));
        // Setting the presenter's text before the rename lets the test compare the document the
        // language server reopens with exactly this text.
        presenter.Text = "PROGRAM Main\nx := 1;\nEND_PROGRAM";

        var reply = Assert.IsType<RenameComponentResult>(await Rename("program", uid, "Pump"));

        Assert.Equal("Pump", reply.NewName);
        Assert.Equal(Pou("Pump", ".st"), Assert.Single(reply.FileNames));
        Assert.True(File.Exists(Pou("Pump", ".st")) && !File.Exists(Pou("Main", ".st")));
        // The stored name holds the new stem and the extension-less path under the POU folder.
        Assert.Equal(new Name("Pump", Pou("Pump")), (await Program(uid))!.ComponentName);
        var breakpoints = await _editor.Get<IRepositoryAgent<DebugMode>>().Ask<FList<Breakpoint>>(new LoadBreakpoints());
        Assert.Equal(Pou("Pump", ".st"), Assert.Single(breakpoints!).FileName);
        // Assert.Single also proves the editor title was updated exactly once.
        var title = Assert.Single(presenter.Received.OfType<UpdateName>());
        Assert.Equal(("Pump", Pou("Pump", ".st")), (title.NewName, title.FileName));
        // The language server handles its messages asynchronously, so the test waits until it has
        // handled everything before reading OpenDocuments.
        await Handled(_editor.Get<LanguageServer>());
        Assert.Equal(presenter.Text, _editor.Get<LanguageServer>().OpenDocuments[Pou("Pump", ".st")]);
        Assert.Contains(_editor.Events.Events, e => e is ComponentNameChangedEvent);
        Assert.Contains(_editor.Get<DiagnosticService>().Requests, r => r.FileName == Pou("Pump", ".st"));
    }

    [Theory]
    [InlineData("program")]
    [InlineData("function")]
    [InlineData("function block")]
    public async Task Rename_WithNoEditorOpen_RenamesEachKindAndLeavesNoDocumentOpen(string kind)
    {
        await _editor.Initialize();
        // Create covers all three kinds and waits until the source file exists, so the rename
        // always finds a file to move.
        var uid = await Create(kind, "Main");

        Assert.IsType<RenameComponentResult>(await Rename(kind, uid, "Pump"));

        Assert.True(File.Exists(Pou("Pump", ".st")) && !File.Exists(Pou("Main", ".st")));
        await Handled(_editor.Get<LanguageServer>());
        // No editor was shown, so the rename must not open a language server document for the new
        // file.
        Assert.Empty(_editor.Get<LanguageServer>().OpenDocuments);
    }

    [Fact]
    public async Task Rename_ToANameAnotherComponentHas_ReportsTheClashForBoth()
    {
        await _editor.Initialize();
        var main = Guid.NewGuid();
        var other = Guid.NewGuid();
        await _editor.CreateProgram("Main", main);
        // The second program lives in a Lib subfolder, so its file does not collide with Main.st
        // and only the names clash.
        await _editor.CreateProgram("Other", other, Path.Combine(_editor.Folder, "Lib"));

        // "MAIN" differs from "Main" only in case, and the test expects this to count as a clash.
        Assert.IsType<RenameComponentResult>(await Rename("program", other, "MAIN"));

        var throttle = _editor.Get<ValidationThrottle>();
        // GetValueOrDefault yields false while a component has no entry yet, so polling continues
        // until both components carry a name error.
        await Editor.Eventually(() => throttle.NameErrors.GetValueOrDefault(main) && throttle.NameErrors.GetValueOrDefault(other));
        Assert.Contains(_editor.Events.Events, e => e is ProgramRemovedEvent);
    }

    [Fact]
    public async Task Rename_ToTheSameName_IsRejectedWithTheNameUnchanged()
    {
        await _editor.Initialize();
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);

        var reply = Assert.IsType<RenameComponentResult>(await Rename("program", uid, "Main"));

        // Renaming to the current name answers the unchanged name and reports no unsaved changes.
        Assert.Equal(("Main", false), (reply.NewName, reply.HasUnsavedChanges));
        Assert.Equal(Pou("Main", ".st"), Assert.Single(reply.FileNames));
        // With nothing renamed, no diagnostics are requested.
        Assert.Empty(_editor.Get<DiagnosticService>().Requests);
    }

    [Fact]
    public async Task Rename_OfAnUnknownComponent_AnswersASystemError()
    {
        // No Initialize and a fresh UId, so the component cannot be found in the repository.
        var reply = Assert.IsType<SystemErrorResult>(await Rename("program", Guid.NewGuid(), "Pump"));

        Assert.IsType<InvalidOperationException>(reply.Exception);
    }

    [Fact]
    public async Task Rename_WhenTheFileCannotBeRenamed_PutsTheNameBackAndAnswersASystemError()
    {
        await _editor.Initialize();
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        // A file already exists under the target name, so moving Main.st onto it fails; the test
        // then checks that the name is put back and that neither file was altered.
        File.WriteAllText(Pou("Pump", ".st"), "taken");

        Assert.IsType<SystemErrorResult>(await Rename("program", uid, "Pump"));

        Assert.Equal(new Name("Main", Pou("Main")), (await Program(uid))!.ComponentName);
        Assert.StartsWith("PROGRAM Main", File.ReadAllText(Pou("Main", ".st")));
        Assert.Equal("taken", File.ReadAllText(Pou("Pump", ".st")));
    }

    [Fact]
    public async Task SyncName_TakesTheFileStemAsTheNameAndRetitlesTheEditor()
    {
        // The program is named Other but is stored in Main.st, so its name and its file stem
        // differ.
        var uid = await Store("Other", "Main");
        var presenter = await _editor.Show(uid);

        // "Main" matches the file stem, so the sync is accepted.
        Assert.IsType<SuccessfulResult>(await SyncName(uid, "Main"));

        Assert.Equal(new Name("Main", Pou("Main")), (await Program(uid))!.ComponentName);
        // Eventually is needed because the presenter may receive the new title after the reply.
        await Editor.Eventually(() => presenter.Received.OfType<UpdateName>().Any(m => m.NewName == "Main"));
    }

    [Fact]
    public async Task SyncName_ToANameThatIsNotTheFileStem_AnswersASystemErrorAndKeepsTheName()
    {
        var uid = await Store("Other", "Main");

        // "Pump" is not the stem of Main.st, so the sync is refused and the stored name stays
        // Other.
        Assert.IsType<SystemErrorResult>(await SyncName(uid, "Pump"));

        Assert.Equal("Other", (await Program(uid))!.ComponentName.Value);
    }

    [Fact]
    public async Task ChangeFileName_RenamesTheFileAfterTheNameAndTellsTheEditorAndLanguageServer()
    {
        // The program is named Pump but stored in Main.st, so renaming the file after the name
        // should produce Pump.st.
        var uid = await Store("Pump", "Main");
        var presenter = await _editor.Show(uid);
        var channel = new MessageChannel<ChangeFileNameByComponentResult>();

        await _editor.Get<IChangeFileNameService>().ChangeProgramFileNameByName(uid, channel);

        var reply = Assert.IsType<ChangeFileNameByComponentResult>(await Editor.Reply(channel));
        Assert.Equal((uid, Pou("Pump", ".st")), (reply.ComponentUId, reply.NewFileName));
        Assert.True(File.Exists(Pou("Pump", ".st")) && !File.Exists(Pou("Main", ".st")));
        Assert.Equal(Pou("Pump"), (await Program(uid))!.ComponentName.FileName);
        await Editor.Eventually(() => presenter.Received.OfType<UpdateName>().Any(m => m.FileName == Pou("Pump", ".st")));
        // SequenceEqual checks that the new path is the only open document, so the old path must
        // have been closed.
        await Editor.Eventually(() => _editor.Get<LanguageServer>().OpenDocuments.Keys.SequenceEqual([Pou("Pump", ".st")]));
    }

    [Fact]
    public async Task ChangeFileName_WhenTheFileCannotBeRenamed_AnswersASystemError()
    {
        var uid = await Store("Pump", "Main");
        // Deleting the source file leaves nothing to rename, which makes the file step fail.
        File.Delete(Pou("Main", ".st"));
        var channel = new MessageChannel<ChangeFileNameByComponentResult>();

        await _editor.Get<IChangeFileNameService>().ChangeProgramFileNameByName(uid, channel);

        Assert.IsType<SystemErrorResult>(await Editor.Reply(channel));
    }

    [Fact]
    public async Task Verify_ReportsANameClashAcrossRepositoriesAndAnswersSuccess()
    {
        var program = Guid.NewGuid();
        var function = Guid.NewGuid();
        await _editor.CreateProgram("Main", program);
        // A function named MAIN is opened from its own files through the function factory; waiting
        // for its header completion ensures it is stored before Verify runs.
        await (await _editor.Open(f => f.CreateForFunction, function, _editor.WriteFiles("MAIN", "FUNCTION MAIN : INT\nEND_FUNCTION")))
            .Header.Completion.WaitAsync(Wait);

        // Verify only answers success; the name clash between the program "Main" and the function
        // "MAIN" is checked separately through the throttle.
        var (reply, _) = await Verify(program);

        Assert.IsType<SuccessfulResult>(reply);
        var throttle = _editor.Get<ValidationThrottle>();
        // The throttle is an agent, so the test waits until it has handled everything before
        // reading NameErrors with the indexer.
        await Handled(throttle);
        Assert.True(throttle.NameErrors[program] && throttle.NameErrors[function]);
    }

    [Fact]
    public async Task Verify_OfAnUnknownComponent_AnswersASystemError()
    {
        var (reply, _) = await Verify(Guid.NewGuid());

        // An unknown UId makes the verify saga answer a SystemErrorResult instead of success.
        Assert.IsType<SystemErrorResult>(reply);
    }

    /// <summary>Waits until the agent has handled everything sent to it so far (a message it has no handler for queues behind them).</summary>
    private static Task Handled(BaseAgent agent) => agent.Ask<object>(new object());

    /// <summary>
    /// Answers null when the repository holds no component with that UId; the callers assert it
    /// with the null-forgiving operator.
    /// </summary>
    private Task<Program?> Program(Guid uid) =>
        _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid));

    /// <summary>J2 for the given kind in the POU folder; answers the component UId.</summary>
    private async Task<Guid> Create(string kind, string name)
    {
        var uid = Guid.NewGuid();
        // Programs go through the editor's own CreateProgram. Functions and function blocks use
        // the add-component service with a ReturnAddressHeader, which sends the result to the
        // channel.
        if (kind == "program")
        {
            Assert.IsType<CreateComponentResult>(await _editor.CreateProgram(name, uid));
        }
        else
        {
            var channel = new MessageChannel<CreateComponentResult>();
            var header = new ReturnAddressHeader<CreateComponentResult>(channel);
            var service = _editor.Get<IAddNewComponentService>();
            await (kind == "function"
                ? service.CreateNewFunction(name, uid, _editor.PouFolder, header)
                : service.CreateNewFunctionBlock(name, uid, _editor.PouFolder, header));
            Assert.IsType<CreateComponentResult>(await Editor.Reply(channel));
        }
        // Creation writes the file asynchronously, so this polls until the source exists under the
        // component's name.
        await Editor.Eventually(() => File.Exists(Pou(name, ".st")));
        return uid;
    }

    /// <summary>J3 on a program named <paramref name="name"/> kept in the file of another stem.</summary>
    private async Task<Guid> Store(string name, string fileStem)
    {
        var uid = Guid.NewGuid();
        // The source text declares the program under name, while the file is written under
        // fileStem.
        await _editor.OpenProgram(uid, _editor.WriteFiles(fileStem, $"PROGRAM {name}\nEND_PROGRAM", []));
        return uid;
    }

    /// <summary>Runs the rename saga for the kind; answers its reply once the saga has completed.</summary>
    private async Task<object> Rename(string kind, Guid uid, string newName)
    {
        var channel = new MessageChannel<RenameComponentResult>();
        var header = new CompletionHeader();
        var context = new RenameComponentContext(uid, newName, channel, header);
        var factory = _editor.Get<IRenameComponentOrchestratorFactory>();
        // Any kind other than "program" or "function" falls through to the function block factory.
        var orchestrator = kind switch
        {
            "program" => factory.CreateForProgram(context),
            "function" => factory.CreateForFunction(context),
            _ => factory.CreateForFunctionBlock(context)
        };
        // Start only launches the saga; completion is signalled through the header.
        await orchestrator.Start();
        // The reply is read only after completion, so every side effect of the saga has happened
        // before the caller's assertions.
        await header.Completion.WaitAsync(Wait);
        return await Editor.Reply(channel);
    }

    private async Task<object> SyncName(Guid uid, string newName)
    {
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();
        await _editor.Get<ISyncComponentNameOrchestratorFactory>()
            .CreateForProgram(new SyncComponentNameContext(uid, newName, channel, header)).Start();
        // Like Rename, this waits for completion before reading the reply.
        await header.Completion.WaitAsync(Wait);
        return await Editor.Reply(channel);
    }

    private async Task<(object Reply, CompletionHeader Header)> Verify(Guid uid)
    {
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();
        await _editor.Get<IVerifyComponentOrchestratorFactory>()
            .CreateForProgram(new VerifyComponentContext(uid, channel, header)).Start();
        // Unlike Rename and SyncName, this does not wait for completion; the header is returned in
        // case a caller needs to wait on it.
        return (await Editor.Reply(channel), header);
    }
}
