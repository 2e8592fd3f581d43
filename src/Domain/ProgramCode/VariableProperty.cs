/*
 * Wraps the property text entered for a variable together with its parsed form, keeping the raw
 * text so it can be shown back and reported in errors. Parsing ignores case. Text that matches no
 * keyword leaves Value null, which Variable reports as an invalid property.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode
{
    /// <summary>
    /// Keeps the raw input beside the parsed value so that an unrecognised text can still be shown in
    /// an error.
    /// </summary>
    public sealed class VariableProperty : ValueObject<VariableProperty>
    {
        internal VariablePropertyEnum? Value { get; }

        private readonly string _inputValue;

        public VariableProperty(string inputValue)
        {
            _inputValue = inputValue;
            Value = ToEnumValue(inputValue);
        }

        public string GetInputValue()
        {
            return _inputValue;
        }


        private static VariablePropertyEnum? ToEnumValue(string inputValue)
        {
            // Null, empty or whitespace text means no property, so leaving the field blank is
            // valid.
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
                "persistent" => VariablePropertyEnum.Persistent,
                _ => null,
            };
        }

        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            // The raw text takes part in equality, so Constant and constant are unequal even
            // though both parse to the same value.
            yield return _inputValue;
            yield return Value;
        }
    }
}
