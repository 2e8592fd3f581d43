/*
 * Wraps file access: reading and writing whole files as text, running stream callbacks opened with
 * the given FileStreamOptions, creating directories, renaming files and loading Avalonia
 * resources.
 */
namespace StEditor.Application;

public interface IFileSystemService
{
    Task<string> ReadFile(string fileName);
    Task WriteFile(string fileName, string content);
    Task<TResult> Execute<TResult>(Func<Stream, Task<TResult>> func, string fileName, FileStreamOptions options);
    Task Execute(Func<Stream, Task> func, string fileName, FileStreamOptions options);
    void CreateDirectoryIfNotExist(string directory);
    void RenameFile(string oldFileName, string newFileName);

    /// <param name="resourceUri">An uri with the <b>avares://</b> scheme.</param>
    object LoadAvaloniaResource(Uri resourceUri);
}
