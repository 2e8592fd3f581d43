/*
 * Wraps file access: reading and writing whole files as text, running stream callbacks opened with
 * the given FileStreamOptions, creating directories, renaming files and loading Avalonia
 * resources.
 */
namespace StEditor.Application;

/// <summary>
/// File and resource access used by the application layer, kept behind an interface so callers do
/// not touch the file system directly.
/// </summary>
public interface IFileSystemService
{
    Task<string> ReadFile(string fileName);
    Task WriteFile(string fileName, string content);
    /// <summary>
    /// The caller's func receives the opened stream, which is configured by options.
    /// </summary>
    Task<TResult> Execute<TResult>(Func<Stream, Task<TResult>> func, string fileName, FileStreamOptions options);
    Task Execute(Func<Stream, Task> func, string fileName, FileStreamOptions options);
    void CreateDirectoryIfNotExist(string directory);
    void RenameFile(string oldFileName, string newFileName);

    /// <summary>
    /// Loads a resource Axaml file.
    /// </summary>
    /// <param name="resourceUri">An uri with the <b>avares://</b> scheme.</param>
    /// <returns>Type: <see cref="object"/></returns>
    object LoadAvaloniaResource(Uri resourceUri);
}
