/*
 * Declares the operations the program runs through the command-line tool: checking tool
 * compatibility and information, creating, unlocking and re-encrypting key pairs, encrypting and
 * decrypting text, streams and files, updating private keys, wiping files, and SLIP-39 splitting
 * and combining.
 */
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;
using Gardavex.Sdk.Models.XfSlip39;

namespace Gardavex.Sdk.Abstractions;

/// <summary>
/// Every operation the program asks of the command-line tool; see <see cref="XfApi"/>.
/// </summary>
public interface IXfApi
{
	bool IsSdkCompatibleWith(Version cliApiVersion);

	Task<CliToolInformation> CliToolInformationAsync();

	/// <summary>
	/// Takes the password before the email, while CliBuilder.CreateKeyPair takes the email first;
	/// keep the order straight when passing them on.
	/// </summary>
	Task<XfEncryptedKeyPair> CreateKeyPairAsync(string password, string email);

	Task<XfKeyPair?> DecryptKeyPairAsync(string password, IEnumerable<XfEncryptedKeyPair> encryptedKeyPairs);

	Task<XfEncryptedKeyPair> EncryptKeyPairAsync(XfKeyPair keyPair);

	Task EncryptStreamAsync(XfCredentials credentials, string originalFileName, Stream clear, Stream cipher);

	Task<string> EncryptTextAsync(XfCredentials credentials, string text, string originalFileName = "Message.txt");

	Task<(string, string)> DecryptArmorAsync(XfCredentials credentials, string armor);

	Task<string> DecryptStreamAsync(XfCredentials credentials, Stream cipher, Stream clear);

	Task<XfFileResult[]> DecryptFilesInPlaceAsync(XfCredentials credentials, IEnumerable<XfFilePair> pairs, Action<XfMessage> progress);

	Task<XfFileResult[]> DecryptToAndKeepFileAsync(XfCredentials credentials, FileInfo file, DirectoryInfo directory, Action<XfMessage> progress);

	Task<IEnumerable<FileInfo>> EncryptFilesAsync(XfCredentials credentials, bool overwrite, bool wipe, IEnumerable<XfFilePair> pairs, Action<XfMessage> progress);

	Task<string> UpdatePrivateKeysAsync(XfCredentials credentials, string json);

	Task WipeFilesAsync(IEnumerable<string> fullNames, Action<XfMessage> progress);

	/// <summary>
	/// Takes the share count before the threshold, the reverse of CliBuilder.Slip39Split(secret,
	/// threshold, shares), so pass the two on by name or in the right order.
	/// </summary>
	Task<ShareSet?> Slip39SplitAsync(string secret, int shares, int threshold);

	Task<ShareSet?> Slip39CombineAsync(IEnumerable<string> shares);
}
