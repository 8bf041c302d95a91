/*
 * Turns an underscore-marked menu label into a display header and a Ctrl shortcut. For example,
 * "_Open" becomes header "Open" with Ctrl+O, and a label without an underscore keeps its text and
 * gets no gesture.
 */
namespace PelneBex.Platform;

using Avalonia.Input;
using PelneBex.Models.Abstractions;

/// <summary>
/// Menu helper.
/// </summary>
/// <param name="header">The menu header.</param>
[SupportedOSPlatform("linux")]
[SupportedOSPlatform("macos")]
public class MenuHelperDefault(string header) : IMenuHelper
{
    /// <inheritdoc/>
    public string Header { get; } = GetMnemonicHeader(header);

    /// <inheritdoc/>
    public object? Gesture { get; } = GetMnemonicGesture(KeyModifiers.Control, header);

    private static string GetMnemonicHeader(string source)
    {
        var underscoreIndex = source.IndexOf('_');
        // Removes every underscore, not just the first one.
        return underscoreIndex == -1
            ? source
            : source.Replace("_", string.Empty);
    }

    private static object? GetMnemonicGesture(KeyModifiers modifiers, string source)
    {
        var underscoreIndex = source.IndexOf('_');
        if (underscoreIndex == -1)
        {
            return default;
        }

        // An underscore at the end yields '\0', which matches neither branch below and gives no
        // gesture.
        var character = underscoreIndex + 1 < source.Length
            ? source[underscoreIndex + 1]
            : '\0';

        if (char.IsAsciiLetter(character))
        {
            // Relies on Key.A to Key.Z being consecutive: for 'o', 'O' - 'A' is 14, so the result
            // is Key.A + 14, which is Key.O.
            var letterOffset = (int)Key.A + (char.ToUpperInvariant(character) - 'A');
            return new KeyGesture((Key)letterOffset, modifiers);
        }

        if (char.IsAsciiDigit(character))
        {
            // Digits follow the same scheme from Key.D0, so '3' maps to Key.D3.
            var digitOffset = (int)Key.D0 + (character - '0');
            return new KeyGesture((Key)digitOffset, modifiers);
        }

        return default;
    }
}
