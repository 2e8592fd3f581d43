// Stand-in for the editor's view of one component (StEditor presenter and variable editor presenter in one).
using AgentModel;
using AgentModel.Contract;
using Msg = StEditor.Application.Messages;
using StEditorMsg = StEditor.Application.Messages.StEditorPresenter;

namespace StEditor.Hosts;

/// <summary>
/// Keeps every message it is sent, answers GetSourceCode with its text and remembers MarkAsSaved.
/// Setting Text (the user typing) makes the view unsaved again.
/// </summary>
public sealed class Presenter : BaseAgent
{
    private readonly List<object> _received = [];
    private readonly Lock _gate = new();
    private string _text;
    private bool _isSaved;

    public Presenter(Guid componentUId, string text, IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        ComponentUId = componentUId;
        _text = text;
        RegisterHandler<object>(Keep);
        RegisterHandler<StEditorMsg.GetSourceCode, string>(GetSourceCode);
        RegisterHandler<Msg.GetSourceCode, string>(GetSourceCode);
        RegisterHandler<StEditorMsg.MarkAsSaved>(MarkAsSaved);
    }

    public Guid ComponentUId { get; }

    public string Text
    {
        get
        {
            lock (_gate)
            {
                return _text;
            }
        }
        set
        {
            lock (_gate)
            {
                _text = value;
                _isSaved = false;
            }
        }
    }

    public bool IsSaved
    {
        get
        {
            lock (_gate)
            {
                return _isSaved;
            }
        }
    }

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

    private async Task<string> GetSourceCode(object message)
    {
        await Keep(message);
        return Text;
    }

    private async Task MarkAsSaved(object message)
    {
        await Keep(message);
        lock (_gate)
        {
            _isSaved = true;
        }
    }
}
