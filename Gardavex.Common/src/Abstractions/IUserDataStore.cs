/*
 * Declares one user's stored data: each Load method returns a live value that saves through an
 * edit scope, and only the extra credentials need a protection to read and write.
 */
using Gardavex.Common.Models;

namespace Gardavex.Common.Abstractions;

/// <summary>
/// One user's stored data.
/// </summary>
public interface IUserDataStore
{
    Task<IPersistentData<UserSettings>> LoadSettingsAsync();

    Task<IPersistentData<ExtraCredentials>> LoadExtraCredentialsAsync(IGardavexProtection protection);

    Task<IPersistentData<OpenFiles>> LoadOpenFilesAsync();

    Task<IPersistentData<RecentFiles>> LoadRecentFilesAsync();

    Task<IPersistentData<LicenseData>> LoadLicenseAsync();

    Task<IReadOnlyList<SignInKey>> GetSignInKeysAsync();

    Task ReplaceSignInKeyAsync(SignInKey oldKey, SignInKey replacementKey, string displayName, string baseDisplayName);
}
