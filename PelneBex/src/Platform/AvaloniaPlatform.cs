/*
 * Builds a comma-separated fallback FontFamily from candidate names and stores it as an
 * application resource. The first candidate that resolves to a real typeface is moved to the
 * front.
 */
namespace PelneBex.Platform;

using global::Avalonia;
using global::Avalonia.Media;

/// <summary>
/// Avalonia platform.
/// </summary>
internal sealed class AvaloniaPlatform
{
    /// <summary>
    /// Gets the monospace family names.
    /// </summary>
    public string[] MonospaceFamilies
        => ["Menlo", "Adwaita Mono", "DejaVu Sans Mono", "Consolas", "Courier New", "Courier"];

    /// <summary>
    /// Sets the font family resource.
    /// </summary>
    /// <param name="application">The application.</param>
    /// <param name="key">The resource key.</param>
    /// <param name="fontFamilyReferences">The font family references.</param>
    public void SetFontFamilyResource(Application application, string key, params string[] fontFamilyReferences)
    {
        var resolvedFontFamilyReferences = fontFamilyReferences.ToList();
        // FindIndex returns -1 when no candidate resolves and 0 when the first one already does;
        // both cases leave the order unchanged.
        var availableFamilyIndex = resolvedFontFamilyReferences.FindIndex(IsAvailableWithoutSubstitution);
        if (availableFamilyIndex > 0)
        {
            // Example: if only "DejaVu Sans Mono" (index 2) resolves, the resource becomes "DejaVu
            // Sans Mono, Menlo, Adwaita Mono, Consolas, Courier New, Courier".
            var availableFamily = resolvedFontFamilyReferences[availableFamilyIndex];
            resolvedFontFamilyReferences.RemoveAt(availableFamilyIndex);
            resolvedFontFamilyReferences.Insert(0, availableFamily);
        }

        application.Resources[key] = new FontFamily(string.Join(", ", resolvedFontFamilyReferences));
    }

    private static bool IsAvailableWithoutSubstitution(string fontFamilyReference)
    {
        var fontFamily = new FontFamily(fontFamilyReference);
        // A name counts as available only when a glyph typeface is found and its family name
        // equals the requested name ignoring case, so a substituted font is rejected.
        return fontFamily.TryGetGlyphTypefaceFamilyName(out var familyName)
            && string.Equals(fontFamily.Name, familyName, StringComparison.OrdinalIgnoreCase);
    }
}
