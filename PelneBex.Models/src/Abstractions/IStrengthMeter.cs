namespace PelneBex.Models.Abstractions;

/// <summary>
/// Calculates password strength as a percentage, from 0 to 100.
/// </summary>
public interface IStrengthMeter
{
    /// <summary>
    /// Calculates password strength in percent, from 0 to 100.
    /// </summary>
    int StrengthPercent(string password);
}
