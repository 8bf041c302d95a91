namespace PelneBex.Implementation;

using System;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using PelneBex.Models;

/// <summary>
/// Custom converted to get path ellipsis.
/// </summary>
public class EllipsisConverter : IValueConverter
{
    /// <summary>
    /// Convert to new value.
    /// </summary>
    /// <param name="value">The input.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    /// <returns>The new value.</returns>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string path && targetType.IsAssignableFrom(typeof(string)))
        {
            // The parameter must be a numeric string such as "50"; anything else produces a
            // binding error.
            var count = parameter as string;
            if (int.TryParse(count, out var maxLength))
            {
                return path.PathEllipsis(maxLength);
            }
        }

        // A failed conversion is reported as a binding error instead of throwing.
        return new BindingNotification(new InvalidCastException(), BindingErrorType.Error);
    }

    /// <summary>
    /// Convert back from new value.
    /// </summary>
    /// <param name="value">The input.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">The parameter.</param>
    /// <param name="culture">The culture.</param>
    /// <returns>The original value.</returns>
    /// <exception cref="NotSupportedException">Always.</exception>
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
