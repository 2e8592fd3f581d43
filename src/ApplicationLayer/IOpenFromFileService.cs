/*
 * Contract for opening programs, functions and function blocks from deserialize messages.
 */
using StEditor.Application.Messages;

namespace StEditor.Application.ApplicationLayer;

public interface IOpenFromFileService
{
    Task Handle(DeserializeProgram c);
    Task Handle(DeserializeFunction c);
    Task Handle(DeserializeFunctionBlock c);
}
