// Stand-in for the editor's view manager (the presenter manager): opens, finds and removes component views.
using System.Collections.Immutable;
using AgentModel;
using AgentModel.Contract;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Messages;
using PM = StEditor.Application.Messages.PresenterManager;

namespace StEditor.Hosts;

/// <summary>
/// Keeps every message it is sent. An AddNew…Presenter message opens a Presenter on the full text
/// of the component (put together again from the parsed header and body) and registers it under
/// the component UId before the message's callback is called.
/// </summary>
public sealed class PresenterManager : BaseAgent
{
    private readonly IAgent<Exception> _errorHandler;
    private readonly IAgent<LogMessage> _logAgent;
    private readonly IParseSourceCodeService _parser;
    private readonly Dictionary<Guid, Presenter> _presenters = [];
    private readonly HashSet<Guid> _programs = [];
    private readonly List<object> _received = [];

    public PresenterManager(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IParseSourceCodeService parser)
        : base(errorHandler, logAgent)
    {
        _errorHandler = errorHandler;
        _logAgent = logAgent;
        _parser = parser;
        RegisterHandler<object>(Keep);
        RegisterHandler<PM.AddNewProgramPresenter>(m =>
            Open(m, m.ComponentUId, m.Content, null, isProgram: true, m.OnPresenterAdded));
        RegisterHandler<PM.AddNewFunctionPresenter>(m =>
            Open(m, m.ComponentUId, m.Content, m.Content.ReturnType, isProgram: false, m.OnPresenterAdded));
        RegisterHandler<PM.AddNewFunctionBlockPresenter>(m =>
            Open(m, m.ComponentUId, m.Content, null, isProgram: false, m.OnPresenterAdded));
        RegisterHandler<PM.GetPresenterByComponentUId, Presenter?>(GetPresenter);
        RegisterHandler<PM.RemovePresenterByComponentUId>(Remove);
        RegisterHandler<PM.LanguageServerInitialized>(m =>
        {
            LanguageServerInitialized = m;
            return Keep(m);
        });
        RegisterHandler<PM.EnableOnlineMode>(EnableOnlineMode);
        RegisterHandler<PM.DisableOnlineMode>(m =>
        {
            IsOnlineModeEnabled = false;
            return Keep(m);
        });
    }

    public bool IsOnlineModeEnabled { get; private set; }

    /// <summary>The token lists the language server's start-up answer carried (last one wins).</summary>
    public PM.LanguageServerInitialized? LanguageServerInitialized { get; private set; }

    public IReadOnlyList<object> Received
    {
        get
        {
            lock (_received)
            {
                return [.. _received];
            }
        }
    }

    private Task Keep(object message)
    {
        lock (_received)
        {
            _received.Add(message);
        }
        return Task.CompletedTask;
    }

    private async Task Open(object message, Guid componentUId, ComponentData content, string? returnType, bool isProgram,
        Func<PresenterAdded, Task> onPresenterAdded)
    {
        await Keep(message);
        var text = _parser.Format(content.ComponentType, content.InstanceName, content.Content, returnType);
        var presenter = new Presenter(componentUId, text, _errorHandler, _logAgent);
        lock (_presenters)
        {
            _presenters[componentUId] = presenter;
            if (isProgram)
            {
                _programs.Add(componentUId);
            }
        }
        await onPresenterAdded(new PresenterAdded(componentUId, IsOnlineModeEnabled, presenter));
    }

    private async Task<Presenter?> GetPresenter(PM.GetPresenterByComponentUId message)
    {
        await Keep(message);
        lock (_presenters)
        {
            return _presenters.GetValueOrDefault(message.ComponentUId);
        }
    }

    private async Task Remove(PM.RemovePresenterByComponentUId message)
    {
        await Keep(message);
        lock (_presenters)
        {
            _presenters.Remove(message.ComponentUId);
            _programs.Remove(message.ComponentUId);
        }
    }

    private async Task EnableOnlineMode(PM.EnableOnlineMode message)
    {
        await Keep(message);
        IsOnlineModeEnabled = true;
        ImmutableArray<Guid> programs;
        lock (_presenters)
        {
            programs = [.. _programs];
        }
        await message.OnEnabled(programs);
    }
}
