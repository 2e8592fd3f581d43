/*
 * Creates new program, function and function-block components. Each Create method joins a folder
 * and a name into a path and rejects paths of 260 characters or more. It then sends a create
 * command to the matching repository agent, with a callback that receives the stored snapshot.
 * That callback's handler sends several messages at once: a request to the shared serializer to
 * write starting source text, and the new component with its .st file name on the caller's return
 * channel. Only programs also publish an added event.
 */
using EditorModule.MessageSystem;
using EditorModule.MessageSystem.CommandHeaders;
using EditorModule.Messages;
using EditorModule.Messages.CommandResults;
using EditorModule.Messages.Events;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;
using StEditor.Application.Properties;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;

namespace StEditor.Application.ApplicationLayer
{
    internal class AddNewComponentService : IAddNewComponentService
    {
        /// <summary>
        /// There is one repository agent per component kind, and each Create method uses only its
        /// own. The serializer is shared by all three stored handlers, and the event handler is
        /// used only by HandleProgramStored.
        /// </summary>
        private readonly IRepositoryAgent<Program> _programCodeRepo;
        private readonly IRepositoryAgent<Function> _functionRepo;
        private readonly IRepositoryAgent<FunctionBlock> _functionBlockRepo;
        private readonly IAgent<ISerializerMessage> _serializer;
        private readonly IEventHandler _eventHandler;

        public AddNewComponentService(
            IRepositoryAgent<Program> programCodeRepo,
            IRepositoryAgent<Function> functionRepo,
            IRepositoryAgent<FunctionBlock> functionBlockRepo,
            IAgent<ISerializerMessage> serializer,
            IEventHandler eventHandler)
        {
            _programCodeRepo = programCodeRepo;
            _functionRepo = functionRepo;
            _functionBlockRepo = functionBlockRepo;
            _serializer = serializer;
            _eventHandler = eventHandler;
        }

        /// <summary>
        /// The aggregate gets a fresh Guid of its own, separate from programComponentUId, which is
        /// what the reply and the event carry. Example: C:\proj and Main combine to C:\proj\Main,
        /// 12 characters, so it passes. A combined path of 260 or more characters takes the second
        /// branch, which throws InvalidOperationException with the two resource messages joined by
        /// a space.
        /// </summary>
        public Task CreateNewProgram(string programName, Guid programComponentUId, string componentPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            return Prelude
                .Some(Path.Combine(componentPath, programName))
                .Where(programFileName => programFileName.Length < 260)
                .Match(programFileName =>
                        _programCodeRepo.Send(
                            new CreateProgram(
                                new Program(Guid.NewGuid(), programName, programComponentUId, programFileName),
                                storedProgram: snapshot => HandleProgramStored(snapshot, header.ReturnChannel))),
                    () => throw new InvalidOperationException(
                        Resources.FilePathIsGreaterThanAllowed + " " + Resources.ProgramWasNotCreated));
        }

        /// <summary>
        /// This follows the same flow as CreateNewProgram but uses the function repository, and the
        /// stored callback goes to HandleFunctionStored with the caller's return channel.
        /// </summary>
        public Task CreateNewFunction(string functionName, Guid functionComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            return Prelude
                .Some(Path.Combine(projectPath, functionName))
                .Where(functionFileName => functionFileName.Length < 260)
                .Match(functionFileName =>
                        _functionRepo.Send(
                            new CreateFunction(
                                new Function(Guid.NewGuid(), functionName, functionComponentUId, functionFileName),
                                storedFunction: snapshot => HandleFunctionStored(snapshot, header.ReturnChannel))),
                    () => throw new InvalidOperationException(
                        Resources.FilePathIsGreaterThanAllowed + " " + Resources.FunctionWasNotCreated));
        }

        /// <summary>
        /// This follows the same flow again for function blocks, ending in
        /// HandleFunctionBlockStored.
        /// </summary>
        public Task CreateNewFunctionBlock(string functionBlockName, Guid functionBlockComponentUId, string projectPath, ReturnAddressHeader<CreateComponentResult> header)
        {
            return Prelude
                .Some(Path.Combine(projectPath, functionBlockName))
                .Where(functionBlockFileName => functionBlockFileName.Length < 260)
                .Match(functionBlockFileName =>
                        _functionBlockRepo.Send(
                            new CreateFunctionBlock(
                                new FunctionBlock(Guid.NewGuid(), functionBlockName, functionBlockComponentUId, functionBlockFileName),
                                storedFunctionBlock: snapshot => HandleFunctionBlockStored(snapshot, header.ReturnChannel))),
                    () => throw new InvalidOperationException(
                        Resources.FilePathIsGreaterThanAllowed + " " + Resources.FunctionBlockWasNotCreated));
        }

        /// <summary>
        /// All sends start before any is awaited, so they have no set order between them. The
        /// returned task completes only when each has completed. The stored file name has no
        /// extension: the serializer gets it unchanged, while the reply reports it with .st, so
        /// C:\proj\Main becomes C:\proj\Main.st.
        /// </summary>
        private Task HandleProgramStored(ProgramSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            // AsTask turns the reply into a Task so it fits this array. The program result also
            // carries the name, and From stamps the event with the program plugin name.
            var tasks = new[]
            {
                _serializer.Send(new SerializeProgram(snapshot, snapshot.FileName, string.Format(Resources.ProgramSourceCode, snapshot.Name))),
                channel.Send(new CreateComponentResult
                {
                    Component = new ProgramComponent
                    {
                        UniqueId = snapshot.ProgramComponentUId,
                        Name = snapshot.Name
                    },
                    FileNames = ImmutableCollectionsMarshal.AsImmutableArray(new[] { Path.ChangeExtension(snapshot.FileName, "st") })
                }).AsTask(),
                _eventHandler.Send(new ProgramAddedEvent{ProgramName = snapshot.Name, ComponentUId = snapshot.ProgramComponentUId}
                    .From(Constants.ProgramPluginName))
            };

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// This works like HandleProgramStored with two sends only: the function source template
        /// and the reply. No added event is published.
        /// </summary>
        private Task HandleFunctionStored(FunctionSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            var tasks = new[]
            {
                _serializer.Send(new SerializeFunction(snapshot, snapshot.FileName, string.Format(Resources.FunctionSourceCode, snapshot.Name))),
                channel.Send(new CreateComponentResult
                {
                    Component = new FunctionComponent
                    {
                        UniqueId = snapshot.FunctionComponentUId,
                    },
                    FileNames = ImmutableCollectionsMarshal.AsImmutableArray(new[] { Path.ChangeExtension(snapshot.FileName, "st") })
                }).AsTask(),
            };

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// This is the same two-send pattern, using the function-block source template and result
        /// type.
        /// </summary>
        private Task HandleFunctionBlockStored(FunctionBlockSnapshot snapshot, IMessageChannel<CreateComponentResult> channel)
        {
            var tasks = new[]
            {
                _serializer.Send(new SerializeFunctionBlock(snapshot, snapshot.FileName, string.Format(Resources.FunctionBlockSourceCode, snapshot.Name))),
                channel.Send(new CreateComponentResult
                {
                    Component = new FunctionBlockComponent
                    {
                        UniqueId = snapshot.FunctionBlockComponentUId
                    },
                    FileNames = ImmutableCollectionsMarshal.AsImmutableArray(new[] { Path.ChangeExtension(snapshot.FileName, "st") })
                }).AsTask(),
            };

            return Task.WhenAll(tasks);
        }
    }
}
