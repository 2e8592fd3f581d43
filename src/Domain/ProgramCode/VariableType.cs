/*
 * Describes a variable type by a .NET type, an inclusive minimum and maximum, and a default value,
 * and checks text values against that description. Both constructors first require the bounds and
 * the default to convert to the type and the default to pass the same value check, throwing
 * InvalidOperationException otherwise, so every instance that exists has a default within range.
 * ValidateValue converts the text with Convert.ChangeType and compares it with the bounds. On
 * failure it returns a result carrying an InvalidValueForTypeException instead of throwing.
 * Booleans also accept 0 and 1.
 */
using FunctionalProgramming;
using AgentModel;
using static FunctionalProgramming.Unit;
using System.Globalization;
using Language = StEditor.Application.Properties.Resources;

namespace StEditor.Application.Domain.ProgramCode
{
    /// <summary>
    /// Data type with a range and a default value. Both constructors reject a type whose limits or
    /// default cannot be converted to the type, or whose default falls outside the range.
    /// </summary>
    internal sealed class VariableType : AggregateRoot<string>
    {
        internal string Name { get; }
        /// <summary>
        /// The name serves as the aggregate's identity.
        /// </summary>
        public override string UniqueId => Name;

        /// <summary>
        /// Field initializers run before the constructor body, so this format is already set when
        /// the invariant checks in the constructors use it.
        /// CurrencyDecimalSeparator is the separator for currency formats. Plain number parsing in
        /// Convert.ChangeType uses NumberDecimalSeparator, which keeps its invariant value.
        /// </summary>
        private readonly NumberFormatInfo _numberFormatInfo = new()
        {
            CurrencyDecimalSeparator = ",",
        };

        private readonly string? _baseTypeName;
        private readonly int? _size;
        private readonly IComparable _minValue;
        private readonly IComparable _maxValue;
        private readonly object _defaultValue;
        private readonly Type _type;

        internal VariableType(string name,
            Type type, IComparable minValue,
            IComparable maxValue, object defaultValue,
            string? baseTypeName = null, int? size = null)
        {
            // The invariants are checked before any field is assigned, so a bad definition throws
            // without producing an instance. The default is checked through its ToString text, the
            // same path that a user-entered value takes.
            EnforceTypeCodeInvariant(type, minValue, maxValue, defaultValue);
            EnforceDefaultValueInvariant(defaultValue.ToString() ?? string.Empty,
                type, minValue, maxValue, name, _numberFormatInfo);

            Name = name;
            _minValue = minValue;
            _maxValue = maxValue;
            _defaultValue = defaultValue;
            _type = type;
            _baseTypeName = baseTypeName;
            _size = size;
        }
        internal VariableType(VariableTypeSnapshot snapshot)
        {

            EnforceTypeCodeInvariant(snapshot.Type, snapshot.MinValue,
                snapshot.MaxValue, snapshot.DefaultValue);
            // The snapshot path applies the same two invariants, so restored types meet the same
            // rules as newly created ones.
            EnforceDefaultValueInvariant(snapshot.DefaultValue.ToString() ?? string.Empty,
                snapshot.Type, snapshot.MinValue,
                snapshot.MaxValue, snapshot.Name, _numberFormatInfo);

            Name = snapshot.Name;
            _baseTypeName = snapshot.BaseTypeName;
            _size = snapshot.Size;
            _type = snapshot.Type;
            _minValue = snapshot.MinValue;
            _maxValue = snapshot.MaxValue;
            _defaultValue = snapshot.DefaultValue;
        }

        internal Result<Unit> ValidateValue(string value)
        {
            // Blank text is always invalid, and the failure's message is only the type name.
            if (!string.IsNullOrWhiteSpace(value))
            {
                return ValidateValue(value, _type, _minValue, _maxValue, Name, _numberFormatInfo);
            }

            return new InvalidValueForTypeException(Name);
        }


        private static Result<Unit> ValidateValue(string value, Type type, IComparable minValue, IComparable maxValue, string typeName, NumberFormatInfo numberFormatInfo)
        {
            // Booleans accept true or false in any letter case through bool.TryParse, and those
            // values still go through the range comparison. They also accept the integers 0 and 1:
            // 2 fails with the 0 to 1 range message, and abc fails with the format message.
            if (type == typeof(bool))
            {
                if(!bool.TryParse(value,out var result))
                {
                    if(!int.TryParse(value,out var resultInt))
                    {
                        return new InvalidValueForTypeException(string.Format(Language.InvalidVariableDefaultValueByType, typeName));
                    }

                    if (resultInt < 0 || resultInt > 1)
                    {
                        return new InvalidValueForTypeException(ExceptionMessage(0, 1, typeName));
                    }
                    return Default;
                }
                
               
                return ValidateValueByType();
            }

            return ValidateValueByType();

            Result<Unit> ValidateValueByType()
            {
                try
                {
                    // ChangeType parses the text into the target type; text too large for it, such
                    // as 40000 for a 16-bit integer, throws OverflowException and gets the range
                    // message.
                    var convertedValue = Convert.ChangeType(value, type, numberFormatInfo);
                    /*
                     * -1   --> first is smaller than second
                     *  0   --> first is equal to second
                     *  1   --> first is are larger than second
                     *  
                     *  18 > 17 --> 18 is larger	--> 18.CompareTo(17) -->  1
                     *  18 > 20 -->	18 is smaller	--> 18.CompareTo(20) --> -1
                     */
                    // Range check using the limits' CompareTo. The converted value must therefore have
                    // the same runtime type as the limits; otherwise CompareTo may throw.
                    if ((minValue.CompareTo(convertedValue) > 0) || (maxValue.CompareTo(convertedValue) < 0))
                    {
                        // The bounds are inclusive: minValue.CompareTo(x) > 0 means x is below the
                        // minimum, and maxValue.CompareTo(x) < 0 means x is above the maximum.
                        // With bounds 0 and 100, 100 passes and 101 fails here.
                        return new InvalidValueForTypeException(ExceptionMessage(minValue, maxValue, typeName));
                    }
                }
                catch (OverflowException)
                {
                    return new InvalidValueForTypeException(ExceptionMessage(minValue, maxValue, typeName));
                }
                catch (FormatException)
                {
                    // Text that does not parse as the type at all gets the type-format message
                    // rather than the range message.
                    return new InvalidValueForTypeException(string.Format(Language.InvalidVariableDefaultValueByType, typeName));
                }
                return Default;
            }
        }


        private void EnforceTypeCodeInvariant(Type type, object minValue, object maxValue, object defaultValue)
        {
            try
            {
                // Only convertibility is checked here; whether the default lies within the bounds
                // is checked next by EnforceDefaultValueInvariant. Any conversion failure becomes
                // InvalidOperationException.
                Convert.ChangeType(minValue, type, _numberFormatInfo);
                Convert.ChangeType(maxValue, type, _numberFormatInfo);
                Convert.ChangeType(defaultValue, type, _numberFormatInfo);
            }
            catch (Exception)
            {
                throw new InvalidOperationException();
            }

        }


        private static void EnforceDefaultValueInvariant(string value, Type type, IComparable minValue, IComparable maxValue, string typeName, NumberFormatInfo numberFormatInfo)
        {
            // Turns a failed check into InvalidOperationException; on success the Unit value is
            // discarded.
            ValidateValue(value, type, minValue, maxValue, typeName, numberFormatInfo)
                .Match(u => u, _ => throw new InvalidOperationException());
        }



        /// <summary>
        /// Returns an exception message related to the variable default value
        /// </summary>
        /// <param name="min">The minimum value of the variable</param>
        /// <param name="max">The maximum value of the variable</param>
        /// <param name="typeName">The name of the variable type</param>
        /// <returns>A string containing the exception message</returns>
        private static string ExceptionMessage(IComparable? min, IComparable? max, string typeName)
        {
            // The message resource receives the type name, the minimum and the maximum as its
            // format arguments, in that order.
            return string.Format(Language.InvalidVariableDefaultValueRange, typeName, min, max);
        }
    }
}
