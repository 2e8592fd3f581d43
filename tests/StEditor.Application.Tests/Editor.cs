using System.Collections.Immutable;
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages.CommandResults;
using Ninject;
using StEditor.Application;
using StEditor.Application.ApplicationLayer;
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
