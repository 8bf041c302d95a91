namespace Gardavex.Sdk.Models;

/// <summary>
/// A decrypted key pair (PEM keys) with the password and the full name of the Keys-*.axx file it came from.
/// </summary>
public class XfKeyPair
{
	public XfKeyPair() { }

	public XfKeyPair(XfKeyPair other)
	{
		Email = other.Email;
		FullName = other.FullName;
		Password = other.Password;
		PublicKey = other.PublicKey;
		PrivateKey = other.PrivateKey;
		Created = other.Created;
	}

	public static XfKeyPair Empty => new();

	public string Email { get; set; } = string.Empty;

	public string FullName { get; set; } = string.Empty;

	public string Password { get; set; } = string.Empty;

	public string PublicKey { get; set; } = string.Empty;

	public string PrivateKey { get; set; } = string.Empty;

	public DateTime Created { get; set; }
}
