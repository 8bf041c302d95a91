/*
 * Wraps the persisted application settings as a reactive object. Setting GlobalScaleFactor or
 * Culture writes through to the stored value and raises a change notification. RestartOnChanged
 * turns notifications for the chosen property names into a restart that saves the settings and
 * launches a new instance. Restarted and RestartTask let callers see whether the latest restart is
 * under way.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using Gardavex.Sdk.Abstractions;

namespace PelneBex.Models.Operations;

internal sealed class ObservableAppSettings(IPersistentData<ApplicationSettings> settings) : ReactiveObject
{
    public bool Restarted { get; private set; }
    public Task RestartTask { get; private set; } = Task.CompletedTask;

    public double GlobalScaleFactor
    {
        get => settings.Value.GlobalScaleFactor;
        set
        {
            // Changes under 0.01 are ignored, so going from 1.0 to 1.005 raises nothing, while
            // going from 1.0 to 1.25 is stored and notified.
            if (Math.Abs(value - settings.Value.GlobalScaleFactor) < 0.01)
                return;

            settings.Value.GlobalScaleFactor = value;
            this.RaisePropertyChanged();
        }
    }

    public string? Culture
    {
        set
        {
            if (value == settings.Value.Culture)
                return;

            settings.Value.Culture = value;
            this.RaisePropertyChanged();
        }
    }

    public IDisposable RestartOnChanged(IXfStart start, params string[] names)
    {
        return Changed
            .Where(p => names.Contains(p.PropertyName))
            .Subscribe(_ => RestartTask = RestartAsync(start));
    }

    private async Task RestartAsync(IXfStart start)
    {
        try
        {
            // Set before saving so callers can tell a restart is under way; a failed restart clears it.
            Restarted = true;
            await using var editableSettings = settings.BeginEdit();
            await editableSettings.SaveAsync().ConfigureAwait(false);
            Extensions.StartNewInstance(start.StartArgs(string.Empty));
        }
        catch (Exception)
        {
            Restarted = false;
        }
    }
}
