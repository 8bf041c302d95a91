/*
 * Maps the decrypted JSON of a key-pair blob to and from XfKeyPair: ToXfKeyPair adds the password
 * and file full name, which the JSON does not carry, and ToCliIdentity leaves them out again.
 */
using System.Text.Json.Serialization;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk.Cli.Models;

/// <summary>
/// The plaintext of a key-pair blob: {"timestamp","useremail","keypair":{"publickey":{"pem"},"privatekey":{"pem"}}}.
/// </summary>
internal sealed class CliIdentity
{
	[JsonPropertyName("timestamp")] public DateTime Created { get; set; }

	/// <summary>
	/// Serialized as a bare JSON string through UserEmailJsonConverter, not as an object with a
	/// Value member.
	/// </summary>
	[JsonPropertyName("useremail")] public UserEmail Email { get; set; } = new(string.Empty);

	[JsonPropertyName("keypair")] public KeyPair Keys { get; set; } = new();

	public XfKeyPair ToXfKeyPair(string password, string fullName) => new()
	{
		Email = Email.Value,
		FullName = fullName,
		Password = password,
		PublicKey = Keys.PublicKey.Pem,
		PrivateKey = Keys.PrivateKey.Pem,
		Created = Created,
	};

	internal sealed record UserEmail(string Value);

	internal sealed class KeyPair
	{
		[JsonPropertyName("publickey")] public Key PublicKey { get; set; } = new();

		[JsonPropertyName("privatekey")] public Key PrivateKey { get; set; } = new();

		internal sealed class Key
		{
			[JsonPropertyName("pem")] public string Pem { get; set; } = string.Empty;
		}
	}
}

internal static class CliIdentityExtensions
{
	/// <summary>
	/// Password and FullName are dropped here, so an XfKeyPair taken through ToCliIdentity and back
	/// needs both supplied again.
	/// </summary>
	public static CliIdentity ToCliIdentity(this XfKeyPair keyPair) => new()
	{
		Created = keyPair.Created,
		Email = new(keyPair.Email),
		Keys = new() { PublicKey = new() { Pem = keyPair.PublicKey }, PrivateKey = new() { Pem = keyPair.PrivateKey } },
	};
}
