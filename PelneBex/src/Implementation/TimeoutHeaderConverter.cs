namespace PelneBex.Implementation;

using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Gardavex.Texts;

/// <summary>
/// Custom converted to get inactivity values.
/// </summary>
public class TimeoutHeaderConverter : IValueConverter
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
        if (value is TimeSpan currentValue &&
            targetType.IsAssignableFrom(typeof(string)) &&
            parameter is string minuteString &&
            int.TryParse(minuteString, out var minuteValue))
        {
            // The parameter holds whole minutes; "0" gives the "never" text, and for example "15"
            // formats 15 into the timeout text.
            var timeSpan = TimeSpan.FromMinutes(minuteValue);
            var header = string.Format(timeSpan == TimeSpan.Zero ? Texts.MenuInactivityNever : Texts.MenuInactivityTimeoutValueFormat, timeSpan.TotalMinutes);
            // A check mark flags the entry equal to the current timeout; the comparison uses the
            // exact TimeSpan, so 15 matches only 00:15:00.
            var check = timeSpan == currentValue ? " ✔" : string.Empty;
            return header + check;
        }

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
