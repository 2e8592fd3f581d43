// The IDE's part, in short: load the plug-in's module beside the host stand-ins, then drive a few
// jobs on the project folder given as the first argument and print what comes back.
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages.CommandResults;
using Ninject;
using StEditor.Application;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.Messages;
using StEditor.Hosts;

var folder = Path.GetFullPath(args.Length > 0 ? args[0] : "project");
Directory.CreateDirectory(folder);
var pouFolder = Path.Combine(folder, "POU");
using var kernel = new StandardKernel(new StEditorApplicationModule(), new HostModule());

// J1: start the language server on the POU folder and store the debug mode.
await kernel.Get<IInitializeStEditorService>().Initialize(Path.Combine(folder, "project.proj"), ["keyword"]);

// J2: a new program.
var programUId = Guid.NewGuid();
var created = new MessageChannel<CreateComponentResult>();
await kernel.Get<IAddNewComponentService>().CreateNewProgram(
    "Main", programUId, pouFolder, new ReturnAddressHeader<CreateComponentResult>(created));
var reply = await created.Next();
Console.WriteLine($"created: {reply}");
if (reply is CreateComponentResult result)
{
    Console.WriteLine($"  file: {string.Join(", ", result.FileNames)}");
}

// J13: a variable, sent by the program's variable editor.
var editor = new Presenter(programUId, "", kernel.Get<ErrorHandler>(), kernel.Get<LogAgent>());
await kernel.Get<IAddNewVariableService>().Handle(new AddNewVariableByComponentUId(programUId, editor));
while (editor.Received.Count == 0)
{
    await Task.Delay(10);
}
Console.WriteLine($"variable editor got: {editor.Received[0]}");

// J4: show the program; the editor opens on its file. (Save needs an open editor, so it comes after.)
var shown = await kernel.Get<IOpenComponentInEditorService>().ShowProgramBy(programUId);
Console.WriteLine(shown.Match(
    document => $"shown: {document.FileName}\n{document.SourceCode}",
    error => $"show failed: {error.Message}"));

// J5: save the editor's text and the program's variables.
var saved = new MessageChannel<SuccessfulResult>();
await kernel.Get<ISaveComponentService>().SaveProgramBy(programUId, new ReturnAddressHeader<SuccessfulResult>(saved));
Console.WriteLine($"saved: {await saved.Next()}");
Console.WriteLine($"  data file: {File.ReadAllText(Path.Combine(pouFolder, "Main.vars.json"))}");

// J6: build the program: its source as the compiler gets it.
var built = new MessageChannel<BuildComponentResult>();
await kernel.Get<IBuildComponentService>().BuildProgramBy(programUId, built);
if (await built.Next() is BuildComponentResult { BuildedComponent: { } component })
{
    Console.WriteLine($"built: {component.Name} from {component.FileName}\n{component.SourceCode}");
}
