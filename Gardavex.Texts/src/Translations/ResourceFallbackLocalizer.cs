/*
 * Resolves localized strings through the wrapped localizer and, when it reports a miss, falls back
 * to the default resource file and then to the key itself. The formatting indexer reads through
 * the plain one, so fallback text gets formatted too.
 */
using System.Globalization;
using Microsoft.Extensions.Localization;
using Gardavex.Texts.Properties;

namespace Gardavex.Texts.Translations;

/// <summary>
/// Wraps an <see cref="IStringLocalizer"/> with a fallback to the default resource file
/// when the localized string is not found.
/// </summary>
internal class ResourceFallbackLocalizer(IStringLocalizer innerLocalizer) : IStringLocalizer
{
    private readonly IStringLocalizer localizer = innerLocalizer;

    public LocalizedString this[string name]
    {
        get
        {
            LocalizedString localized = localizer[name];
            if (localized.ResourceNotFound)
            {
                string fallback = Properties.Resources.ResourceManager.GetString(name) ?? name;
                // Keeps resourceNotFound true even when the resource file had the string, so
                // callers can still see that the inner localizer missed it.
                localized = new LocalizedString(name, fallback, resourceNotFound: true, searchedLocation: "Resources");
            }

            return localized;
        }
    }

    public LocalizedString this[string name, params object[] arguments]
    {
        get
        {
            LocalizedString format = this[name];
            // For example, a value "Items: {0}" with argument 3 gives "Items: 3", formatted with
            // the current culture.
            return new LocalizedString(name, string.Format(CultureInfo.CurrentCulture, format.Value, arguments), format.ResourceNotFound, format.SearchedLocation);
        }
    }

    /// <summary>
    /// Enumeration only reflects the inner localizer; fallback strings are not included.
    /// </summary>
    public IEnumerable<LocalizedString> GetAllStrings(bool includeParentCultures) => localizer.GetAllStrings(includeParentCultures);
}
