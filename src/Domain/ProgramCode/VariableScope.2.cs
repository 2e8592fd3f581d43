using AgentModel;

namespace StEditor.Application.Domain.ProgramCode;

/// <summary>
/// Keeps the raw input beside the parsed value so that an unrecognised scope can be reported with
/// the original text.
/// </summary>
public sealed class VariableScope : ValueObject<VariableScope>
{
    private readonly string? _inputValue;
    internal VariableScopeEnum? Value { get; }

    public VariableScope(string? inputValue)
    {
        _inputValue = inputValue;
        Value = ToEnumValue(inputValue);
    }

    public string? GetInputValue() => _inputValue;

    private static VariableScopeEnum? ToEnumValue(string? inputValue)
    {
        // A null input throws NullReferenceException here. Unlike VariableProperty, there is no
        // default for empty input: an empty string produces null.
        return inputValue!.ToLowerInvariant() switch
        {
            "var" => VariableScopeEnum.Var,
            "var_input" => VariableScopeEnum.VarInput,
            "var_output" => VariableScopeEnum.VarOutput,
            "var_in_out" => VariableScopeEnum.VarInOut,
            "var_temp" => VariableScopeEnum.VarTemp,
            "var_stat" => VariableScopeEnum.VarStat,
            _ => null
        };
    }

    protected override IEnumerable<object?> GetEqualityAttributes()
    {
        yield return _inputValue;

        yield return Value;
    }
}
