/*
 * A notice that carries a new name and the file name it belongs to.
 */
namespace StEditor.Application.Messages;

public class UpdateName
{
    public string NewName { get; }
    public string FileName { get; }

    /// <summary>
    /// The newName argument is stored as NewName.
    /// </summary>
    internal UpdateName(string newName, string fileName)
    {
        NewName = newName;
        FileName = fileName;
    }
}
