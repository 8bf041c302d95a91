/*
 * Maps a bound value to whether it matches the converter parameter, and a true result back to that
 * parameter string.
 */
namespace PelneBex.Implementation;

using Avalonia.Data;
using Avalonia.Data.Converters;

/// <summary>
/// String comparison converter.
/// </summary>
public class StringEqualsConverter : IValueConverter
{
    /// <inheritdoc/>
    public object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Case-insensitive on the ToString forms, so "dark" matches "Dark", and a null value
        // matches a null parameter.
        return string.Equals(value?.ToString(), parameter?.ToString(), StringComparison.OrdinalIgnoreCase);
    }

    /// <inheritdoc/>
    public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        if (value is true &&
            parameter is string parameterString)
        {
            return parameterString;
        }
        else
        {
            // A false value or a non-string parameter leaves the source unchanged instead of
            // writing a value.
            return BindingOperations.DoNothing;
        }
    }
}
