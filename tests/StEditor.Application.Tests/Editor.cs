using System.Collections.Immutable;
using AgentModel.Implementations.Saga;
using AgentModel.Messages;
using EditorModule.Messages.Events.OnlineMode;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages.CommandResults;
using Ninject;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.ApplicationLayer.Debug;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Messages;
using StEditor.Hosts;

namespace StEditor.Application.Tests;

/// <summary>
/// The plug-in as the IDE runs it: a kernel with the application module and the host stand-ins,
/// on a fresh project folder whose components live in POU.
/// </summary>
public sealed class Editor : IDisposable
{
    public Editor()
    {
        Folder = Directory.CreateTempSubdirectory("steditor-").FullName;
        Kernel = new StandardKernel(new StEditorApplicationModule(), new HostModule());
    }

    public StandardKernel Kernel { get; }
    public string Folder { get; }
    public string ProjectFile => Path.Combine(Folder, "plant.proj");
    public string PouFolder => Path.Combine(Folder, "POU");

    public T Get<T>() => Kernel.Get<T>();
    public Hosts.EventHandler Events => Get<Hosts.EventHandler>();
    public PresenterManager Presenters => Get<PresenterManager>();
    public ErrorHandler Errors => Get<ErrorHandler>();

    public Task Initialize() => Get<IInitializeStEditorService>().Initialize(ProjectFile, ["keyword"]);

    /// <summary>J2 for a program; answers what came back on the header's channel.</summary>
    public async Task<object> CreateProgram(string name, Guid componentUId, string? path = null)
    {
        var channel = new MessageChannel<CreateComponentResult>();
        await Get<IAddNewComponentService>().CreateNewProgram(
            name, componentUId, path ?? PouFolder, new ReturnAddressHeader<CreateComponentResult>(channel));
        return await Reply(channel);
    }

    /// <summary>Writes POU/name.st and, when variables are given, its data file; answers the .st path.</summary>
    public string WriteFiles(string name, string source, string[]? variables = null)
    {
        Directory.CreateDirectory(PouFolder);
        var file = Path.Combine(PouFolder, name + ".st");
        File.WriteAllText(file, source);
        if (variables is not null)
        {
            File.WriteAllText(Path.ChangeExtension(file, "vars.json"), "[" + string.Join(",", variables) + "]");
        }
        return file;
    }

    /// <summary>A variable as the data file holds it.</summary>
    public static string Variable(string name, string type, Guid? uid = null) =>
        $$"""{"UniqueId":"{{uid ?? Guid.NewGuid()}}","Name":"{{name}}","Scope":"VAR","TypeName":"{{type}}","Property":"","Comment":"","DefaultValue":null}""";

    /// <summary>J3 through the factory: starts the saga and answers its reply and header.</summary>
    public async Task<(object Reply, CompletionHeader Header)> Open(
        Func<IOpenFromFileServiceOrchestratorFactory, Func<OpenComponentContext, IOrchestrator>> create,
        Guid uid, string file)
    {
        var channel = new MessageChannel<SuccessfulResult>();
        var header = new CompletionHeader();
        var orchestrator = create(Get<IOpenFromFileServiceOrchestratorFactory>())(
            new OpenComponentContext(uid, ImmutableList.Create(file), channel, header));
        await orchestrator.Start();
        return (await Reply(channel), header);
    }

    /// <summary>J3 for a program; returns once the saga has completed.</summary>
    public async Task OpenProgram(Guid uid, string file) =>
        await (await Open(f => f.CreateForProgram, uid, file)).Header.Completion.WaitAsync(TimeSpan.FromSeconds(10));

    /// <summary>J4 for a program: the user opens its editor; answers the presenter.</summary>
    public async Task<Presenter> Show(Guid uid) =>
        Assert.IsType<Presenter>((await Get<IOpenComponentInEditorService>().ShowProgramBy(uid)).Match(d => d.Presenter, ex => throw ex));

    /// <summary>J23 offline: the user sets an enabled breakpoint; returns once it is stored and announced.</summary>
    public async Task AddBreakpoint(Guid componentUId, int line, string fileName)
    {
        var announced = Events.Events.OfType<BreakpointsStateChangedEvent>().Count();
        var saga = Get<IAddNewBreakpointServiceFactory>().Create();
        await saga.Send(new ConfigureForOfflineMode(
            new BreakpointData(line, 0, BreakpointDisplayState.Enabled, componentUId, fileName),
            UniformResourceName.Urn.FromNss("StEditor")));
        await saga.Start();
        await Eventually(() => Events.Events.OfType<BreakpointsStateChangedEvent>().Count() > announced);
    }

    public static async Task<object> Reply<T>(MessageChannel<T> channel) =>
        await channel.Next().WaitAsync(TimeSpan.FromSeconds(10));

    /// <summary>Waits until the probe holds, for the agents' mailboxes to run.</summary>
    public static async Task Eventually(Func<bool> probe)
    {
        for (var i = 0; i < 500 && !probe(); i++)
        {
            await Task.Delay(10);
        }
        Assert.True(probe());
    }

    public void Dispose()
    {
        Kernel.Dispose();
        Directory.Delete(Folder, true);
    }
}
