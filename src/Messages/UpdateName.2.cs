/*
 * Message carrying one new name, set through its internal constructor.
 */
namespace StEditor.Application.Messages;

public class UpdateName
{
    public string NewName { get; }

    internal UpdateName(string newTitle) => this.NewName = newTitle;
}
