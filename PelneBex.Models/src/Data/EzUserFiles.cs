/*
 * Computes the paths inside one user account directory: the Settings and Documents folders, the
 * private keys and settings files, and the sign-in key files. Sign-in keys are saved under
 * Settings as Keys-<name>.axx and read back as encrypted key pairs whose email is taken from the
 * file name.
 */
using System.IO;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Data;

/// <summary>
/// Describes and manages the disk layout for a single <c>.gardavex</c> user account
/// directory (<c>&lt;start&gt;/.gardavex/user@email.com.gardavex</c>). Pure path
/// computation plus the (small) sign-in key blob IO.
/// </summary>
internal sealed class EzUserFiles(DirectoryInfo directoryInfo)
{
    public string SettingsDirectory => Path.Combine(directoryInfo.FullName, "Settings");

    public DirectoryInfo UserSettingsDirectory => new(SettingsDirectory);

    public DirectoryInfo DocumentsDirectory => new(Path.Combine(directoryInfo.FullName, "Documents"));

    public bool HasSettingsDirectory => Directory.Exists(SettingsDirectory);

    public string PrivateKeysPath => Path.Combine(SettingsDirectory, "private-keys.txt");

    public string SettingsPath => Path.Combine(SettingsDirectory, "settings.json");

    /// <summary>
    /// Returns an empty sequence when Settings is missing, because enumerating a missing directory
    /// would throw. Files over 1048576 bytes (1 MiB) are skipped.
    /// </summary>
    public IEnumerable<FileInfo> SignInKeyFiles()
    {
        var directory = new DirectoryInfo(SettingsDirectory);

        if (!directory.Exists)
        {
            return [ ];
        }

        return directory
            .EnumerateFiles("Keys-*")
            .Where(file => file.Length <= 1048576L);
    }

    /// <summary>
    /// Enumeration is lazy, so each file is read in full only when the result is iterated.
    /// </summary>
    public IEnumerable<XfEncryptedKeyPair> GetSdkSignInKeys()
        => SignInKeyFiles()
            .Select(file => new XfEncryptedKeyPair(file.FullName, EmailFromKeyPath(file.FullName), File.ReadAllBytes(file.FullName)));

    /// <summary>
    /// Returns a new pair pointing at the written path, with the same email and data.
    /// </summary>
    public XfEncryptedKeyPair SaveSdkSignInKey(XfEncryptedKeyPair keyPair)
        => new(WriteSignInKey(new SignInKey(keyPair.Email, DateTimeOffset.UtcNow, keyPair.Data)), keyPair.Email, keyPair.Data);

    public string WriteSignInKey(SignInKey signInKey)
    {
        var path = Path.Combine(SettingsDirectory, $"Keys-{signInKey.Email.SafePathName()}.axx");

        // Creates Settings for a new account; WriteAllBytes then overwrites any key of the same
        // name.
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, signInKey.ProtectedBytes);

        return path;
    }

    public static string EmailFromKeyPath(string path)
    {
        const string prefix = "Keys-";
        var name = Path.GetFileNameWithoutExtension(path);

        return name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? name[prefix.Length..] : "you@somewhere.com";
    }
}
