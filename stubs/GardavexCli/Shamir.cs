// Part of the GardavexCli STAND-IN (see Program.cs): Shamir's secret sharing over GF(2^8) (polynomial 0x11B).
// It has no SLIP-39 word list; the "slip39" form of a share is its hex in groups of 4 joined by '-'.
// Share bytes: set id (2) | threshold (1) | x (1) | y (one per secret byte) | check (4) = SHA-256 of the rest, first 4 bytes.
using System.Security.Cryptography;
using System.Text;
using Gardavex.Sdk.Models.XfSlip39;

namespace GardavexCli;

internal static class Shamir
{
    /// <summary>
    /// For each UTF-8 byte of the secret a random polynomial of degree threshold-1 with that byte as constant term,
    /// evaluated at x = 1..shares.
    /// </summary>
    public static ShareSet Split(string secret, int threshold, int shares)
    {
        var bytes = Encoding.UTF8.GetBytes(secret);
        var setId = RandomNumberGenerator.GetBytes(2);
        var coefficients = RandomNumberGenerator.GetBytes(bytes.Length * (threshold - 1));
        var result = new Share[shares];
        for (var x = 1; x <= shares; x++)
        {
            var share = new byte[4 + bytes.Length];
            (share[0], share[1], share[2], share[3]) = (setId[0], setId[1], (byte)threshold, (byte)x);
            for (var j = 0; j < bytes.Length; j++)
            {
                byte y = 0;
                for (var k = threshold - 2; k >= 0; k--)
                {
                    y = (byte)(Mul(y, (byte)x) ^ coefficients[(j * (threshold - 1)) + k]);
                }

                share[4 + j] = (byte)(Mul(y, (byte)x) ^ bytes[j]);
            }

            byte[] full = [.. share, .. SHA256.HashData(share)[..4]];
            var hex = Convert.ToHexStringLower(full);
            result[x - 1] = new Share(string.Join('-', hex.Chunk(4).Select(c => new string(c))), hex, Convert.ToBase64String(full));
        }

        return new ShareSet("Shamir secret sharing", 1, [new Group($"{threshold} of {shares}", threshold, result)], null);
    }

    /// <summary>
    /// Accepts any of the three forms; needs shares of one set with at least threshold distinct x, else null.
    /// </summary>
    public static ShareSet? Combine(IEnumerable<string> texts)
    {
        var shares = texts.Select(Parse).ToList();
        if (shares.Count == 0 || shares.Any(s => s is null))
        {
            return null;
        }

        var first = shares[0]!;
        var threshold = first[2];
        var used = shares.Select(s => s!).DistinctBy(s => s[3]).Take(threshold).ToList();
        if (used.Count < threshold || shares.Any(s => s!.Length != first.Length || !s.AsSpan(0, 3).SequenceEqual(first.AsSpan(0, 3))))
        {
            return null;
        }

        // Lagrange interpolation at x = 0; in GF(2^8) subtraction is XOR.
        var secret = new byte[first.Length - 8];
        for (var j = 0; j < secret.Length; j++)
        {
            foreach (var share in used)
            {
                byte basis = 1;
                foreach (var other in used.Where(o => o != share))
                {
                    basis = Mul(basis, Mul(other[3], Inverse((byte)(other[3] ^ share[3]))));
                }

                secret[j] ^= Mul(share[4 + j], basis);
            }
        }

        var text = Encoding.UTF8.GetString(secret);
        return new ShareSet(string.Empty, 1, [], new Secret(string.Empty, Convert.ToHexStringLower(secret), Convert.ToBase64String(secret), text));
    }

    /// <summary>
    /// Whitespace and '-' removed, then hex or Base64, whichever passes the check.
    /// </summary>
    private static byte[]? Parse(string text)
    {
        var compact = string.Concat(text.Where(c => !char.IsWhiteSpace(c) && c != '-'));
        byte[]? hex = null, base64 = null;
        try { hex = Convert.FromHexString(compact); } catch (FormatException) { }
        try { base64 = Convert.FromBase64String(compact); } catch (FormatException) { }
        return new[] { hex, base64 }.FirstOrDefault(b => b is { Length: > 8 } && b[3] != 0 && SHA256.HashData(b.AsSpan(0, b.Length - 4))[..4].AsSpan().SequenceEqual(b.AsSpan(b.Length - 4)));
    }

    private static byte Mul(byte a, byte b)
    {
        int product = 0, x = a;
        for (int y = b; y > 0; y >>= 1)
        {
            if ((y & 1) != 0)
            {
                product ^= x;
            }

            x <<= 1;
            if ((x & 0x100) != 0)
            {
                x ^= 0x11B;
            }
        }

        return (byte)product;
    }

    /// <summary>
    /// a^254 = a^-1 in GF(2^8).
    /// </summary>
    private static byte Inverse(byte a)
    {
        byte result = 1;
        for (var i = 0; i < 254; i++)
        {
            result = Mul(result, a);
        }

        return result;
    }
}
