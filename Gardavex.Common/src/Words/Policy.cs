namespace Gardavex.Words.Model;

/// <summary>
/// The number of symbols an attacker must try per character for each class of character present in a password.
/// </summary>
public sealed record Policy(int Lower, int Upper, int Digit, int Symbol, int Other)
{
    public static Policy Default { get; } = new(26, 26, 10, 33, 100);
}
