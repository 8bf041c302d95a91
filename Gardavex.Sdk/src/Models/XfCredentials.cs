/*
 * Collects the credentials for a decrypt or encrypt call in five ordered string lists: passwords,
 * key pair names, public key names, private key file names and public key emails. Each Add method
 * passes its items through AddUnique, which drops empty strings and exact duplicates.
 * AddCredentials merges another instance by sending its lists back through the same methods. The
 * getters expose the lists themselves, so they reflect later additions.
 */
namespace Gardavex.Sdk.Models;

public class XfCredentials
{
	public void AddPasswords(IEnumerable<string> passwords) => AddUnique(_passwords, passwords);

	public void AddKeyPairFullNames(IEnumerable<string> keyPairFullNames) => AddUnique(_keyPairFullNames, keyPairFullNames);

	public void AddPublicKeyFullNames(IEnumerable<string> publicKeyFullNames) => AddUnique(_publicKeyFullNames, publicKeyFullNames);

	/// <summary>
	/// Only paths that exist on disk at the time of adding are kept, and the check is not repeated
	/// later; AddCredentials checks copied paths again.
	/// </summary>
	public void AddPrivateKeysFullNames(IEnumerable<string> privateKeyFullNames) => AddUnique(_encryptedPrivateKeyFullNames, privateKeyFullNames.Where(fn => File.Exists(fn)));

	public void AddPublicKeyEmails(IEnumerable<string> publicKeyEmails) => AddUnique(_publicKeyEmails, publicKeyEmails);

	public void AddCredentials(XfCredentials xfCredentials)
	{
		AddPasswords(xfCredentials.Passwords);
		AddKeyPairFullNames(xfCredentials.KeyPairFullNames);
		AddPublicKeyFullNames(xfCredentials.PublicKeyFullNames);
		AddPrivateKeysFullNames(xfCredentials.PrivateKeyFullNames);
		AddPublicKeyEmails(xfCredentials.PublicKeyEmails);
	}

	public IEnumerable<string> Passwords => _passwords;

	public IEnumerable<string> KeyPairFullNames => _keyPairFullNames;

	public IEnumerable<string> PublicKeyFullNames => _publicKeyFullNames;

	public IEnumerable<string> PrivateKeyFullNames => _encryptedPrivateKeyFullNames;

	public IEnumerable<string> PublicKeyEmails => _publicKeyEmails;

	private static void AddUnique(List<string> list, IEnumerable<string> items)
	{
		foreach (var item in items)
		{
			// Reading Length makes a null item throw, and List.Contains compares case-sensitively.
			if (item.Length is not 0)
			{
				if (!list.Contains(item)) list.Add(item);
			}
		}
	}

	private readonly List<string> _passwords = [];
	private readonly List<string> _keyPairFullNames = [];
	private readonly List<string> _publicKeyFullNames = [];
	private readonly List<string> _encryptedPrivateKeyFullNames = [];
	private readonly List<string> _publicKeyEmails = [];
}
