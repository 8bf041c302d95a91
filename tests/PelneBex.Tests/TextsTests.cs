/*
 * Checks the generated text accessors and the fallback localizer. Format texts must accept the
 * arguments their callers pass. A culture with no translation must give the English text. A lookup
 * that misses the inner resources must give the default text, or the text's name when there is no
 * default. OverInvariant builds a new localizer over resources that lack the ordinary texts, which
 * forces each fallback path.
 */
using System.Globalization;
using Gardavex.Texts.Properties;
using Gardavex.Texts.Translations;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Texts = Gardavex.Texts.Texts;

namespace PelneBex.Tests;

public class TextsTests
{
    // Inner localizer over the invariant resources, which hold none of the ordinary texts.
    private static ResourceFallbackLocalizer OverInvariant() => new(new ResourceManagerStringLocalizer(
        InvariantResources.ResourceManager, typeof(Texts).Assembly, "Gardavex.Texts.Properties.InvariantResources",
        new ResourceNamesCache(), NullLogger.Instance));

    [Fact]
    public void FormatTextIsFilledWithItsArgument() => Assert.Contains("3", Texts.FilesOpen(3));

    [Fact]
    public void CliApiVersionErrorTakesFourArguments()
    {
        // Four arguments are passed, and 3 and 4 must appear as "3.4", so the format places them
        // next to each other with a dot between.
        var message = string.Format(Texts.DialogTextCliApiVersionError, "ezcli", "2.1", 3, 4);

        Assert.Contains("ezcli", message);
        Assert.Contains("3.4", message);
    }

    [Fact]
    public void FilesProcessedMessageIsAValidProgressFormat() =>
        Assert.Contains("7", string.Format(Texts.FilesProcessedMessage(7), 0.5, 50));

    [Fact]
    public void MissingTranslationFallsBackToEnglish()
    {
        var saved = CultureInfo.CurrentUICulture;
        // The culture is restored in finally, because otherwise the changed CurrentUICulture would
        // stay in place for later tests.
        CultureInfo.CurrentUICulture = new CultureInfo("sv-SE");
        try
        {
            Assert.Equal("OK", Texts.ButtonOk);
        }
        finally
        {
            CultureInfo.CurrentUICulture = saved;
        }
    }

    [Fact]
    public void FallbackLocalizerGivesTheDefaultText()
    {
        var text = OverInvariant()["ButtonCancel"];

        Assert.Equal("Cancel", text.Value);
        Assert.True(text.ResourceNotFound);
    }

    [Fact]
    public void MissingTextShowsItsName() => Assert.Equal("NoSuchText", OverInvariant()["NoSuchText", 1].Value);

    [Fact]
    public void HelpUrlWithIdIsAbsolute() =>
        Assert.Equal("https://www.vendor.example/help#LIC001", new Uri(Texts.GardavexHelpUrl(Texts.LicenseHelpId)).AbsoluteUri);
}
