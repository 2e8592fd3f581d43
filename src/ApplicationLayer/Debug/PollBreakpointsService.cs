/*
 * Answers a breakpoint request by asking the debug mode repository for its stored breakpoints and
 * translating each one to the message Breakpoint type. It sends the translated list on the
 * caller's return channel and keeps no state of its own. A missing answer is turned into a
 * SystemErrorResult instead of a list.
 */
using System.Linq;
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using EditorModule.MessageSystem;
using FunctionalProgramming;
using static FunctionalProgramming.Prelude;
using StEditor.Application.Messages.DebugModeRepository;
using StEditor.Application.Domain.DebugMode;
using EditorModule.Messages.CommandResults.OnlineMode;
using Breakpoint = EditorModule.Messages.OnlineMode.Breakpoint;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class PollBreakpointsService : IPollBreakpointsService
{
    private readonly IRepositoryAgent<DebugMode> _debugModeRepository;

    public PollBreakpointsService(IRepositoryAgent<DebugMode> debugModeRepository)
    {
        _debugModeRepository = debugModeRepository;
    }

    /// <summary>
    /// Ask is turned into an option. An empty list still yields a result with zero breakpoints,
    /// while no value at all sends an InvalidOperationException wrapped in SystemErrorResult.
    /// </summary>
    public Task Start(IMessageChannel<RequestBreakpointsResult> returnChannel) =>
        _debugModeRepository
            .Ask<FList<Domain.DebugMode.Breakpoint>>(new LoadBreakpoints())
            .AsOption()
            .Match(
                breakpoints => returnChannel
                    .Send(new RequestBreakpointsResult
                    {
                        Breakpoints = breakpoints
                            .Select(Translator.From)
                            .ToArray()
                            .ToImmutableArray()
                    })
                    .AsTask(),

                () =>
                    returnChannel
                        .Send(new SystemErrorResult(new InvalidOperationException()))
                        .AsTask()
            );
}
