/*
 * Builds the services as the program does, with RandomNameGenerator and the word setup added, and
 * checks generated passwords and words against the strength meter. Two calls of each password kind
 * must give different results, and the strong kind must score higher than the simple one. The
 * meter must give 0 for an empty string and a higher score for a longer input mixing case, a digit
 * and a symbol.
 */
using Gardavex.Words;
using Microsoft.Extensions.DependencyInjection;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using Xunit;

namespace PelneBex.Tests;

public class WordsTests
{
    private static readonly ServiceProvider Services = Build();

    // As Program.BuildServiceProvider joins them: the models (with the trigram table), the generator, ConfigureWords.
    private static ServiceProvider Build()
    {
        var services = new ServiceCollection().AddModelServices(typeof(PelneBex.Program)).AddSingleton<RandomNameGenerator>();
        services.ConfigureWords();
        return services.BuildModelServiceProvider();
    }

    [Fact]
    public void SuggestedPasswordsDifferAndStrongOutscoresSimple()
    {
        var generator = Services.GetRequiredService<RandomNameGenerator>();
        var meter = Services.GetRequiredService<IStrengthMeter>();
        string strong = generator.StrongPassword(), simple = generator.SimplePassword();

        // Comparing two draws catches a generator that keeps returning the same value.
        Assert.NotEqual(strong, generator.StrongPassword());
        Assert.NotEqual(simple, generator.SimplePassword());
        Assert.True(meter.StrengthPercent(strong) > meter.StrengthPercent(simple));
    }

    [Fact]
    public void RandomWordIsLowercaseLetters() =>
        Assert.Matches("^[a-z]{8}$", Services.GetRequiredService<RandomNameGenerator>().RandomWord(8));

    [Fact]
    public void StrengthGrowsFromZeroWithLengthAndMix()
    {
        var meter = Services.GetRequiredService<IStrengthMeter>();

        Assert.Equal(0, meter.StrengthPercent(""));
        Assert.True(meter.StrengthPercent("Brisk7-Otter") > meter.StrengthPercent("brisk"));
    }
}
