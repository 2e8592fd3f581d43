using AgentModel;

namespace StEditor.Application.Domain.ProgramCode;

/// <summary>
/// Keeps the raw input beside the parsed value so that an unrecognised text can still be shown in
/// an error.
/// </summary>
public sealed class VariableProperty : ValueObject<VariableProperty>
{
    private readonly string? _inputValue;
    internal VariablePropertyEnum? Value { get; }

    public VariableProperty(string? inputValue)
    {
        _inputValue = inputValue;
        Value = ToEnumValue(inputValue);
    }

    public string? GetInputValue() => _inputValue;

    private static VariablePropertyEnum? ToEnumValue(string? inputValue)
    {
        // A null, empty or blank input counts as None rather than as invalid.
        if (string.IsNullOrWhiteSpace(inputValue))
        {
            return VariablePropertyEnum.None;
        }

        // Matching ignores case, and only these exact spellings are accepted. Any other text
        // produces null, which CheckPropertyForValidity reports.
        return inputValue.ToLowerInvariant() switch
        {
            "none" => VariablePropertyEnum.None,
            "constant" => VariablePropertyEnum.Constant,
            "retain" => VariablePropertyEnum.Retain,
            "persistant" => VariablePropertyEnum.Persistent,
            _ => null
        };
    }

    protected override IEnumerable<object?> GetEqualityAttributes()
    {
        yield return _inputValue;
        yield return Value;
    }
}
