/*
 * A serializer query about whether the given program snapshot has been saved; the constructor
 * throws ArgumentNullException on null, so Program is never null.
 */
using AgentModel;
using StEditor.Application.Domain.ProgramCode;

namespace StEditor.Application.Messages;

internal class HasProgramBeenSaved : ISerializerMessage
{
    public ProgramSnapshot Program { get; }

    internal HasProgramBeenSaved(ProgramSnapshot program)
    {
        Program = program ?? throw new ArgumentNullException(nameof(program));
    }
}
