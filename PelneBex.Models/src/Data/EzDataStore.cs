/*
 * Reads the application settings from settings.json in the configuration directory, either
 * synchronously or asynchronously, and routes JSON load errors to the app context's exception log.
 * Both load paths wrap the result in persistent data whose save callback stamps the last write
 * time and writes the settings back to the same file. The store can also be reset by deleting its
 * top directory and then removing the parent directory if that leaves it empty.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using Gardavex.Licensing;
using Gardavex.Texts;

namespace PelneBex.Models.Data;

internal sealed class EzDataStore : IGardavexDataStore
{
    private readonly IEzAppContext appContext;
    private TimeProvider timeProvider;
    private IProtectedPayload protectedPayload;
    private EzUserDataStoreFactory userDataStoreFactory;

    public EzDataStore(
        IEzAppContext appContext,
        TimeProvider timeProvider,
        IProtectedPayload protectedPayload,
        EzUserDataStoreFactory userDataStoreFactory)
    {
        this.appContext = appContext;
        this.timeProvider = timeProvider;
        this.protectedPayload = protectedPayload;
        this.userDataStoreFactory = userDataStoreFactory;
    }

    private string ApplicationSettingsPath => Path.Combine(appContext.ConfigDirectory.FullName, "settings.json");

    public async Task<IPersistentData<ApplicationSettings>> OpenApplicationSettingsAsync()
    {
        // Load failures are not thrown here; they reach this callback, which logs them with the
        // file path.
        ApplicationSettings loaded = await JsonFile.LoadAsync<ApplicationSettings>(ApplicationSettingsPath, exception =>
        {
            LogJsonException(ApplicationSettingsPath, exception);
        });

        return ApplicationSettingsData(loaded);
    }

    public IPersistentData<ApplicationSettings> OpenApplicationSettings()
    {
        ApplicationSettings loaded = JsonFile.Load<ApplicationSettings>(ApplicationSettingsPath, exception =>
        {
            appContext.TryLogException(exception, "Failed to load JSON from " + ApplicationSettingsPath, out _);
        });

        return ApplicationSettingsData(loaded);
    }

    /// <summary>
    /// Both load methods share this wrapper, so settings saved from either are written the same
    /// way.
    /// </summary>
    private PersistentData<ApplicationSettings> ApplicationSettingsData(ApplicationSettings applicationSettings)
    {
        return new PersistentData<ApplicationSettings>(
            applicationSettings,
            async (ApplicationSettings settings) =>
            {
                // The timestamp is taken on each save just before writing, so the file records the
                // time of that save rather than of the load.
                settings.LastWriteUtc = timeProvider.GetUtcNow().UtcDateTime;

                return await JsonFile.WriteAsync(ApplicationSettingsPath, settings);
            });
    }

    public Task ResetStoreAsync()
    {
        if (appContext.TopDirectory.Exists)
        {
            // The recursive delete removes every file and subdirectory under the top directory,
            // not just the settings file.
            Directory.Delete(appContext.TopDirectory.FullName, recursive: true);

            DirectoryInfo? parent = appContext.TopDirectory.Parent;
            // The parent is removed only when nothing else is left in it, because a non-recursive
            // delete of a non-empty directory would throw.
            if (parent is not null && !parent.EnumerateFileSystemInfos().Any())
            {
                Directory.Delete(parent.FullName);
            }
        }

        // All deletion runs synchronously, so the returned task is already complete.
        return Task.CompletedTask;
    }

    private void LogJsonException(string path, Exception exception)
    {
        appContext.TryLogException(exception, "Failed to load JSON from " + path, out _);
    }
}
