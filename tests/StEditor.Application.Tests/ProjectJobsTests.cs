/*
 * Covers initialization, adding components and adding a variable, each against a fresh Editor
 * host. Effects are observed on disk, in the program and DebugMode repositories, in raised events,
 * in the ValidationThrottle's name errors, in the errors the host collects and in the messages a
 * presenter receives. Eventually polls for effects that happen asynchronously after a call
 * returns.
 */
using AgentModel;
using AgentModel.Contract;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using LanguageServerProxy.Messages;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Hosts;
using AddNewVariable = StEditor.Application.Messages.VariableEditorPresenter.AddNewVariable;

namespace StEditor.Application.Tests;

/// <summary>J1 initialize, J2 add a component, J13 add a variable.</summary>
public sealed class ProjectJobsTests : IDisposable
{
    private readonly Editor _editor = new();

    public void Dispose() => _editor.Dispose();

    [Fact]
    public async Task Initialize_StartsTheLanguageServerOnThePouFolderAndStoresADebugMode()
    {
        // The source is written before Initialize so the language server finds it in the POU
        // folder.
        Directory.CreateDirectory(_editor.PouFolder);
        File.WriteAllText(Path.Combine(_editor.PouFolder, "Main.st"), "PROGRAM Main\nEND_PROGRAM");

        await _editor.Initialize();

        await Editor.Eventually(() => _editor.Presenters.LanguageServerInitialized is not null);
        Assert.Equal(["Main"], _editor.Presenters.LanguageServerInitialized!.TokenTypes);
        // A non-null breakpoint list shows that Initialize stored a DebugMode.
        var breakpoints = await _editor.Get<IRepositoryAgent<DebugMode>>().Ask<FunctionalProgramming.FList<Breakpoint>>(new LoadBreakpoints());
        Assert.NotNull(breakpoints);
    }

    [Fact]
    public async Task CreateNewProgram_StoresItWritesItsSourceAndReportsIt()
    {
        var uid = Guid.NewGuid();

        var reply = Assert.IsType<CreateComponentResult>(await _editor.CreateProgram("Main", uid));

        var file = Path.Combine(_editor.PouFolder, "Main.st");
        Assert.Equal(file, Assert.Single(reply.FileNames));
        Assert.Equal(uid, reply.Component!.UniqueId);
        // The file is written asynchronously, so this polls until it exists and starts with the
        // program header.
        await Editor.Eventually(() => File.Exists(file) && File.ReadAllText(file).StartsWith("PROGRAM Main"));
        await Editor.Eventually(() => _editor.Events.Events.OfType<ProgramAddedEvent>().Any(e => e.ComponentUId == uid));
        Assert.NotNull(await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid)));
    }

    [Fact]
    public async Task CreateNewFunction_WritesAFunctionWithAReturnType()
    {
        var channel = new MessageChannel<CreateComponentResult>();

        await _editor.Get<IAddNewComponentService>().CreateNewFunction(
            "Scale", Guid.NewGuid(), _editor.PouFolder, new ReturnAddressHeader<CreateComponentResult>(channel));

        Assert.IsType<CreateComponentResult>(await Editor.Reply(channel));
        var file = Path.Combine(_editor.PouFolder, "Scale.st");
        // A new function is written with "void" as its return type.
        await Editor.Eventually(() => File.Exists(file) && File.ReadAllText(file).StartsWith("FUNCTION Scale : void"));
    }

    [Fact]
    public async Task CreateNewProgram_WithANameTakenTwice_ReportsTheClashAndRemovesTheProgram()
    {
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();
        await _editor.CreateProgram("Main", first);

        // "main" differs from "Main" only in case, so the second program clashes with the first.
        await _editor.CreateProgram("main", second);

        await Editor.Eventually(() => _editor.Events.Events.OfType<ProgramRemovedEvent>().Any());
        var throttle = _editor.Get<ValidationThrottle>();
        // Both programs must end up with a name error, and the throttle must hold exactly those
        // two entries.
        await Editor.Eventually(() => throttle.NameErrors.Count == 2 && throttle.NameErrors.Values.All(error => error));
    }

    [Fact]
    public async Task CreateNewProgram_WithAPathOf260Characters_AnswersAUserErrorAndStoresNothing()
    {
        var uid = Guid.NewGuid();
        // For a 40-character folder the name has 219 characters, so folder, one separator and name
        // make 260 characters before ".st".
        var name = new string('a', 259 - _editor.PouFolder.Length);

        Assert.IsType<UserProjectErrorResult>(await _editor.CreateProgram(name, uid));

        // The rejected program is not stored in the repository.
        Assert.Null(await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid)));
    }

    [Fact]
    public async Task AddNewVariable_AddsABoolVariableAndTellsTheSenderAndTheIde()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        // The presenter that asks for the variable and expects an AddNewVariable message in
        // return.
        var sender = new Presenter(uid, "", _editor.Errors, _editor.Get<IAgent<LogMessage>>());

        await _editor.Get<IAddNewVariableService>().Handle(new AddNewVariableByComponentUId(uid, sender));

        await Editor.Eventually(() => sender.Received.OfType<AddNewVariable>().Any());
        await Editor.Eventually(() => _editor.Events.Events.OfType<VariableAddedEvent>().Any());
        var program = await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid));
        // Exactly one variable, of type bool, whose name matches what the sender was told.
        var variable = Assert.Single(program!.GetAllVariables());
        Assert.Equal("bool", variable.TypeName);
        Assert.Equal(sender.Received.OfType<AddNewVariable>().Single().Name, variable.Name);
    }

    [Fact]
    public async Task AddNewVariable_ForAnUnknownComponent_ChangesNothing()
    {
        var uid = Guid.NewGuid();
        await _editor.CreateProgram("Main", uid);
        var sender = new Presenter(uid, "", _editor.Errors, _editor.Get<IAgent<LogMessage>>());

        // The request names a fresh UId, not the program that was created.
        await _editor.Get<IAddNewVariableService>().Handle(new AddNewVariableByComponentUId(Guid.NewGuid(), sender));

        // The failure is reported to the host's error collector.
        await Editor.Eventually(() => _editor.Errors.Errors.Any());
        var program = await _editor.Get<IRepositoryAgent<Program>>().Ask(new LoadComponentByComponentUId(uid));
        // The existing program gains no variable and the sender is told nothing.
        Assert.Empty(program!.GetAllVariables());
        Assert.Empty(sender.Received.OfType<AddNewVariable>());
    }
}
