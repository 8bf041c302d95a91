using System.Text;
using System.Security.Cryptography;
using Gardavex.Words.Model;

namespace Gardavex.Words;

/// <summary>
/// Pronounceable words drawn letter by letter from the trigram table with a cryptographic random source, and passwords
/// made of them.
/// </summary>
public class RandomNameGenerator
{
    private const string Symbols = "-_.+!#";

    private readonly (string Start, int Weight)[] _starts;
    private readonly Dictionary<string, (char Next, int Weight)[]> _next;

    public RandomNameGenerator(Trigrams trigrams)
    {
        _starts = trigrams.Starts.Where(s => s.Key.Length == 2 && s.Value > 0).Select(s => (s.Key, s.Value)).ToArray();
        _next = trigrams.Counts
            .Where(t => t.Key.Length == 3 && t.Value > 0)
            .GroupBy(t => t.Key[..2], t => (t.Key[2], t.Value))
            .ToDictionary(g => g.Key, g => g.ToArray());
        if (_starts.Length == 0)
        {
            throw new ArgumentException("The trigram table has no word starts.", nameof(trigrams));
        }
    }

    /// <summary>
    /// Four words of 5 to 7 letters, one capitalized, joined by a digit and a symbol each, e.g. "Tarnel4-brosit7_quenda1.pilver".
    /// </summary>
    public string StrongPassword()
    {
        string[] words = Enumerable.Range(0, 4).Select(_ => RandomWord(RandomNumberGenerator.GetInt32(5, 8))).ToArray();
        int capital = RandomNumberGenerator.GetInt32(words.Length);
        words[capital] = char.ToUpperInvariant(words[capital][0]) + words[capital][1..];
        return string.Concat(words.Select((w, i) => i == 0 ? w : $"{Digit()}{Symbols[RandomNumberGenerator.GetInt32(Symbols.Length)]}{w}"));
    }

    /// <summary>
    /// Two lowercase words of 5 or 6 letters joined by a digit, e.g. "plonet3aster".
    /// </summary>
    public string SimplePassword() => $"{RandomWord(RandomNumberGenerator.GetInt32(5, 7))}{Digit()}{RandomWord(RandomNumberGenerator.GetInt32(5, 7))}";

    /// <summary>
    /// One pronounceable word of exactly <paramref name="length"/> lowercase letters.
    /// </summary>
    public string RandomWord(int length)
    {
        if (length <= 0)
        {
            return string.Empty;
        }

        while (true)
        {
            StringBuilder word = new(Pick(_starts));
            while (word.Length < length && _next.TryGetValue($"{word[^2]}{word[^1]}", out (char Next, int Weight)[]? next))
            {
                word.Append(Pick(next));
            }

            // A dead end (no trigram continues the last two letters) starts the word anew.
            if (word.Length >= length)
            {
                return word.ToString(0, length);
            }
        }
    }

    private static char Digit() => (char)('0' + RandomNumberGenerator.GetInt32(10));

    private static T Pick<T>((T Item, int Weight)[] choices)
    {
        int draw = RandomNumberGenerator.GetInt32(choices.Sum(c => c.Weight));
        foreach ((T item, int weight) in choices)
        {
            draw -= weight;
            if (draw < 0)
            {
                return item;
            }
        }

        return choices[^1].Item;
    }
}
