/*
 * Switches the editor into online mode. It loads snapshots of all programs and creates two
 * unbounded channels for online variable values, then starts the online variable adapter on one of
 * them. It then, concurrently, publishes an event carrying both channels and the program list and
 * tells the presenter manager to enable online mode. The resulting value is dropped through
 * Ignore.
 */
#nullable enable

namespace StEditor.Application.ApplicationLayer
{
    using System.Collections.Immutable;
    using System.Linq;
    using System.Threading.Channels;
    using System.Threading.Tasks;
    using AgentModel.Contract;
    using EditorModule.Messages.OnlineMode;
    using EditorModule.MessageSystem;
    using EditorModule.Messages.Events;
    using FunctionalProgramming;
    using UniformResourceName;
    using AgentModel;
    using Messages.PresenterManager;
    using Messages.ProgramCodeRepository;
    using StEditor.Application.Domain.ProgramCode;

    internal sealed class EnableOnlineModeService: IEnableOnlineModeService
    {
        private readonly IAgent _presenterManager;
        private readonly IRepositoryAgent<Program> _programCodeRepo;
        private readonly IEventHandler _eventHandler;
        private readonly IOnlineVariableAdapter _onlineVariableAdapter;

        public EnableOnlineModeService(
            IAgent presenterManager,
            IRepositoryAgent<Program> programCodeRepo,
            IEventHandler eventHandler,
            IOnlineVariableAdapter onlineVariableAdapter)
        {
            this._presenterManager = presenterManager;
            this._programCodeRepo = programCodeRepo;
            this._eventHandler = eventHandler;
            this._onlineVariableAdapter = onlineVariableAdapter;
        }

        public Task EnableOnlineMode() =>
            this._programCodeRepo.Ask<ProgramSnapshot[]>(
                    new LoadAllPrograms())
                .AsOption()
                .Map(
                    programs =>
                    {
                        // SingleReader and SingleWriter tell the channel it will have at most one
                        // concurrent reader and one concurrent writer, so it can skip
                        // synchronization for more. A second concurrent reader or writer would
                        // break that contract.
                        var newChannel = Channel.CreateUnbounded<OnlineVariable>(
                            new UnboundedChannelOptions
                            {
                                SingleReader = true,
                                SingleWriter = true
                            });
                        // Same options, for the channel of the
                        // EditorModule.Messages.OnlineVariable type, which subscribers receive as
                        // VariableChannel.
                        var oldChannel = Channel.CreateUnbounded<EditorModule.Messages.OnlineVariable>(
                            new UnboundedChannelOptions
                            {
                                SingleReader = true,
                                SingleWriter = true
                            });

                        return (newChannel, oldChannel, programs);
                    })
                .Tap(
                    tuple =>
                    {
                        // The adapter is started on the new channel before the event is published,
                        // so it is already running when subscribers receive that channel.
                        this._onlineVariableAdapter.StartReadVariables(
                            tuple.newChannel);

                        // Program names and component UIds are projected from the same array in
                        // the same order, so index i in both arrays refers to the same program.
                        return Task.WhenAll(
                            this._eventHandler.Send(
                                new ProgramsOnlineModeEnabledEvent
                                {
                                    SenderPluginUrn = Urn.FromNss(Constants.ProgramPluginName),
                                    VariableChannel = tuple.oldChannel,
                                    VariableChannelNew = tuple.newChannel,
                                    ProgramNames = ImmutableArray.Create(tuple.programs.Select(p => p.Name).ToArray()),
                                    ProgramComponentUIds = ImmutableArray.Create(tuple.programs.Select(p => p.ProgramComponentUId).ToArray())
                                }),
                            this._presenterManager.Send(
                                new EnableOnlineMode()));
                    })
                .Ignore();
    }
}
