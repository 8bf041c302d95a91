using System.Text.RegularExpressions;
using Gardavex.Licensing.Abstractions;

namespace Gardavex.Licensing.Implementation;

/// <summary>
/// Finds ES256 JWTs (a 64-byte signature is 86 base64url characters) in text, ignoring line breaks and other white space.
/// </summary>
public partial class LicenseCandidates : ILicenseCandidates
{
    // Settings folders hold other text files too (private keys); a licence file is small.
    private const long MaxFileLength = 64 * 1024;

    public IEnumerable<string> CandidatesFromFiles(IEnumerable<string> paths)
    {
        foreach (string path in paths)
        {
            string candidate;
            try
            {
                FileInfo file = new(path);
                candidate = file.Exists && file.Length <= MaxFileLength ? ExtractCandidate(File.ReadAllText(path)) : string.Empty;
            }
            catch (Exception x) when (x is IOException or UnauthorizedAccessException)
            {
                candidate = string.Empty;
            }

            if (candidate.Length > 0)
            {
                yield return candidate;
            }
        }
    }

    public string ExtractCandidate(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return string.Empty;
        }

        return TokenRegex().Match(WhiteSpaceRegex().Replace(text, string.Empty)).Value;
    }

    [GeneratedRegex(@"\s+")]
    private static partial Regex WhiteSpaceRegex();

    [GeneratedRegex(@"eyJ[A-Za-z0-9_-]+\.eyJ[A-Za-z0-9_-]+\.[A-Za-z0-9_-]{86}")]
    private static partial Regex TokenRegex();
}
