using System.Text.Json.Serialization;

namespace Gardavex.Common.Models;

/// <summary>
/// The private keys a user imported, as the tool reads and writes them (Settings/private-keys.txt):
/// <c>{"version":1,"accounts":[{"user":…,"keys":[{"email","timestamp","thumbprint","keypair":{"public","private"},"status"}]}]}</c>.
/// </summary>
public sealed class PrivateKeyData
{
    [JsonPropertyName("version")]
    public int Version { get; set; }

    [JsonPropertyName("accounts")]
    public List<PrivateKeyAccount> Accounts { get; set; } = [];
}

public sealed class PrivateKeyAccount
{
    [JsonPropertyName("user")]
    public string Email { get; set; } = string.Empty;

    [JsonPropertyName("keys")]
    public List<EncryptedPrivateKey> Keys { get; set; } = [];
}

public sealed class EncryptedPrivateKey
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = string.Empty;

    [JsonPropertyName("timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonPropertyName("thumbprint")]
    public string Thumbprint { get; set; } = string.Empty;

    [JsonPropertyName("keypair")]
    public PrivateKeyPair KeyPair { get; set; } = new();

    [JsonPropertyName("status")]
    public PrivateKeyPasswordStatus Status { get; set; }
}

public sealed class PrivateKeyPair
{
    /// <summary>
    /// The public key, PEM.
    /// </summary>
    [JsonPropertyName("public")]
    public string PublicKey { get; set; } = string.Empty;

    /// <summary>
    /// The password-encrypted PKCS#8 private key, PEM.
    /// </summary>
    [JsonPropertyName("private")]
    public string EncryptedPrivateKey { get; set; } = string.Empty;
}

/// <summary>
/// Whether a private key opens with the user's current passwords; numeric in JSON.
/// </summary>
public enum PrivateKeyPasswordStatus
{
    Undefined,
    Unlocked,
    Locked,
}
