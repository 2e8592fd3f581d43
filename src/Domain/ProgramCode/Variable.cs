/*
 * Represents a single program variable whose name, type name and default value are readable, while
 * scope, property and comment leave the class only through snapshots. Change overwrites all fields
 * at once without checks. Validity is judged afterwards by four check methods, each returning
 * either an empty sequence or one error, and Program combines those results per variable.
 */
using System.Text.RegularExpressions;
using StEditor.Application.Domain.ProgramCode.Errors;
using AgentModel;
using Language = StEditor.Application.Properties.Resources;

namespace StEditor.Application.Domain.ProgramCode
{
    internal class Variable(Guid uniqueId,
        string name, VariableScope scope, string typeName,
        VariableProperty property, string comment, object? defaultValue = null) :
        Entity<Guid>
    {

        private VariableScope _scope = scope;
        private VariableProperty _property = property;
        private string _comment = comment;

        public override Guid UniqueId { get; } = uniqueId;

        internal string Name { get; private set; } = name;
        internal string TypeName { get; private set; } = typeName;

        internal object? DefaultValue { get; private set; } = defaultValue;


        /// <summary>
        /// Rehydrates the variable from a snapshot with the same field values, so CreateSnapshot on
        /// the result gives an equal snapshot.
        /// </summary>
        internal Variable(VariableSnapshot snapshot) : this(snapshot.UniqueId,
             snapshot.Name, snapshot.Scope, snapshot.TypeName, snapshot.Property, snapshot.Comment, snapshot.DefaultValue)
        {
        }

        internal VariableSnapshot CreateSnapshot()
        {
            return new VariableSnapshot(UniqueId, Name, _scope, TypeName,
                _property, _comment, DefaultValue);
        }

        internal void Change(string name, string typeName, string comment, VariableScope scope, VariableProperty property, object? defaultValue = null)
        {
            Name = name;
            TypeName = typeName;
            _scope = scope;
            _property = property;
            _comment = comment;
            DefaultValue = defaultValue;
        }


        internal IEnumerable<ProgramCodeError> CheckNameForValidity(IEnumerable<string> typeNames)
        {
            // A valid name starts with a letter, continues with letters, digits, underscores or
            // dots, and has no double underscore anywhere: motor_1 and a.b pass, 1motor and a__b
            // fail.
            var validIdentifierRegex = new Regex(
                                    @"^(?!.*__.*)[a-zA-Z][a-zA-Z0-9_.]*(?<!__)$",
                                    RegexOptions.Compiled | RegexOptions.IgnoreCase
                                );

            // The name must also differ, ignoring case, from every known type name, so a variable
            // cannot share its name with a type.
            if (validIdentifierRegex.Match(Name).Success && !typeNames.Any(item => string.Equals(item, Name, StringComparison.OrdinalIgnoreCase)))
            {
                return [];
            }

            return [new VariableNameError(Language.InvalidVariableName, UniqueId, Name)];
        }

        internal IEnumerable<ProgramCodeError> CheckScopeForValidity()
        {
            // A null Value means the scope text did not parse, so an unknown or empty scope is
            // reported here.
            if (_scope.Value != null)
            {
                return [];
            }

            return [new VariableScopeError(Language.InvalidVariableScope, UniqueId, Name, _scope)];
        }

        internal IEnumerable<ProgramCodeError> CheckPropertyForValidity()
        {
            // A null Value means the property text matched no keyword; blank text does not reach
            // this error because it parses to None.
            if (_property.Value != null)
            {
                return [];
            }

            return [new VariablePropertyError(Language.InvalidVariableProperty, UniqueId, Name, _property)];
        }


        /// <summary>
        /// Checks the scope-property combination and returns any errors encountered.
        /// </summary>
        /// <returns>An enumerable of ProgramCodeError representing the errors encountered.</returns>
        internal IEnumerable<ProgramCodeError> CheckScopePropertyCombinationError()
        {
            // State 1
            if (_property.Value == VariablePropertyEnum.Constant &&
                _scope.Value is VariableScopeEnum.VarInput or VariableScopeEnum.VarOutput or VariableScopeEnum.VarInOut)
                return [new VariableScopePropertyCombinationError(
                   Language.InvalidVariableScopeForConstantProperty, UniqueId,
                    Name, _scope, _property)];

            // State 2
            if (_scope.Value == VariableScopeEnum.VarTemp &&
                _property.Value is VariablePropertyEnum.Persistent or VariablePropertyEnum.Retain)
                return [new VariableScopePropertyCombinationError(
                    Language.InvalidVariablePropertyForScope, UniqueId,
                    Name, _scope, _property)];

            // Only the first matching rule is reported. Constant on VarTemp or VarStat matches
            // neither rule, because the first rule lists only VarInput, VarOutput and VarInOut and
            // the second only Persistent and Retain.
            // Unparsed scopes or properties have null values and match neither rule, so they are
            // reported only by their own checks.
            return [];
        }
    }
}
