using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Markup.Xaml;
using ReactiveUI.Primitives;
using SkiaSharp;
using PelneBex.Models.ViewModels;
using Gardavex.Texts;

namespace PelneBex.Views;

public partial class AboutDialog : DialogBase<AboutWindowViewModel, bool>
{
    public AboutDialog()
    {
        InitializeComponent();

        this.WhenOpened(WhenOpened);
    }

    protected override void WhenOpened(Action<IDisposable> c)
    {
        base.WhenOpened(c);

        // Populate font metadata after the window opens, when the controls' fonts are in effect.
        ViewModel.FontInfo = "Fonts: " + FontDescription(this) + ", " + FontDescription(MonospaceFontProbe);
        c(ClientSizeProperty.Changed.Subscribe(_ => CenterPositionOnOwner()));
    }

    /// <summary>
    /// Builds a display string for a control's effective font, showing the family name Avalonia
    /// reports and the actual GlyphTypeface family name (if they differ), plus the Skia
    /// PostScriptName when available.
    /// </summary>
    private static string FontDescription(TemplatedControl c)
    {
        var avaloniaName = c.FontFamily.Name;

        // Without a resolved glyph typeface, only the requested name is shown, in brackets.
        if (!c.FontFamily.TryGetGlyphTypefaceFamilyName(out var actualName))
            return $"[{avaloniaName}]";

        // Names that differ only in case count as equal, so only one is shown.
        var familyDisplay = string.Equals(avaloniaName, actualName, StringComparison.OrdinalIgnoreCase)
            ? avaloniaName
            : $"{avaloniaName}→{actualName}";

        // MatchFamily can return null, hence the null check below; the using disposes the native
        // typeface.
        using var skTypeface = SKFontManager.Default.MatchFamily(actualName, new SKFontStyle(
            (int)c.FontWeight,
            (int)c.FontStretch,
            c.FontStyle switch
            {
                Avalonia.Media.FontStyle.Italic => SKFontStyleSlant.Italic,
                Avalonia.Media.FontStyle.Oblique => SKFontStyleSlant.Oblique,
                _ => SKFontStyleSlant.Upright
            }));

        return string.IsNullOrEmpty(skTypeface?.PostScriptName)
            ? familyDisplay
            : $"{familyDisplay} ({skTypeface.PostScriptName})";
    }

    /// <summary>
    /// Centers this window on its owner and clamps both axes to zero so the title bar never opens off-screen.
    /// Called when <see cref="TopLevel.ClientSizeProperty"/> changes, which fires when the stack panel expands after data loads.
    /// </summary>
    private void CenterPositionOnOwner()
    {
        if (Owner is not Window owner)
            return;

        var scaling = owner.RenderScaling;
        // ClientSize is in device-independent units, so both sizes are turned into pixels with the
        // owner's scaling; 400x300 at 1.5 becomes 600x450.
        var parentBounds = new PixelRect(owner.Position, PixelSize.FromSize(owner.ClientSize, scaling));
        var childBounds = new PixelRect(PixelSize.FromSize(ClientSize, scaling));
        // Example: an owner at (100,100) sized 600x450 px with a 300x200 px dialog gives
        // (250,225).
        var center = parentBounds.CenterRect(childBounds).Position;
        Position = new PixelPoint(Math.Max(center.X, 0), Math.Max(center.Y, 0));
    }
}
