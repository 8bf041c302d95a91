using Gardavex.Words.Abstractions;
using Microsoft.Extensions.DependencyInjection;

namespace Gardavex.Words;

public static class WordsServiceCollectionExtensions
{
    /// <summary>
    /// Registers the entropy estimate used by the strength meter. RandomNameGenerator is registered by the program, and its
    /// Trigrams table by the models (from their trigrams_en_json resource).
    /// </summary>
    public static IServiceCollection ConfigureWords(this IServiceCollection services)
    {
        return services.AddSingleton<IValidation, Validation>();
    }
}
