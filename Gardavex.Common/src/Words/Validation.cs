using Gardavex.Words.Abstractions;
using Gardavex.Words.Model;

namespace Gardavex.Words;

/// <summary>
/// Each character adds log2 of the combined pool of the character classes present; a character that repeats the previous
/// one, or continues a run such as "abc" or "321", adds one bit only.
/// </summary>
internal sealed class Validation : IValidation
{
    public double Entropy(string password, Policy policy)
    {
        int pool = (password.Any(char.IsAsciiLetterLower) ? policy.Lower : 0)
            + (password.Any(char.IsAsciiLetterUpper) ? policy.Upper : 0)
            + (password.Any(char.IsAsciiDigit) ? policy.Digit : 0)
            + (password.Any(c => char.IsAscii(c) && !char.IsAsciiLetterOrDigit(c)) ? policy.Symbol : 0)
            + (password.Any(c => !char.IsAscii(c)) ? policy.Other : 0);
        double bitsPerCharacter = pool > 1 ? Math.Log2(pool) : 0;

        double bits = 0;
        for (int i = 0; i < password.Length; i++)
        {
            bool repeats = i > 0 && password[i] == password[i - 1];
            bool continuesRun = i > 1 && password[i] - password[i - 1] == password[i - 1] - password[i - 2] && Math.Abs(password[i] - password[i - 1]) == 1;
            bits += repeats || continuesRun ? Math.Min(1, bitsPerCharacter) : bitsPerCharacter;
        }

        return bits;
    }
}
