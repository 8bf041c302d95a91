namespace PelneBex.Implementation;

using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data.Converters;

/// <summary>
/// Custom converted to get conditional value.
/// </summary>
public class ConditionalConverter : IMultiValueConverter
{
    /// <summary>
    /// Convert to new value.
    /// </summary>
    /// <param name="values">The inputs.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    /// <returns>The new value.</returns>
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        // All three values must be present and non-null; otherwise UnsetValue makes the binding
        // use its fallback.
        if (values.Count == 3 &&
            values[0] is bool condition &&
            values[1] is object whenTrue &&
            values[2] is object whenFalse)
        {
            return condition ? whenTrue : whenFalse;
        }

        return AvaloniaProperty.UnsetValue;
    }
}
