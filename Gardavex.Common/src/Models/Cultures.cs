using System.Globalization;
using Gardavex.Texts.Properties;

namespace Gardavex.Common.Models;

/// <summary>
/// The user-interface cultures the application offers, each with its name in its own language.
/// </summary>
public sealed class Cultures(Func<string> formattingCultureName)
{
    private static readonly (string Name, Func<string> DisplayName)[] Supported =
    [
        ("en-US", () => InvariantResources.MenuEnglish),
        ("de-DE", () => InvariantResources.MenuGerman),
        ("es-ES", () => InvariantResources.MenuSpanish),
        ("fr-FR", () => InvariantResources.MenuFrench),
        ("it-IT", () => InvariantResources.MenuItalian),
        ("pl-PL", () => InvariantResources.MenuPolish),
        ("pt-BR", () => InvariantResources.MenuPortugueseBrasil),
        ("sv-SE", () => InvariantResources.MenuSwedish),
        ("zh-CN", () => InvariantResources.MenuSimplifiedChinese),
    ];

    public IEnumerable<string> DisplayNames => Supported.Select(culture => culture.DisplayName());

    /// <summary>
    /// The display name of a supported culture.
    /// </summary>
    public string this[string name] => Supported[IndexOf(name)].DisplayName();

    /// <summary>
    /// The name of the culture at <paramref name="index"/>.
    /// </summary>
    public string this[int index] => Supported[index].Name;

    public int IndexOf(string name) => Array.FindIndex(Supported, culture => string.Equals(culture.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Makes the supported culture closest to <paramref name="name"/> (empty: the current UI culture) the UI
    /// culture, the platform's culture the formatting culture, and returns the chosen name. A culture of
    /// another country falls back to its language (e.g. pt-PT to pt-BR), an unsupported language to en-US.
    /// </summary>
    public string SetBestCurrent(string name)
    {
        if (name.Length == 0)
        {
            name = CultureInfo.CurrentUICulture.Name;
        }

        int index = IndexOf(name);
        if (index < 0)
        {
            string language = name.Split('-')[0];
            index = Math.Max(0, Array.FindIndex(Supported, culture => culture.Name.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase)));
        }

        CultureInfo uiCulture = CultureInfo.GetCultureInfo(Supported[index].Name);
        CultureInfo.CurrentUICulture = CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo(formattingCultureName());
        return uiCulture.Name;
    }
}
