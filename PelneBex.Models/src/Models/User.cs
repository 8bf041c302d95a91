/*
 * Represents one local user: their directories, their credentials and their persistent settings
 * and file lists. Data is created on first access, and each of the extra credentials, open files
 * and recent files is loaded from that data's store on first request and then cached. ChangeEmail
 * re-encrypts the current key pair under a new email, swaps the stored sign-in key and points the
 * credentials at the new key file.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Data;
using Gardavex.Licensing.Abstractions;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Models;

internal class User : IUser
{
    private ILicense _license;
    private IPrivateKeysFactory _privateKeysFactory;
    private TransformFactory _transformFactory;
    private EzUserDataStoreFactory _userStoreFactory;
    private IUserData? _userData;
    private IPersistentData<ExtraCredentials>? _extraCredentials;
    private IPersistentData<OpenFiles>? _openFiles;
    private IPersistentData<RecentFiles>? _recentFiles;

    public User(
        DirectoryInfo topDirectory,
        IOpenFilesCache openFilesCache,
        ILicense license,
        IPrivateKeysFactory privateKeysFactory,
        TransformFactory transformFactory,
        EzUserDataStoreFactory userStoreFactory
    )
    {
        _license = license;
        _privateKeysFactory = privateKeysFactory;
        _transformFactory = transformFactory;
        _userStoreFactory = userStoreFactory;
        // Open files live in the documents folder derived from the top directory.
        OpenFilesDirectory = new EzUserFiles(topDirectory).DocumentsDirectory;
        TopDirectory = topDirectory;
        OpenFilesCache = openFilesCache;

        // Starts with an empty password and key pair.
        Credentials = new UserCredentials();
    }

    /// <summary>
    /// Created lazily as a UserData, which is why the methods below can cast Data to UserData.
    /// </summary>
    public IUserData Data => _userData ??= new UserData(this, _license, _privateKeysFactory, _userStoreFactory);

    public DirectoryInfo OpenFilesDirectory { get; }

    public DirectoryInfo TopDirectory { get; }

    public IOpenFilesCache OpenFilesCache { get; }

    public UserCredentials Credentials { get; }

    public async Task<IPersistentData<ExtraCredentials>> ExtraCredentialsAsync()
    {
        try
        {
            if (_extraCredentials != null)
            {
                return _extraCredentials;
            }

            IUserDataStore store = await ((UserData)Data).UserStoreAsync();
            // The lambda reads Credentials at the moment protection runs, not at construction.
            var protection = new EzSdkProtection(ModelServices.New<IXfApiFactory>(), () => Credentials.ToXfCredentials());

            IPersistentData<ExtraCredentials> extraCredentials = await store.LoadExtraCredentialsAsync(protection);
            return _extraCredentials = extraCredentials;
        }
        catch (EzException ex) when (ex.Status == EzStatus.WrongPassword)
        {
            return new PersistentData<ExtraCredentials>(new ExtraCredentials(), _ => throw new InvalidOperationException());
        }
    }

    public async Task<IPersistentData<OpenFiles>> OpenFilesAsync()
    {
        if (_openFiles != null)
        {
            return _openFiles;
        }

        IUserDataStore store = await ((UserData)Data).UserStoreAsync();
        IPersistentData<OpenFiles> openFiles = await store.LoadOpenFilesAsync();
        return _openFiles = openFiles;
    }

    public async Task<IPersistentData<RecentFiles>> RecentFilesAsync()
    {
        if (_recentFiles != null)
        {
            return _recentFiles;
        }

        IUserDataStore store = await ((UserData)Data).UserStoreAsync();
        IPersistentData<RecentFiles> recentFiles = await store.LoadRecentFilesAsync();
        return _recentFiles = recentFiles;
    }

    /// <summary>
    /// Requires both the documents folder and at least one stored encrypted key pair.
    /// </summary>
    public bool Exists => OpenFilesDirectory.Exists && Data.EncryptedKeyPairs.Any();

    public async Task ChangeEmail(string email)
    {
        // A copy of the current key pair carrying the new email.
        var keyPair = new Gardavex.Sdk.Models.XfKeyPair(Credentials.KeyPair) { Email = email };
        Gardavex.Sdk.Models.XfEncryptedKeyPair encryptedKeyPair = await _transformFactory.Create(this, CancellationToken.None).EncryptKeyPairAsync(keyPair);

        // Single throws unless exactly one stored key matches the current key's full name.
        Gardavex.Sdk.Models.XfEncryptedKeyPair keyToRemove = Data.EncryptedKeyPairs.Single(key => key.FullName == Credentials.KeyPair.FullName);
        Gardavex.Sdk.Models.XfEncryptedKeyPair keyToAdd = encryptedKeyPair;

        // The old key keeps its file creation time, and the new key is stamped with the current
        // time.
        await (await ((UserData)Data).UserStoreAsync()).ReplaceSignInKeyAsync(
            new SignInKey(keyToRemove.Email, File.GetCreationTimeUtc(keyToRemove.FullName), keyToRemove.Data),
            new SignInKey(keyToAdd.Email, DateTimeOffset.UtcNow, keyToAdd.Data),
            email,
            email
        );
        // Looks up the stored key by the new email to learn its file name. Single throws unless
        // exactly one matches.
        Gardavex.Sdk.Models.XfEncryptedKeyPair encryptedKeyPairWithFileName = Data.EncryptedKeyPairs.Single(key => key.Email == email);

        var newKeyPair = new Gardavex.Sdk.Models.XfKeyPair(keyPair) { FullName = encryptedKeyPairWithFileName.FullName };
        // Credentials change only after the store replacement has succeeded.
        Credentials.KeyPair = newKeyPair;
    }
}
