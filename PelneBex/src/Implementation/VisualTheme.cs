/*
 * Maps the theme names "Light", "Dark" and "Default" to Avalonia theme variants, saves the chosen
 * name in the application settings and builds a menu header for each name. Headers come from the
 * localized texts and get a check mark when the name equals the stored setting.
 */
namespace PelneBex.Implementation;

using Avalonia.Styling;
using PelneBex.Models.Abstractions;
using Gardavex.Texts;

/// <summary>
/// Handles visual theme.
/// </summary>
public class VisualTheme : IVisualTheme
{
    /// <summary>
    /// Keys must match the names set in the constructor and handled in ToHeader; the static Theme
    /// property exposes this map.
    /// </summary>
    private readonly static Dictionary<string, ThemeVariant> Themes = new()
    {
        ["Light"] = ThemeVariant.Light,
        ["Dark"] = ThemeVariant.Dark,
        ["Default"] = ThemeVariant.Default,
    };

    private readonly Gardavex.Common.Abstractions.IGardavexDataStore dataStore;

    /// <summary>
    /// Initializes a new instance of the <see cref="VisualTheme"/> class.
    /// </summary>
    /// <param name="dataStore">The data store.</param>
    public VisualTheme(Gardavex.Common.Abstractions.IGardavexDataStore dataStore)
    {
        this.dataStore = dataStore;
        this.LightThemeName = "Light";
        this.DarkThemeName = "Dark";
        this.SystemThemeName = "Default";
    }

    /// <summary>
    /// Gets the available Avalonia themes.
    /// </summary>
    public static IDictionary<string, ThemeVariant> Theme => Themes;

    /// <inheritdoc/>
    public string LightThemeName { get; }

    /// <inheritdoc/>
    public string DarkThemeName { get; }

    /// <inheritdoc/>
    public string SystemThemeName { get; }

    /// <summary>
    /// Opens the application settings synchronously on every access, so each header reflects the
    /// last saved value.
    /// </summary>
    private string CurrentName => this.dataStore.OpenApplicationSettings().Value.Theme;

    /// <inheritdoc/>
    public async Task SaveCurrentAsync(string themeName)
    {
        var appSettings = (await this.dataStore.OpenApplicationSettingsAsync()).BeginEdit();
        await using (appSettings)
        {
            appSettings.Value.Theme = themeName;
        }
    }

    /// <inheritdoc/>
    public string ToHeader(string themeName)
    {
        // Any name outside the three known ones throws instead of producing a header.
        var header = themeName switch
        {
            "Light" => Texts.ThemeLight,
            "Dark" => Texts.ThemeDark,
            "Default" => Texts.ThemeSystem,
            _ => throw new InvalidOperationException("Invalid theme variant"),
        };
        // Example: with "Dark" stored, ToHeader("Dark") gives the dark-theme text plus " ✔", while
        // "Light" and "Default" get no mark.
        var check = this.CurrentName == themeName ? " ✔" : string.Empty;
        return header + check;
    }
}
