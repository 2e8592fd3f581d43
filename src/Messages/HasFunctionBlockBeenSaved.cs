/*
 * A serializer query about whether the given function block snapshot has been saved, with the
 * snapshot stored exactly as passed.
 */
using AgentModel;
using StEditor.Application.Domain.FunctionBlock;

namespace StEditor.Application.Messages;

internal class HasFunctionBlockBeenSaved : ISerializerMessage
{
    public FunctionBlockSnapshot FunctionBlock { get; }

    internal HasFunctionBlockBeenSaved(FunctionBlockSnapshot functionBlock)
    {
        FunctionBlock = functionBlock;
    }
}
