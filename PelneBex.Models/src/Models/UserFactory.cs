/*
 * Creates User objects for a given top directory. Each user gets the same cache, license, key
 * factory, transform factory and data store factory that this factory received, so every user
 * created here shares those instances.
 */
using PelneBex.Models.Abstractions;
using PelneBex.Models.Data;
using Gardavex.Licensing.Abstractions;

namespace PelneBex.Models.Models;

internal class UserFactory : IUserFactory
{
    private IOpenFilesCache _openFilesCache;
    private readonly ILicense _license;
    private readonly IPrivateKeysFactory _privateKeysFactory;
    private readonly TransformFactory _transformFactory;
    private readonly EzUserDataStoreFactory _userDataStoreFactory;

    public UserFactory(
        IOpenFilesCache openFilesCache,
        ILicense license,
        IPrivateKeysFactory privateKeysFactory,
        TransformFactory transformFactory,
        EzUserDataStoreFactory userDataStoreFactory)
    {
        _openFilesCache = openFilesCache;
        _license = license;
        _privateKeysFactory = privateKeysFactory;
        _transformFactory = transformFactory;
        _userDataStoreFactory = userDataStoreFactory;
    }

    /// <summary>
    /// Nothing is cached, so each call returns a new User, even for a directory passed before.
    /// </summary>
    public IUser Create(DirectoryInfo topDirectory)
        => new User(topDirectory, _openFilesCache, _license, _privateKeysFactory, _transformFactory, _userDataStoreFactory);
}
