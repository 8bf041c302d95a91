/*
 * Gives a read-only view of one OpenFilePairState, exposing the decrypted file's name, length and
 * last write time, the encrypted file's name and the original name. WithEncryptedFullName returns
 * a new view instead of changing the held state.
 */
using System;

using Gardavex.Common.Models;

namespace PelneBex.Models.Models;

public class OpenFile
{
    private readonly OpenFilePairState _openFilePairState;

    internal OpenFile(OpenFilePairState openFilePairState)
    {
        _openFilePairState = openFilePairState;
    }

    public string DecryptedFullName => _openFilePairState.Decrypted.FullName;

    public long DecryptedLength => _openFilePairState.Decrypted.Length;

    public DateTime DecryptedLastWriteTimeUtc =>
        _openFilePairState.Decrypted.LastWriteUtc;

    public string EncryptedFullName => _openFilePairState.Encrypted.FullName;


    public string OriginalName => _openFilePairState.OriginalName;

    /// <summary>
    /// Every open file holds one secret document, so every one is probed before re-encryption.
    /// </summary>
    public bool IsSingleSecret => true;

    /// <summary>
    /// The new encrypted metadata carries only FullName, so its length and write time keep their
    /// defaults, while the decrypted metadata and original name are reused.
    /// </summary>
    internal OpenFile WithEncryptedFullName(
        string encryptedFullName) =>
        new(new OpenFilePairState
        {
            Decrypted = _openFilePairState.Decrypted,
            Encrypted =
                new FileMetadata
                {
                    FullName = encryptedFullName,
                },
            OriginalName = _openFilePairState.OriginalName,
        });
}
