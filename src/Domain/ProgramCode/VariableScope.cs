/*
 * Wraps the scope keyword entered for a variable together with its parsed form, keeping the raw
 * text for display and errors. Matching ignores case. Unlike the property, blank text gets no
 * default, so empty input leaves Value null and is reported as an invalid scope.
 */
using AgentModel;

namespace StEditor.Application.Domain.ProgramCode
{
    /// <summary>
    /// Keeps the raw input beside the parsed value so that an unrecognised scope can be reported with
    /// the original text.
    /// </summary>
    public sealed class VariableScope : ValueObject<VariableScope>
    {
        internal VariableScopeEnum? Value { get; }

        private readonly string _inputValue;


        public VariableScope(string inputValue)
        {
            _inputValue = inputValue;
            Value = ToEnumValue(inputValue);
        }

        public string GetInputValue()
        {
            return _inputValue;
        }

        private static VariableScopeEnum? ToEnumValue(string inputValue)
        {
            // A null input throws NullReferenceException here. Unlike VariableProperty, there is no
            // default for empty input: an empty string produces null.
            return inputValue.ToLowerInvariant() switch
            {
                "var" => VariableScopeEnum.Var,
                "var_input" => VariableScopeEnum.VarInput,
                "var_output" => VariableScopeEnum.VarOutput,
                "var_in_out" => VariableScopeEnum.VarInOut,
                "var_temp" => VariableScopeEnum.VarTemp,
                "var_stat" => VariableScopeEnum.VarStat,
                _ => null,
            };
        }
        protected override IEnumerable<object?> GetEqualityAttributes()
        {
            yield return _inputValue;
            // The raw text takes part in equality, so VAR and var are unequal even though both
            // parse to Var.
            yield return Value;
        }
    }
}
