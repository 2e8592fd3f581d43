/*
 * Keeps components on disk. A component's FileName is its path without extension: the source goes
 * to "<FileName>.st" and a program's variables to the sibling "<FileName>.vars.json" (a JSON
 * array). The serializer writes, reads and renames these files, rebuilds snapshots from
 * them, and remembers per component UId the snapshot last written or read, which answers
 * Has...BeenSaved.
 */
using System.Collections.Immutable;
using System.Text.Json;
using AgentModel;
using AgentModel.Contract;
using FunctionalProgramming;
using StEditor.Application.ApplicationLayer;
using StEditor.Application.BoundaryObjects;
using StEditor.Application.Domain;
using StEditor.Application.Domain.Function;
using StEditor.Application.Domain.FunctionBlock;
using StEditor.Application.Domain.ProgramCode;
using StEditor.Application.Messages;

namespace StEditor.Application.Infrastructure;

internal sealed class Serializer : BaseAgent<ISerializerMessage>
{
    private readonly IParseSourceCodeService _parser;

    /// <summary>Component UId → the snapshot last written or read for it.</summary>
    private readonly Dictionary<Guid, object> _saved = [];

    public Serializer(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent, IParseSourceCodeService parser)
        : base(errorHandler, logAgent)
    {
        _parser = parser;

        RegisterHandler<SerializeProgram>(command =>
        {
            Write(command.FileName, command.SourceCode);
            File.WriteAllText(DataFileOf(command.FileName),
                JsonSerializer.Serialize(command.ProgramSnapshot.Variables.Select(VariableRecord.From).ToArray()));
            return Written(command.ProgramSnapshot.ProgramComponentUId, command.ProgramSnapshot, command.OnSerialized);
        });
        RegisterHandler<SerializeFunction>(command =>
        {
            Write(command.FileName, command.SourceCode);
            return Written(command.FunctionSnapshot.FunctionComponentUId, command.FunctionSnapshot, command.OnSerialized);
        });
        RegisterHandler<SerializeFunctionBlock>(command =>
        {
            Write(command.FileName, command.SourceCode);
            return Written(command.FunctionBlockSnapshot.FunctionBlockComponentUId, command.FunctionBlockSnapshot, command.OnSerialized);
        });

        RegisterHandler<ReadSourceCodeFile, Option<string>>(query =>
            Task.FromResult(File.Exists(SourceFileOf(query.FileNameTemplate))
                ? Prelude.Some(File.ReadAllText(SourceFileOf(query.FileNameTemplate)))
                : default));

        RegisterHandler<DeserializeProgram, Result<ProgramSnapshot>>(query => Task.FromResult(
            Read(query.FileNames, query.ComponentUId, _parser.ParseProgram,
                (name, fileName) => new ProgramSnapshot(Guid.NewGuid(), name, query.ComponentUId, ReadVariables(fileName)))));
        RegisterHandler<DeserializeFunction, Result<FunctionSnapshot>>(query => Task.FromResult(
            Read(query.FileNames, query.ComponentUId, _parser.ParseFunction,
                (name, _) => new FunctionSnapshot(Guid.NewGuid(), name, query.ComponentUId))));
        RegisterHandler<DeserializeFunctionBlock, Result<FunctionBlockSnapshot>>(query => Task.FromResult(
            Read(query.FileNames, query.ComponentUId, _parser.ParseFunctionBlock,
                (name, _) => new FunctionBlockSnapshot(Guid.NewGuid(), name, query.ComponentUId))));

        RegisterHandler<HasProgramBeenSaved, bool>(query =>
            Task.FromResult(IsSaved(query.Program.ProgramComponentUId, query.Program)));
        RegisterHandler<HasFunctionBeenSaved, bool>(query =>
            Task.FromResult(IsSaved(query.Function.FunctionComponentUId, query.Function)));
        RegisterHandler<HasFunctionBlockBeenSaved, bool>(query =>
            Task.FromResult(IsSaved(query.FunctionBlock.FunctionBlockComponentUId, query.FunctionBlock)));

        RegisterHandler<RenameProgramFile>(command =>
            Rename(command.OldFileName, command.NewFileName, command.OnSuccess, command.OnFailure));
        RegisterHandler<RenameFunctionFile>(command =>
            Rename(command.OldFileName, command.NewFileName, command.OnSuccess, command.OnFailure));
        RegisterHandler<RenameFunctionBlockFile>(command =>
            Rename(command.OldFileName, command.NewFileName, command.OnSuccess, command.OnFailure));
    }

    private static string SourceFileOf(string fileName) => Path.ChangeExtension(fileName, Constants.SourceCodeExtension);

    private static string DataFileOf(string fileName) => Path.ChangeExtension(fileName, "vars.json");

    private static void Write(string fileName, string sourceCode)
    {
        var directory = Path.GetDirectoryName(SourceFileOf(fileName));
        if (!string.IsNullOrEmpty(directory))
        {
            Directory.CreateDirectory(directory);
        }
        File.WriteAllText(SourceFileOf(fileName), sourceCode);
    }

    /// <summary>Remembers the snapshot as last written, then calls back when asked to.</summary>
    private Task Written<TSnapshot>(Guid componentUId, TSnapshot snapshot, Func<TSnapshot, Task>? onSerialized)
        where TSnapshot : notnull
    {
        _saved[componentUId] = snapshot;
        return onSerialized?.Invoke(snapshot) ?? Task.CompletedTask;
    }

    /// <summary>
    /// Builds a snapshot from the component's .st file (the first .st of the file names, else the
    /// first name): its header gives the name, the path without extension the file name. Any
    /// failure (no file, unreadable, another kind) is answered as an error Result.
    /// </summary>
    private Result<TSnapshot> Read<TSnapshot>(IImmutableList<string> fileNames, Guid componentUId,
        Func<string, ComponentData> parse, Func<Name, string, TSnapshot> build) where TSnapshot : class
    {
        try
        {
            var file = fileNames.FirstOrDefault(name => string.Equals(Path.GetExtension(name), ".st", StringComparison.OrdinalIgnoreCase))
                ?? fileNames.FirstOrDefault()
                ?? throw new InvalidOperationException("No file name was given.");
            var fileName = Path.ChangeExtension(file, null);
            var data = parse(File.ReadAllText(SourceFileOf(fileName)));
            var snapshot = build(new Name(data.InstanceName, fileName), fileName);
            _saved[componentUId] = snapshot;
            return Result<TSnapshot>.Ok(snapshot);
        }
        catch (Exception ex)
        {
            return Result<TSnapshot>.Failure(ex);
        }
    }

    /// <summary>Reads a program's data file; a missing file throws, so Read answers an error.</summary>
    private static VariableSnapshot[] ReadVariables(string fileName) =>
        (JsonSerializer.Deserialize<VariableRecord[]>(File.ReadAllText(DataFileOf(fileName))) ?? [])
            .Select(record => record.ToSnapshot()).ToArray();

    private bool IsSaved(Guid componentUId, object snapshot) =>
        _saved.TryGetValue(componentUId, out var saved) && saved.Equals(snapshot);

    /// <summary>Moves the .st file and, when there is one, the data file; then calls back.</summary>
    private static async Task Rename(string oldFileName, string newFileName, Func<Task> onSuccess, Func<Exception, Task> onFailure)
    {
        try
        {
            Move(SourceFileOf(oldFileName), SourceFileOf(newFileName));
            if (File.Exists(DataFileOf(oldFileName)))
            {
                Move(DataFileOf(oldFileName), DataFileOf(newFileName));
            }
        }
        catch (Exception ex)
        {
            await onFailure(ex);
            return;
        }
        await onSuccess();
    }

    private static void Move(string from, string to)
    {
        if (!string.Equals(from, to, StringComparison.Ordinal))
        {
            File.Move(from, to);
        }
    }

    /// <summary>One variable as stored in the data file; scope and property keep their input text.</summary>
    private sealed record VariableRecord(Guid UniqueId, string Name, string Scope, string TypeName, string Property,
        string Comment, string? DefaultValue)
    {
        public static VariableRecord From(VariableSnapshot variable) =>
            new(variable.UniqueId, variable.Name, variable.Scope.GetInputValue(), variable.TypeName,
                variable.Property.GetInputValue(), variable.Comment, variable.DefaultValue?.ToString());

        public VariableSnapshot ToSnapshot() =>
            new(UniqueId, Name, new VariableScope(Scope), TypeName, new VariableProperty(Property), Comment, DefaultValue);
    }
}
