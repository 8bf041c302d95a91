using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Operations;

/// <summary>
/// Encrypts text to ASCII armor and decrypts armor back, through the tool. Armor is recognised by
/// the tool's BEGIN/END message markers.
/// </summary>
public class TextEncryptionDecryption(IXfApiFactory apiFactory)
{
    private const string ArmorBegin = "-----BEGIN GARDAVEX MESSAGE-----";
    private const string ArmorEnd = "-----END GARDAVEX MESSAGE-----";

    public string Text { get; set; } = string.Empty;

    public bool? IsEncrypted
    {
        get
        {
            var begin = Text.IndexOf(ArmorBegin, StringComparison.Ordinal);
            return begin >= 0 && Text.IndexOf(ArmorEnd, begin, StringComparison.Ordinal) > begin;
        }
    }

    /// <summary>
    /// Any non-empty text that is not armor can be encrypted.
    /// </summary>
    public bool? IsDecrypted => Text.Length > 0 && IsEncrypted != true;

    public Task<string> EncryptAsync(XfCredentials credentials) => apiFactory.Create().EncryptTextAsync(credentials, Text);

    /// <summary>
    /// Null when no credential fits.
    /// </summary>
    public async Task<string?> DecryptAsync(XfCredentials credentials)
    {
        var (text, originalFileName) = await apiFactory.Create().DecryptArmorAsync(credentials, Text);
        return originalFileName.Length == 0 ? null : text;
    }
}
