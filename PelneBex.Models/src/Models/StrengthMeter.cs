/*
 * Turns a password's entropy into a strength percentage for display, with 128 as the full-strength
 * point.
 */
using PelneBex.Models.Abstractions;
using Gardavex.Words.Abstractions;
using static Gardavex.Words.Model.Policy;

namespace PelneBex.Models.Models;

internal class StrengthMeter : IStrengthMeter
{
    private IValidation _validation;

    public StrengthMeter(IValidation validation)
    {
        _validation = validation;
    }

    public int StrengthPercent(string value)
    {
        int value100 = (int)(_validation.Entropy(value, Default) / 128 * 100);
        // The truncating cast can yield 0 for weak non-empty input, so it is raised to 1; only an
        // empty string reports 0.
        if (value.Length > 0 && value100 == 0)
        {
            value100 = 1;
        }

        return value100;
    }
}
