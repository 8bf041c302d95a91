/*
 * Keeps a private-keys JSON file at the given path in step with the user's credentials.
 * ImportAsync reads a second file under the user profile only when it is newer than the keys file.
 * It passes that text, with the user's decryption credentials, to the API's
 * UpdatePrivateKeysAsync, and UpdateAsync writes the result. Every read and write goes through
 * Normalize, and a write happens only when the normalized text differs from what is stored.
 */
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Operations;

public class PrivateKeys : IPrivateKeys
{
    private readonly IXfApiFactory _apiFactory;
    private readonly IUser _user;
    private readonly string _fullName;

    public PrivateKeys(IXfApiFactory apiFactory, IUser user, string fullName)
    {
        _apiFactory = apiFactory;
        _user = user;
        _fullName = fullName;
    }

    private static string ImportFullName => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "AxCrypt", "UserAccounts.txt");
    public string FullName => _fullName;

    public async Task<bool> ImportAsync()
    {
        if (ImportFullName.Length == 0)
        {
            return false;
        }

        string updated = await ImportInternal();
        return await UpdateAsync(updated);
    }

    private async Task<string> ImportInternal()
    {
        // A missing keys file yields DateTime.MinValue, so any existing import file counts as
        // newer.
        DateTime lastWriteUtc = File.Exists(_fullName) ? File.GetLastWriteTimeUtc(_fullName) : DateTime.MinValue;
        return await ImportUpdatedAsync(lastWriteUtc);
    }

    private async Task<string> ImportUpdatedAsync(DateTime lastUpdateUtc)
    {
        // Null tells UpdateAsync there is nothing to import.
        if (!File.Exists(ImportFullName) || lastUpdateUtc >= File.GetLastWriteTimeUtc(ImportFullName))
            return null!;

        string import = await File.ReadAllTextAsync(ImportFullName);
        return await ReadUpdatedWithCurrentCredentialsAsync(import);
    }

    public async Task<bool> UpdateAsync(string? updated)
    {
        var current = File.Exists(_fullName) ? await File.ReadAllTextAsync(_fullName) : string.Empty;
        var currentNormalized = Normalize(current);
        if (updated is null)
        {
            // Without an import, the current keys are run through the user's credentials again
            // instead.
            updated = await ReadUpdatedWithCurrentCredentialsAsync(currentNormalized);
        }
        updated = Normalize(updated);
        // Returning false here skips the write when nothing changed.
        if (updated == currentNormalized)
            return false;

        await File.WriteAllTextAsync(_fullName, updated);
        return true;
    }

    public Task<XfEncryptedKeys> LoadAsync()
    {
        if (!File.Exists(_fullName))
            return Task.FromResult(XfEncryptedKeys.Empty);

        return Task.FromResult(XfEncryptedKeys.Deserialize(Normalize(File.ReadAllText(_fullName))));
    }

    public async Task ReEncryptAsync(string password)
    {
        if (!File.Exists(_fullName))
            return;

        string existing = Normalize(await File.ReadAllTextAsync(_fullName));

        // The new password and the user's current decryption credentials go together into one
        // credential set for UpdatePrivateKeysAsync.
        XfCredentials credentialsWithPassword = new XfCredentials();
        credentialsWithPassword.AddPasswords(password);
        credentialsWithPassword.Add(await _user.DecryptionXfCredentialsAsync());
        string reEncrypted = await _apiFactory.Create().UpdatePrivateKeysAsync(credentialsWithPassword, existing);
        if (reEncrypted == existing)
            return;

        await File.WriteAllTextAsync(_fullName, Normalize(reEncrypted));
    }

    private async Task<string> ReadUpdatedWithCurrentCredentialsAsync(string json)
    {
        json = Normalize(json);
        // Empty text returns at once, without fetching credentials or calling the API.
        if (json.Length == 0)
            return json;

        XfCredentials credentialsWithPassword = await _user.DecryptionXfCredentialsAsync();
        return await _apiFactory.Create().UpdatePrivateKeysAsync(credentialsWithPassword, json);
    }

    private static string Normalize(string json)
    {
        if (json.Length == 0)
            return json;

        // Round-tripping through PrivateKeyData puts all text in the serializer's own layout, so
        // the equality checks compare that layout instead of raw file text.
        PrivateKeyData privateKeys = JsonFile.Deserialize<PrivateKeyData>(json, static _ => { });
        return JsonFile.Serialize(privateKeys);
    }
}
