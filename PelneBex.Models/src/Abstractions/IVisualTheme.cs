namespace PelneBex.Models.Abstractions;

/// <summary>
/// The active visual theme: dark, light, or the system theme.
/// </summary>
public interface IVisualTheme
{
    /// <summary>
    /// Return a good name for a menu header.
    /// </summary>
    /// <param name="name">Theme name</param>
    /// <returns>Menu header string.</returns>
    string ToHeader(string name);

    /// <summary>
    /// Saves the current visual theme as user setting.
    /// </summary>
    /// <param name="name">Current theme name.</param>
    Task SaveCurrentAsync(string name);

    /// <summary>
    /// Gets light theme name.
    /// </summary>
    string LightThemeName { get; }

    /// <summary>
    /// Gets dark theme name.
    /// </summary>
    string DarkThemeName { get; }

    /// <summary>
    /// Gets system theme name.
    /// </summary>
    string SystemThemeName { get; }
}
