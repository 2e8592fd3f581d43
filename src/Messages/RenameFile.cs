/*
 * Three serializer requests each ask to rename a source file from OldFileName to NewFileName: one
 * for a program, one for a function and one for a function block. They have the same shape and
 * differ only in which UId they carry. Each carries two Task-returning callbacks, so the sender's
 * follow-up travels inside the message. OnSuccess takes nothing, and OnFailure takes the Exception
 * that stopped the rename. No constructor checks its arguments, so null names or callbacks are
 * stored unchanged.
 */
using AgentModel;

namespace StEditor.Application.Messages
{
    internal sealed class RenameProgramFile : ISerializerMessage
    {
        internal string OldFileName { get; }
        internal string NewFileName { get; }
        internal Guid ProgramUId { get; }
        /// <summary>
        /// Both callbacks are required here, while on the update messages they are optional and
        /// default to null.
        /// </summary>
        internal Func<Task> OnSuccess { get; }
        internal Func<Exception, Task> OnFailure { get; }

        internal RenameProgramFile(string oldFileName, string newFileName, Guid programUId, Func<Task> onSuccess, Func<Exception, Task> onFailure)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
            ProgramUId = programUId;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
        }
    }

    /// <summary>
    /// This has the same shape as RenameProgramFile, but it is keyed by FunctionUId for a
    /// function's source file.
    /// </summary>
    internal sealed class RenameFunctionFile : ISerializerMessage
    {
        internal string OldFileName { get; }
        internal string NewFileName { get; }
        internal Guid FunctionUId { get; }
        internal Func<Task> OnSuccess { get; }
        internal Func<Exception, Task> OnFailure { get; }

        internal RenameFunctionFile(string oldFileName, string newFileName, Guid functionUId, Func<Task> onSuccess, Func<Exception, Task> onFailure)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
            FunctionUId = functionUId;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
        }
    }

    /// <summary>
    /// This has the same shape as RenameProgramFile, but it is keyed by FunctionBlockUId for a
    /// function block's file.
    /// </summary>
    internal sealed class RenameFunctionBlockFile : ISerializerMessage
    {
        internal string OldFileName { get; }
        internal string NewFileName { get; }
        internal Guid FunctionBlockUId { get; }
        internal Func<Task> OnSuccess { get; }
        internal Func<Exception, Task> OnFailure { get; }

        internal RenameFunctionBlockFile(string oldFileName, string newFileName, Guid functionBlockUId, Func<Task> onSuccess, Func<Exception, Task> onFailure)
        {
            OldFileName = oldFileName;
            NewFileName = newFileName;
            FunctionBlockUId = functionBlockUId;
            OnSuccess = onSuccess;
            OnFailure = onFailure;
        }
    }
}
