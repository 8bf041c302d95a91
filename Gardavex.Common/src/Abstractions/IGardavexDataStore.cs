using Gardavex.Common.Models;

namespace Gardavex.Common.Abstractions;

/// <summary>
/// The application-wide store: the application settings, and the removal of the whole local store.
/// </summary>
public interface IGardavexDataStore
{
    Task<IPersistentData<ApplicationSettings>> OpenApplicationSettingsAsync();

    IPersistentData<ApplicationSettings> OpenApplicationSettings();

    Task ResetStoreAsync();
}
