/*
 * Holds a key pair's name, email and raw bytes, all fixed at construction.
 */
namespace Gardavex.Sdk.Models;

public class XfEncryptedKeyPair(string fullName, string email, byte[] data)
{
	public string FullName { get; } = fullName;

	public string Email { get; } = email;

	public byte[] Data { get; } = data;
}
