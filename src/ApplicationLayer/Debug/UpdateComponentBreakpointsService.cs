/*
 * Holds the debug-mode repository, error handler and event handler that it receives through its
 * constructor. It implements IUpdateComponentBreakpointsService.
 */
using AgentModel;
using AgentModel.Contract;

using EditorModule.MessageSystem;
using EditorModule.Messages.CommandResults.OnlineMode;
using EditorModule.Messages.Events.OnlineMode;

using FunctionalProgramming;

using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain.DebugMode;
using StEditor.Application.Domain.DebugMode.Commands;
using StEditor.Application.Messages.DebugModeRepository;

namespace StEditor.Application.ApplicationLayer.Debug;

internal sealed class UpdateComponentBreakpointsService : IUpdateComponentBreakpointsService
{
  private readonly IRepositoryAgent<DebugMode> _debugModeRepository;
  private readonly IAgent<Exception> _errorHandler;
  private readonly IEventHandler _eventHandler;

  /// <summary>
  /// All three dependencies come from the container and are kept as readonly fields for the
  /// object's lifetime.
  /// </summary>
  public UpdateComponentBreakpointsService(IRepositoryAgent<DebugMode> debugModeRepository, IAgent<Exception> errorHandler, IEventHandler eventHandler)
  {
    _debugModeRepository = debugModeRepository;
    _errorHandler = errorHandler;
    _eventHandler = eventHandler;
  }

  /// <summary>
  /// Replaces all stored breakpoints of the component with the given ones, each wrapped for online
  /// or offline mode, and then announces the change. A failure, such as a state that the
  /// translation does not know, goes to the error handler and leaves the stored breakpoints as they
  /// were.
  /// </summary>
  public Task UpdateBy(Guid componentUId, FList<BreakpointData> breakpoints, bool isOnlineModeEnabled) =>
    _debugModeRepository.Send(new UpdateDebugMode(
      debugMode => debugMode.AsTask()
        .Then(debug => debug.Execute(new UpdateBreakpointCollectionByComponentUId(
          componentUId, breakpoints.Select(breakpoint => Translator.From(breakpoint, isOnlineModeEnabled))))),
      () => _eventHandler.Send(new BreakpointsStateChangedEvent()),
      ex => _errorHandler.Send(ex)));
}
