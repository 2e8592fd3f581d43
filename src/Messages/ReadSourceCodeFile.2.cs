/*
 * Internal serializer commands that act on the files of programs, functions and function blocks.
 * They cover reading source by file name template, checking whether a snapshot has been saved,
 * removing or renaming a component's files, and writing program source code. Each type implements
 * ISerializerMessage and holds only values set in its constructor. Removal commands carry a file
 * name template and the component id; rename commands carry an old file name, a new file name and
 * the id.
 */
using System;
using EditorModule.MessageSystem;
using FunctionalProgramming;

namespace StEditor.Application.Messages;

// Загрузка ПЛК программы
internal sealed class ReadSourceCodeFile : ISerializerMessage
{
    /// <summary>
    /// File name template supplied by the caller, stored without checks.
    /// </summary>
    public string FileNameTemplate { get; }

    internal ReadSourceCodeFile(string fileNameTemplate)
    {
        FileNameTemplate = fileNameTemplate;
    }
}

/// <summary>
/// Команда на проверку, была ли сохранена программа
/// </summary>
internal class HasProgramBeenSaved : ISerializerMessage
{
    public Domain.ProgramCode.ProgramSnapshot Program { get; }

    internal HasProgramBeenSaved(Domain.ProgramCode.ProgramSnapshot program)
    {
        // A null program throws ArgumentNullException here, so an instance always holds a
        // snapshot; the function and block variants below store their argument as given, null
        // included.
        Program = program ?? throw new ArgumentNullException(nameof(program));
    }
}

/// <summary>
/// Команда на проверку, была ли сохранена функция
/// </summary>
internal class HasFunctionBeenSaved : ISerializerMessage
{
    public Domain.Function.FunctionSnapshot Function { get; }

    internal HasFunctionBeenSaved(Domain.Function.FunctionSnapshot function)
    {
        Function = function;
    }
}

/// <summary>
/// Команда на проверку, была ли сохранен функциональный блок
/// </summary>
internal class HasFunctionBlockBeenSaved : ISerializerMessage
{
    public Domain.FunctionBlock.FunctionBlockSnapshot FunctionBlock { get; }

    /// <summary>
    /// Stores functionBlock as given, without the null check that HasProgramBeenSaved applies.
    /// </summary>
    internal HasFunctionBlockBeenSaved(Domain.FunctionBlock.FunctionBlockSnapshot functionBlock)
    {
        FunctionBlock = functionBlock;
    }
}

/// <summary>
/// Команда на разрушение программы: удаление всех файлов компонента
/// </summary>
internal sealed class RemoveProgramFiles : ISerializerMessage
{
    public Guid ProgramCodeUId { get; }

    internal string TemplateFileName { get; }

    /// <summary>
    /// Arguments run template first and id second, the reverse of the property order.
    /// </summary>
    internal RemoveProgramFiles(string templateFileName, Guid programCodeUId)
    {
        TemplateFileName = templateFileName;

        ProgramCodeUId = programCodeUId;
    }
}

/// <summary>
/// Команда на разрушение функции: удаление всех файлов компонента
/// </summary>
internal sealed class RemoveFunctionFiles : ISerializerMessage
{
    public Guid FunctionUId { get; }

    internal string TemplateFileName { get; }

    /// <summary>
    /// The second argument, named programCodeUId, is stored as FunctionUId.
    /// </summary>
    internal RemoveFunctionFiles(string templateFileName, Guid programCodeUId)
    {
        TemplateFileName = templateFileName;

        FunctionUId = programCodeUId;
    }
}

/// <summary>
/// Команда на разрушение ФБ: удаление всех файлов компонента
/// </summary>
internal sealed class RemoveFunctionBlockFiles : ISerializerMessage
{
    public Guid FunctionBlockUId { get; }

    internal string TemplateFileName { get; }

    internal RemoveFunctionBlockFiles(string templateFileName, Guid functionBlockUId)
    {
        TemplateFileName = templateFileName;

        FunctionBlockUId = functionBlockUId;
    }
}

/// <summary>
/// Carries the old and new file names with the program id; RenameFunctionFile and
/// RenameFunctionBlockFile repeat this shape for their component kinds.
/// </summary>
internal sealed class RenameProgramFile : ISerializerMessage
{
    internal string OldFileName { get; }

    internal string NewFileName { get; }

    internal Guid ProgramUId { get; }

    internal RenameProgramFile(
        string oldFileName,
        string newFileName,
        Guid programUId)
    {
        OldFileName = oldFileName;
        NewFileName = newFileName;
        ProgramUId = programUId;
    }
}

internal sealed class RenameFunctionFile : ISerializerMessage
{
    internal string OldFileName { get; }

    internal string NewFileName { get; }

    internal Guid FunctionUId { get; }

    internal RenameFunctionFile(
        string oldFileName,
        string newFileName,
        Guid functionUId)
    {
        OldFileName = oldFileName;
        NewFileName = newFileName;
        FunctionUId = functionUId;
    }
}

internal sealed class RenameFunctionBlockFile : ISerializerMessage
{
    internal string OldFileName { get; }

    internal string NewFileName { get; }

    internal Guid FunctionBlockUId { get; }

    internal RenameFunctionBlockFile(
        string oldFileName,
        string newFileName,
        Guid functionBlockUId)
    {
        OldFileName = oldFileName;
        NewFileName = newFileName;
        FunctionBlockUId = functionBlockUId;
    }
}

/// <summary>
/// Сообщение на сериализацию программы
/// </summary>
internal sealed class SerializeProgram : ISerializerMessage
{
    /// <summary>
    /// Snapshot of the program to write, of the same type that OnSerialized accepts.
    /// </summary>
    internal Domain.ProgramCode.ProgramSnapshot ProgramSnapshot { get; }

    /// <summary>
    /// Полный путь к файлу программы без расширения
    /// </summary>
    internal string FileName { get; }

    /// <summary>
    /// Исходный код программы
    /// </summary>
    public string SourceCode { get; }

    /// <summary>
    /// Обработчик события, что программа была сохранена
    /// </summary>
    public Func<Domain.ProgramCode.ProgramSnapshot, System.Threading.Tasks.Task> OnSerialized { get; }

    /// <summary>
    /// Leaving out onSerialized sets OnSerialized to null, so any code that invokes it must test
    /// for null first.
    /// </summary>
    internal SerializeProgram(
        Domain.ProgramCode.ProgramSnapshot programSnapshot,
        string fileName,
        string sourceCode,
        Func<Domain.ProgramCode.ProgramSnapshot, System.Threading.Tasks.Task> onSerialized = null)
    {
        ProgramSnapshot = programSnapshot;
        FileName = fileName;
        SourceCode = sourceCode;
        OnSerialized = onSerialized;
    }
}
