namespace Gardavex.Words.Model;

/// <summary>
/// Letter statistics of English words: how many words start with each two letters, and how often each three-letter
/// sequence occurs. The models' trigrams_en_json resource holds the table (counted by PelneBex.Models/data/count_trigrams.py).
/// </summary>
public class Trigrams
{
    public Dictionary<string, int> Starts { get; set; } = [];

    public Dictionary<string, int> Counts { get; set; } = [];
}
