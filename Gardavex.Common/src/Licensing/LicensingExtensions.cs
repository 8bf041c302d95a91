using System.Globalization;

namespace Gardavex.Licensing;

public static class LicensingExtensions
{
    /// <summary>
    /// UTC time text (as <see cref="Implementation.BuildUtc"/> gives it) in local time; text that is no time is returned as is.
    /// </summary>
    public static string ToLocal(this string utcText)
    {
        return DateTime.TryParse(utcText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime utc)
            ? utc.ToLocalTime().ToString("g", CultureInfo.CurrentCulture)
            : utcText;
    }
}
