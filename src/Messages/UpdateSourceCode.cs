/*
 * A notice that carries new source code text for an editor view.
 */
namespace StEditor.Application.Messages;

/// <summary>
/// Message that carries the whole new source code text to show.
/// </summary>
public sealed class UpdateSourceCode
{
    public string NewSourceCode { get; }

    internal UpdateSourceCode(string newSourceCode)
    {
        NewSourceCode = newSourceCode;
    }
}
