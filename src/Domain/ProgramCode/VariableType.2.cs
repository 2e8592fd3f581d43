/*
 * Aggregate keyed by its name that describes a value type as a CLR Type with a minimum, a maximum
 * and a default. Both constructors first check that the minimum, maximum and default convert to
 * the Type. They then check that the default's string form passes the same validation used for
 * user input, and throw InvalidOperationException if either check fails. ValidateValue turns a
 * string into a Result: either Unit, or an InvalidValueForTypeException whose message names the
 * type or the allowed range.
 */
using AgentModel;
using FunctionalProgramming;
using StEditor.Application.Properties;
using System.Globalization;

namespace StEditor.Application.Domain.ProgramCode;

internal sealed class VariableType : AggregateRoot<string>
{
    private readonly string? _baseTypeName;
    private readonly int? _size;
    private readonly IComparable? _minValue;
    private readonly IComparable? _maxValue;
    private readonly object? _defaultValue;
    private readonly Type _type;

    internal string Name { get; }

    public override string UniqueId => Name;
    /// <summary>
    /// Field initializers run before the constructor body, so this format provider is ready for the
    /// invariant checks that both constructors perform first.
    /// </summary>
    private readonly NumberFormatInfo _numberFormatInfo = new() { CurrencyDecimalSeparator = "," };

    internal VariableType
    (
        string name,
        Type type,
        IComparable minValue,
        IComparable maxValue,
        object defaultValue,
        string? baseTypeName = null,
        int? size = null
    )
    {
        // Invariants run before any field is assigned, so an invalid definition throws instead of
        // producing a partly built object.
        EnforceTypeCodeInvariant(type, minValue, maxValue, defaultValue);
        // The default is turned into a string so it takes the same path as user input. For
        // example, a bool default of true becomes "True", which bool.TryParse accepts.
        EnforceDefaultValueInvariant
        (
            defaultValue.ToString()!,
            type,
            minValue,
            maxValue,
            name,
            _numberFormatInfo
        );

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
        EnforceTypeCodeInvariant(snapshot.Type, snapshot.MinValue, snapshot.MaxValue, snapshot.DefaultValue);
        EnforceDefaultValueInvariant
        (
            snapshot.DefaultValue.ToString()!,
            snapshot.Type,
            snapshot.MinValue,
            snapshot.MaxValue,
            snapshot.Name,
            _numberFormatInfo
        );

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
        // Blank input is rejected before any conversion, with only the type name as the message.
        if (string.IsNullOrWhiteSpace(value))
        {
            return new InvalidValueForTypeException(Name);
        }

        return ValidateValue(value, _type, _minValue!, _maxValue!, Name, _numberFormatInfo);
    }

    private static Result<Unit> ValidateValue
    (
        string value,
        Type type,
        IComparable minValue,
        IComparable maxValue,
        string typeName,
        NumberFormatInfo numberFormatInfo
    )
    {
        // A bool accepts "true"/"false" in any case, or the integers 0 and 1. For example, "2"
        // gives the 0..1 range error, and "yes" gives the type error. Any text that bool.TryParse
        // accepts is still converted and range-checked.
        if (type == typeof(bool))
        {
            if (bool.TryParse(value, out _))
            {
                return TryConvertTo();
            }

            if (int.TryParse(value, out var intValue) is false)
            {
                return new InvalidValueForTypeException(string.Format(Resources.InvalidVariableDefaultValueByType, typeName));
            }

            if (intValue is < 0
                            or > 1)
            {
                return new InvalidValueForTypeException(CreateInvalidValueErrorText(0, 1));
            }

            return Unit.Default;
        }
        else
        {
            return TryConvertTo();
        }

        string CreateInvalidValueErrorText(IComparable min, IComparable max)
            => string.Format(Resources.InvalidVariableDefaultValueRange, typeName, min, max);

        // Converts with the format provider, then range-checks. For an int type with range 0..100:
        // "150" converts and fails the range check, "99999999999" overflows and also gets the
        // range message, and "abc" raises FormatException and gets the type message.
        Result<Unit> TryConvertTo()
        {
            try
            {
                var convertResult = Convert.ChangeType(value, type, numberFormatInfo);

                // A positive result from minValue.CompareTo means the value is below the minimum;
                // a negative result from maxValue.CompareTo means it is above the maximum.
                if (minValue.CompareTo(convertResult) > 0 || maxValue.CompareTo(convertResult) < 0)
                {
                    return new InvalidValueForTypeException(CreateInvalidValueErrorText(minValue, maxValue));
                }
            }
            catch (OverflowException)
            {
                return new InvalidValueForTypeException(CreateInvalidValueErrorText(minValue, maxValue));
            }
            catch (FormatException)
            {
                return new InvalidValueForTypeException(string.Format(Resources.InvalidVariableDefaultValueByType, typeName));
            }

            return Unit.Default;
        }
    }

    /// <summary>
    /// Any conversion failure is rethrown as a bare InvalidOperationException, so callers see one
    /// exception type and the original exception is dropped.
    /// </summary>
    private void EnforceTypeCodeInvariant(Type type, object minValue, object maxValue, object? defaultValue)
    {
        try
        {
            Convert.ChangeType(minValue, type, _numberFormatInfo);
            Convert.ChangeType(maxValue, type, _numberFormatInfo);
            Convert.ChangeType(defaultValue, type, _numberFormatInfo);
        }
        catch (Exception)
        {
            throw new InvalidOperationException();
        }
    }

    private static void EnforceDefaultValueInvariant
    (
        string value,
        Type type,
        IComparable minValue,
        IComparable maxValue,
        string typeName,
        NumberFormatInfo numberFormatInfo
    )
    {
        // A failed Result is turned into a throw; a successful one is discarded.
        _ = ValidateValue(value, type, minValue, maxValue, typeName, numberFormatInfo).Match
        (
            success => success,
            _ => throw new InvalidOperationException()
        );
    }
}
