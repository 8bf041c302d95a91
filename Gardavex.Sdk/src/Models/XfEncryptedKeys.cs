/*
 * Models the private-keys JSON as a version and a list of accounts, each entry with email,
 * timestamp, thumbprint, public and encrypted private key, and lock status; Deserialize falls back
 * to an empty set instead of throwing JsonException.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gardavex.Sdk.Models;

/// <summary>
/// The private-keys JSON: per user, the private keys encrypted with the user's password.
/// </summary>
public record XfEncryptedKeys
{
	/// <summary>
	/// A fresh instance on each read, so adding to one Empty's UserKeys list leaves later ones
	/// untouched.
	/// </summary>
	public static XfEncryptedKeys Empty => new();

	/// <summary>
	/// "" or JSON that does not parse gives <see cref="Empty"/>.
	/// </summary>
	public static XfEncryptedKeys Deserialize(string json)
	{
		try
		{
			// A JSON literal null deserializes to null and is also mapped to Empty.
			return json.Length == 0 ? Empty : JsonSerializer.Deserialize(json, typeof(XfEncryptedKeys), SourceGenerationContext.Custom) as XfEncryptedKeys ?? Empty;
		}
		catch (JsonException)
		{
			return Empty;
		}
	}

	[JsonPropertyName("version")] public int Version { get; init; } = 1;

	[JsonPropertyName("accounts")] public IList<EncryptedUserKeys> UserKeys { get; init; } = [];

	public enum PrivateKeyPassword
	{
		Undefined,
		Unlocked,
		Locked,
	}

	public record EncryptedKeyPair
	{
		[JsonPropertyName("public")] public required string PublicKey { get; init; }

		[JsonPropertyName("private")] public string EncryptedPrivateKey { get; init; } = string.Empty;
	}

	public record EncryptedUserKeys
	{
		[JsonPropertyName("keys")] public IList<EncryptedKey> EncryptedKeys { get; init; } = [];

		[JsonPropertyName("user")] public string Email { get; init; } = string.Empty;
	}

	public record EncryptedKey
	{
		[JsonPropertyName("email")] public string Email { get; init; } = string.Empty;

		[JsonPropertyName("timestamp")] public DateTime Timestamp { get; init; }

		[JsonPropertyName("thumbprint")] public string Thumbprint { get; init; } = string.Empty;

		/// <summary>
		/// PublicKey is a required member, so the default pair has to set it, here to an empty
		/// string.
		/// </summary>
		[JsonPropertyName("keypair")] public EncryptedKeyPair EncryptedKeyPair { get; init; } = new() { PublicKey = string.Empty };

		[JsonPropertyName("status")] public PrivateKeyPassword PrivateKeyStatus { get; init; }
	}
}
