/*
 * Extension helpers for views and windows. They resolve a font's glyph family name and run setup
 * code once a window has opened and loaded, disposing that code's subscriptions on close. They
 * also round-trip strings through Brotli and Base64, map a strength score to a colour brush, and
 * rebuild a TextBlock so https URLs become clickable links.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.IO;
using System.IO.Compression;

namespace PelneBex;

static partial class Extensions
{
    public static bool TryGetGlyphTypefaceFamilyName(this FontFamily fontFamily, [NotNullWhen(true)] out string? familyName)
    {
        var typeface = new Typeface(fontFamily);

        // Returns whether the lookup succeeded; familyName stays null when it did not.
        var glyphTypeface = FontManager.Current.TryGetGlyphTypeface(typeface, out var d);
        familyName = d?.FamilyName;

        return glyphTypeface;
    }

    public static void WhenOpened(this Window window, Action<Action<IDisposable>> block)
    {
        // In design mode nothing is hooked up, so the block never runs in the previewer.
        if (Avalonia.Controls.Design.IsDesignMode)
        {
            return;
        }

        // Holds every disposable the block registers through disposables.Add; OnClosed disposes
        // and clears them.
        var disposables = new List<IDisposable>();

        async void OnOpened(object? sender, EventArgs e)
        {
            // Lets the rest of the handler run after the Opened event has returned.
            await System.Threading.Tasks.Task.Delay(1);

            // The view model is activated when the window is loaded, which can come after Opened;
            // the block may rely on an activated view model.
            if (!window.IsLoaded)
            {
                var loaded = new System.Threading.Tasks.TaskCompletionSource();
                // The handler removes itself, so it completes the wait once and holds no reference
                // to the window afterwards.
                void OnLoaded(object? s, Avalonia.Interactivity.RoutedEventArgs a)
                {
                    window.Loaded -= OnLoaded;
                    loaded.TrySetResult();
                }
                window.Loaded += OnLoaded;
                await loaded.Task;
            }

            block(disposables.Add);
        }

        void OnClosed(object? sender, EventArgs e)
        {
            // Both handlers are unhooked, so a later Opened on the same window does not run the
            // block again.
            window.Opened -= OnOpened;
            window.Closed -= OnClosed;

            foreach (var disposable in disposables)
            {
                disposable.Dispose();
            }

            disposables.Clear();
        }

        window.Opened += OnOpened;

        window.Closed += OnClosed;
    }

    /// <summary>
    /// Encodes the string as UTF-8, compresses it with Brotli at Optimal level and returns Base64;
    /// DecompressFromBase64 reverses it.
    /// </summary>
    public static string CompressToBase64(this string input)
    {
        using var ms = new MemoryStream();

        // The Brotli stream is disposed in its own block so it flushes its final data into ms
        // before ms.ToArray reads it; reading earlier gives truncated output.
        using (var brotli = new BrotliStream(ms, CompressionLevel.Optimal))
        {
            var data = System.Text.Encoding.UTF8.GetBytes(input);
            brotli.Write(data, 0, data.Length);
        }

        return Convert.ToBase64String(ms.ToArray());
    }

    public static string DecompressFromBase64(this string compressedBase64)
    {
        // Convert.FromBase64String throws FormatException on input that is not valid Base64.
        using var ms = new MemoryStream(Convert.FromBase64String(compressedBase64));
        using var output = new MemoryStream();

        using (var brotli = new BrotliStream(ms, CompressionMode.Decompress))
        {
            brotli.CopyTo(output);
        }

        return System.Text.Encoding.UTF8.GetString(output.ToArray());
    }

    public static SolidColorBrush ToStrengthColor(this int strength)
    {
        // Arms are tested in order. For example, 35 is not below 20 but is below 40, so it is
        // Orange. Negative values give Red, and 80 or more gives Green.
        return strength switch
        {
            < 20 => new SolidColorBrush(Colors.Red),
            < 40 => new SolidColorBrush(Colors.Orange),
            < 60 => new SolidColorBrush(Colors.Yellow),
            < 80 => new SolidColorBrush(Colors.LimeGreen),
            _ => new SolidColorBrush(Colors.Green)
        };
    }

    [GeneratedRegex(@"(?<Link>(?!https:\/\/\S+(\.{3}|…))https:\/\/\S+(?<![.,;:'""!?()\[\]{}<>]))|(?<Sample>(https:\/\/\S+(\.{3}|…)))", RegexOptions.IgnoreCase)]
    private static partial Regex HttpsUrlRegex();

    public static void RenderWithHyperlinks(this TextBlock targetTextBlock, string? text)
    {
        // Null or empty input falls back to the TextBlock's current Text.
        if (string.IsNullOrEmpty(text))
        {
            text = targetTextBlock.Text ?? string.Empty;
        }

        var matches = HttpsUrlRegex().Matches(text);

        // No matches -> set plain text and return
        if (matches.Count == 0)
        {
            targetTextBlock.Text = text;
            return;
        }

        // Both Text and Inlines are cleared before the content is rebuilt from runs.
        targetTextBlock.Text = string.Empty;
        targetTextBlock.Inlines!.Clear();

        // Walk through matches, adding text + clickable or demo spans
        var lastPos = 0;
        foreach (Match match in matches)
        {
            // Surrounding text
            var pre = text[lastPos..match.Index];
            // pre is empty when a match starts right where the previous one ended.
            targetTextBlock.Inlines!.Add(new Run(pre));

            var m = match.Value;

            // Link
            if (match.Groups["Link"].Success)
            {
                var link = new HyperlinkButton
                {
                    Content = m,
                    NavigateUri = new Uri(m),
                    Padding = new Thickness(0),
                    BorderThickness = new Thickness(0),
                    CornerRadius = new CornerRadius(0)
                };

                // Make the link text align better with surrounding text
                link.SetValue(TextBlock.BaselineOffsetProperty, 14.0);
                // Together with the baseline offset, this nudges the link half a pixel down to
                // line up with the surrounding runs.
                link.RenderTransform = new TranslateTransform(0, 0.5);

                targetTextBlock.Inlines!.Add(new InlineUIContainer(link)
                {
                    BaselineAlignment = BaselineAlignment.Bottom
                });
            }

            // Demo (not clickable, but just to demo test emphasis in user messages)
            if (match.Groups["Sample"].Success)
            {
                targetTextBlock.Inlines!.Add(new Run(m)
                {
                    // Not actually emphasis, but opportunity for styling (italic is probably too similar to emphasis)
                    FontStyle = FontStyle.Italic
                });
            }

            // Advances past the match so the next slice of plain text starts after it.
            lastPos = match.Index + match.Length;
        }

        // Trailing text after last match
        var post = text[lastPos..];
        // Adds whatever follows the last match, possibly an empty run.
        targetTextBlock.Inlines!.Add(new Run(post));
    }
}
