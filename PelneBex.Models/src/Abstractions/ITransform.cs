using PelneBex.Models.Models;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Abstractions;

/// <summary>
/// Generic data transformations, e.g. encrypt or decrypt. Clipboard actions in plaintext and
/// ciphertext are not included, see <see cref="IModelClipboard"/>.
/// </summary>
public interface ITransform
{
    /// <summary>
    /// Encrypt files with current open file state.
    /// </summary>
    /// <param name="credentials">Encryption credentials.</param>
    /// <param name="paths">Files to encrypt.</param>
    /// <param name="destinationFolderFullName">Folder to write the encrypted files to, or empty string for beside each file.</param>
    /// <param name="wipe">True to wipe the plain files after encryption.</param>
    /// <param name="workModel">Optional work model to coordinate progress and cancellation.</param>
    Task EncryptFilesAsync(XfCredentials credentials, string[] paths, string destinationFolderFullName, bool wipe, IWorkModel? workModel);

    /// <summary>
    /// Encrypt a key pair.
    /// </summary>
    /// <param name="plainKeyPair">Plain text key pair.</param>
    Task<XfEncryptedKeyPair> EncryptKeyPairAsync(XfKeyPair plainKeyPair);

    /// <summary>
    /// Decrypt files with current open file state.
    /// </summary>
    /// <param name="credentials">Decryption credentials.</param>
    /// <param name="paths">Encrypted file paths to decrypt.</param>
    /// <param name="workModel">Optional work model to coordinate progress and cancellation.</param>
    Task<XfFileResult[]> DecryptFilesAsync(XfCredentials credentials, string[] paths, IWorkModel? workModel);

    /// <summary>
    /// Decrypt any file to memory.
    /// </summary>
    /// <param name="credentials">Decryption credentials.</param>
    /// <param name="path">Encrypted file path to decrypt.</param>
    Task<XfFileResult[]> DecryptFileToMemoryAsync(XfCredentials credentials, string path);

    /// <summary>
    /// Re-encrypt files with current open file state.
    /// </summary>
    /// <param name="oldCredentials">Credentials for old key pairs.</param>
    /// <param name="newCredentials">Credentials for new key pairs.</param>
    /// <param name="paths">Paths to re-encrypt.</param>
    /// <param name="workModel">Work model to coordinate progress and cancellation.</param>
    Task<XfFileResult[]> ReEncryptFilesAsync(XfCredentials oldCredentials, XfCredentials newCredentials, string[] paths, IWorkModel workModel);

    /// <summary>
    /// Decrypt a file to a temporary folder and open it in a designated program.
    /// </summary>
    /// <param name="credentials">Decryption credentials.</param>
    /// <param name="encryptedFile">Encrypted file.</param>
    /// <param name="workModel">Work model to coordinate progress and cancellation.</param>
    Task<XfFileResult[]> DecryptAndOpenAsync(XfCredentials credentials, string encryptedFile, IWorkModel? workModel);

    /// <summary>
    /// Re-encrypt open decrypted files, delete, and remove from open lists.
    /// </summary>
    /// <param name="returnCredentials">Key pairs to use.</param>
    /// <param name="openFiles">Open files.</param>
    /// <param name="workModel">Work model to coordinate progress and cancellation.</param>
    Task<XfFileResult[]> ReEncryptOpenFilesAsync(XfCredentials returnCredentials, IEnumerable<OpenFile> openFiles, IWorkModel workModel);

    /// <summary>
    /// Renames files to random names.
    /// </summary>
    /// <param name="encryptedFilePaths">Encrypted file paths.</param>
    /// <param name="workModel">Work model to coordinate progress and cancellation.</param>
    Task<string[]> RandomRenameFilesAsync(string[] encryptedFilePaths, IWorkModel? workModel);

    /// <summary>
    /// Wipe files.
    /// </summary>
    /// <param name="encryptedFilePaths">Encrypted file path.</param>
    /// <param name="workModel">Work model to coordinate progress and cancellation.</param>
    Task WipeFilesAsync(string[] encryptedFilePaths, IWorkModel? workModel);
}
