/*
 * Creates user data stores that all share the factory's app context, time provider and payload
 * protection. Create needs a known user id, while CreateAsync first reads that id from the
 * settings file in the given directory.
 */
using System.IO;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Data;

internal sealed class EzUserDataStoreFactory
{
    public EzUserDataStoreFactory(
        IEzAppContext appContext,
        TimeProvider timeProvider,
        IProtectedPayload protectedPayload)
    {
        this.appContext = appContext;
        this.timeProvider = timeProvider;
        this.protectedPayload = protectedPayload;
    }

    public IUserDataStore Create(DirectoryInfo directory, UserId userId) =>
        new EzUserDataStore(new(directory), userId,
            timeProvider, protectedPayload, appContext);

    /// <summary>
    /// The user id comes from the Id in the settings JSON, and load errors are logged the same way
    /// the store logs them.
    /// </summary>
    public async Task<IUserDataStore> CreateAsync(DirectoryInfo directory)
    {
        var path = new EzUserFiles(directory).SettingsPath;
        var settings = await JsonFile.LoadAsync<UserSettings>(path, exception =>
        {
            appContext.TryLogException(
                exception,
                $"Failed to load JSON from {path}",
                out _);
        });
        return Create(directory, new UserId(settings.Id));
    }

    private IEzAppContext appContext;
    private TimeProvider timeProvider;
    private IProtectedPayload protectedPayload;
}
