/*
 * Answers the variable type queries from a fixed catalogue of the elementary IEC 61131-3 types
 * that a VariableType can describe (a CLR type with minimum, maximum and default): bool, the
 * signed and unsigned integers, the bit strings and the two real types. Names match ignoring case;
 * an unknown name is answered with null.
 */
using AgentModel;
using AgentModel.Contract;
using StEditor.Application.Domain.ProgramCode;
using AppMessages = StEditor.Application.Messages;
using TypeMessages = StEditor.Application.Messages.VariableTypeRepository;

namespace StEditor.Application.Infrastructure;

internal sealed class VariableTypeRepository : BaseAgent
{
    private readonly VariableType[] _types =
    [
        // Spelled as AddNewVariableService asks for it.
        new("bool", typeof(bool), false, true, false),
        new("SINT", typeof(sbyte), sbyte.MinValue, sbyte.MaxValue, (sbyte)0),
        new("INT", typeof(short), short.MinValue, short.MaxValue, (short)0),
        new("DINT", typeof(int), int.MinValue, int.MaxValue, 0),
        new("LINT", typeof(long), long.MinValue, long.MaxValue, 0L),
        new("USINT", typeof(byte), byte.MinValue, byte.MaxValue, (byte)0),
        new("UINT", typeof(ushort), ushort.MinValue, ushort.MaxValue, (ushort)0),
        new("UDINT", typeof(uint), uint.MinValue, uint.MaxValue, 0U),
        new("ULINT", typeof(ulong), ulong.MinValue, ulong.MaxValue, 0UL),
        new("BYTE", typeof(byte), byte.MinValue, byte.MaxValue, (byte)0),
        new("WORD", typeof(ushort), ushort.MinValue, ushort.MaxValue, (ushort)0),
        new("DWORD", typeof(uint), uint.MinValue, uint.MaxValue, 0U),
        new("LWORD", typeof(ulong), ulong.MinValue, ulong.MaxValue, 0UL),
        new("REAL", typeof(float), float.MinValue, float.MaxValue, 0F),
        new("LREAL", typeof(double), double.MinValue, double.MaxValue, 0D),
    ];

    public VariableTypeRepository(IAgent<Exception> errorHandler, IAgent<LogMessage> logAgent)
        : base(errorHandler, logAgent)
    {
        RegisterHandler<TypeMessages.LoadVariableTypeByName, VariableType?>(query => Task.FromResult(FindByName(query.Name)));
        RegisterHandler<AppMessages.LoadAllVariableTypes, VariableType[]>(_ => Task.FromResult(_types.ToArray()));
        RegisterHandler<TypeMessages.LoadAllVariableTypes, VariableType[]>(_ => Task.FromResult(_types.ToArray()));
    }

    private VariableType? FindByName(string name) =>
        _types.FirstOrDefault(type => string.Equals(type.Name, name, StringComparison.OrdinalIgnoreCase));
}
