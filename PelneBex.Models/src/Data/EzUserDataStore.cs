/*
 * Reads and writes one user's settings, extra credentials, open and recent file lists, license
 * text and sign-in keys, all kept under the user's settings directory. Each Load method reads the
 * current contents and wraps them in a PersistentData whose save callback writes the value back:
 * settings and open state as JSON, credentials as protected bytes, and the license as plain text.
 * The open and recent lists share one open-state file, so each save rereads that file and changes
 * only its own list. Replacing a sign-in key writes the new key file, removes the old one, and
 * then edits the settings to set the display name.
 */
using System.IO;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Data;

internal sealed class EzUserDataStore : IUserDataStore
{
    public EzUserDataStore(EzUserFiles files, UserId userId,
        TimeProvider timeProvider,
        IProtectedPayload protectedPayload,
        IEzAppContext appContext)
    {
        userFiles = files;
        this.timeProvider = timeProvider;
        this.protectedPayload = protectedPayload;
        this.appContext = appContext;
        this.userId = userId;
    }

    public async Task<IPersistentData<UserSettings>> LoadSettingsAsync()
    {
        var path = Path.Combine(userFiles.SettingsDirectory, "settings.json");
        var settings = await JsonFile.LoadAsync<UserSettings>(path, exception =>
        {
            LogJsonException(path, exception);
        });
        return new PersistentData<UserSettings>(settings, async value =>
        {
            // The timestamp is set on the value itself before writing, so the saved JSON carries
            // the time of this save.
            value.LastWriteUtc = this.timeProvider.GetUtcNow().UtcDateTime;
            return await JsonFile.WriteAsync(path, value);
        });
    }

    public async Task<IPersistentData<ExtraCredentials>> LoadExtraCredentialsAsync(
        IGardavexProtection protection)
    {
        var path = Path.Combine(userFiles.SettingsDirectory, "extra-credentials.axx");
        // When no file exists, null goes to Unprotect in place of bytes, and read failures are
        // logged through the same path as JSON errors.
        var data = File.Exists(path) ?
            await File.ReadAllBytesAsync(path) : null;
        var credentials = await this.protectedPayload.Unprotect<ExtraCredentials>(
            data, protection, exception =>
        {
            LogJsonException(path, exception);
        });
        return new PersistentData<ExtraCredentials>(credentials, async current =>
        {
            // Entries that share a Password are collapsed before saving, and DistinctBy keeps the
            // first one, so two entries with the same Password become one.
            current.Passwords = [.. current.Passwords.DistinctBy(password => password.Password)];
            current.LastWriteUtc = timeProvider.GetUtcNow().UtcDateTime;
            var protectedData = await this.protectedPayload.Protect(current, protection);
            // Creating the directory first lets the write succeed on a first save when the
            // settings folder does not yet exist.
            Directory.CreateDirectory(userFiles.SettingsDirectory);
            await File.WriteAllBytesAsync(path, protectedData);
            // The callback returns the JSON of the unprotected value, not the protected bytes that
            // were written to disk.
            return JsonFile.Serialize(current);
        });
    }

    public async Task<IPersistentData<OpenFiles>> LoadOpenFilesAsync()
    {
        var storedState = await LoadOpenStateFileAsync();
        return new PersistentData<OpenFiles>(
            new OpenFiles { Files = [.. storedState.OpenFiles] },
            async value =>
            {
                // The file is reloaded at save time, not taken from the snapshot made at load, so
                // the recent list stored beside this one is kept as it is on disk.
                await UpdateOpenStateFileAsync(storedState =>
                {
                    storedState.OpenFiles = [.. value.Files];
                });
                return JsonFile.Serialize(value);
            });
    }

    public async Task<IPersistentData<RecentFiles>> LoadRecentFilesAsync()
    {
        var storedState = await LoadOpenStateFileAsync();
        return new PersistentData<RecentFiles>(
            new RecentFiles { Files = [.. storedState.RecentFiles] },
            async value =>
            {
                await UpdateOpenStateFileAsync(state =>
                {
                    state.RecentFiles = [.. value.Files];
                });
                return JsonFile.Serialize(value);
            });
    }

    private string OpenStatePath =>
        Path.Combine(userFiles.SettingsDirectory, "open-state.json");

    private Task<OpenState> LoadOpenStateFileAsync() =>
        JsonFile.LoadAsync<OpenState>(this.OpenStatePath, exception =>
        {
            LogJsonException(this.OpenStatePath, exception);
        });

    /// <summary>
    /// This is a read, modify and write cycle on open-state.json: only the fields changed by update
    /// plus LastWriteUtc differ from what was read.
    /// </summary>
    private async Task UpdateOpenStateFileAsync(Action<OpenState> update)
    {
        var storedState = await LoadOpenStateFileAsync();
        update(storedState);
        storedState.LastWriteUtc = timeProvider.GetUtcNow().UtcDateTime;
        await JsonFile.WriteAsync(this.OpenStatePath, storedState);
    }

    public async Task<IPersistentData<LicenseData>> LoadLicenseAsync()
    {
        var path = Path.Combine(userFiles.SettingsDirectory, "license.txt");
        // A missing license file gives an empty license text, not an error.
        var text = File.Exists(path) ? await File.ReadAllTextAsync(path) : string.Empty;
        return new PersistentData<LicenseData>(new LicenseData(text), async value =>
        {
            Directory.CreateDirectory(userFiles.SettingsDirectory);
            await File.WriteAllTextAsync(path, value.Text);
            return value.Text;
        });
    }

    public Task<IReadOnlyList<SignInKey>> GetSignInKeysAsync()
    {
        var result = new List<SignInKey>();
        // Every key file is read synchronously, and the finished list is wrapped in a completed
        // task.
        result.AddRange(userFiles.SignInKeyFiles().Select(file => new SignInKey(
            EzUserFiles.EmailFromKeyPath(file.FullName),
            file.CreationTimeUtc,
            File.ReadAllBytes(file.FullName))));
        return Task.FromResult<IReadOnlyList<SignInKey>>(result);
    }

    public async Task ReplaceSignInKeyAsync(
        SignInKey oldKey,
        SignInKey replacementKey,
        string displayName,
        string baseDisplayName)
    {
        var keys = await GetSignInKeysAsync();
        // This selects the one key file whose email matches a stored key with the same protected
        // bytes as oldKey; Single throws if no file or more than one file matches.
        var file = userFiles.SignInKeyFiles().Single(file => keys.Any(key =>
            key.ProtectedBytes.AsSpan().SequenceEqual(oldKey.ProtectedBytes) &&
            EzUserFiles.EmailFromKeyPath(file.FullName) == key.Email));
        var newPath = userFiles.WriteSignInKey(replacementKey);
        // When the replacement is written to the same path, that file already holds the new key,
        // so deleting it would lose the replacement.
        if (!string.Equals(file.FullName, newPath, StringComparison.Ordinal))
        {
            file.Delete();
        }

        // The display name is changed inside an edit scope, and disposing the scope with await
        // using ends the edit.
        var editScope = (await LoadSettingsAsync()).BeginEdit();
        await using (editScope)
        {
            editScope.Value.UserDisplayName = displayName;
        }
    }
    /// <summary>
    /// The out result of TryLogException is discarded, so a failed log attempt does not change the
    /// load.
    /// </summary>
    private void LogJsonException(string jsonPath, Exception exception)
    {
        appContext.TryLogException(
            exception,
            $"Failed to load JSON from {jsonPath}",
            out _);
    }

    private EzUserFiles userFiles;
    private TimeProvider timeProvider;
    private IProtectedPayload protectedPayload;
    private IEzAppContext appContext;
    private readonly UserId userId;
}
