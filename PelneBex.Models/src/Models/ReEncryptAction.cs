namespace PelneBex.Models.Models;

/// <summary>
/// These re-encrypt actions are determined independently by each encrypted file, for each open file.
/// </summary>
internal enum ReEncryptAction
{
    /// <summary>
    /// Undefined is the default, before the file has been examined.
    /// </summary>
    Undefined,
    NonExisting,
    Locked,
    WipeOnly,
    ReEncrypt
}
