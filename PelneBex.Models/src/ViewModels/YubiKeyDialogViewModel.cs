/*
 * Edits the signed-in user's YubiKey settings through a device protection object that is created
 * on each activation and kept in a field, so both commands need the dialog to be activated first.
 * That object is built with a callback that relays device prompts to YubiKeyInteraction on the UI
 * thread. CheckYubiKey reads the stored configuration and then asks the device for support,
 * connection and notes. EnableDisableYubiKey relies on IsYubiKeyConfigured from the latest check:
 * it either clears the stored keys, or protects the current password on the device and stores the
 * result as the only key.
 */
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.StringProtection;

namespace PelneBex.Models.ViewModels;

/// <summary>
/// Enables or disables YubiKey sign-in for the signed-in user: enabling protects the password with a
/// PIV key on the device and stores it in the user's settings, which the sign-in dialog reads.
/// </summary>
public partial class YubiKeyDialogViewModel : ViewModelBase
{
    private readonly IYubiKeyPivProtectionFactory protectionFactory;
    private readonly IUsers users;
    private readonly IUIThread uIThread;
    /// <summary>
    /// Stays null until WhenActivatedAsync sets it; until then both commands throw
    /// InvalidOperationException.
    /// </summary>
    private IStringProtection? protection;

    public YubiKeyDialogViewModel(IYubiKeyPivProtectionFactory protectionFactory, IUsers users, IUIThread uIThread, IFileShellOpen fileShellOpen)
    {
        this.protectionFactory = protectionFactory;
        this.users = users;
        this.uIThread = uIThread;
        this.ShowProgressSplashInteraction = new Interaction<string, Task>();
        this.CloseProgressSplashInteraction = new Interaction<RxVoid, RxVoid>();
        this.YubiKeyInteraction = new Interaction<ProtectionCallbackReason, string>();
        this.YubiKeyHelp = ReactiveCommand.Create(() => fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl())));
        this.YubiKeyIsEnabled = true;
        this.ModeSecure = true;
    }

    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        // The protection object is handed to c, so it is disposed when the dialog deactivates.
        var current = this.protectionFactory.Create(this.SyncOverAsyncInteractionCallbackWrapper);
        this.protection = current;
        c(current);
        // A device that was seen and then lost closes the dialog.
        c(current.ObserveAny(nameof(IStringProtection.CurrentScope)).Subscribe(_ =>
        {
            // IsYubiKeyConnected is set only by CheckYubiKey, so a disconnect is noticed only
            // after a check has found a device.
            if (this.IsYubiKeyConnected == true && string.IsNullOrEmpty(current.CurrentScope))
            {
                this.WasDisconnected = true;
            }
        }));
        return Task.FromResult(RxVoid.Default);
    }

    /// <summary>
    /// The device callback blocks a pool thread until the user answers on the UI thread, so device
    /// work never runs on the UI thread.
    /// </summary>
    private string SyncOverAsyncInteractionCallbackWrapper(ProtectionCallbackReason reason) =>
        Task.Run(async () => await this.uIThread.Invoke(async () => await this.YubiKeyInteraction.Handle(reason))).Result;

    [Reactive] public partial bool? YubiKeyIsEnabled { get; private set; }

    [Reactive] public partial bool? IsYubiKeyConfigured { get; private set; }

    [Reactive] public partial bool? IsYubiKeyConnected { get; private set; }

    [Reactive] public partial bool? IsYubiKeySupported { get; private set; }

    [Reactive] public partial bool? WasDisconnected { get; private set; }

    [Reactive] public partial bool? ModeSecure { get; set; }

    [Reactive] public partial bool? ModeTouch { get; set; }

    [Reactive] public partial bool? ModeOpen { get; set; }

    [Reactive] public partial string? Notes { get; private set; }

    [Reactive] public partial string? YubiKeyError { get; private set; }

    public ReactiveCommand<RxVoid, RxVoid> YubiKeyHelp { get; }

    public Interaction<string, Task> ShowProgressSplashInteraction { get; }

    public Interaction<RxVoid, RxVoid> CloseProgressSplashInteraction { get; }

    public Interaction<ProtectionCallbackReason, string> YubiKeyInteraction { get; }

    /// <summary>
    /// ModeSecure is not read here. ModeOpen wins when it is true, ModeTouch comes next, and
    /// PinTouch is used whenever neither of them is true.
    /// </summary>
    private ProtectionMode SelectedMode =>
        this.ModeOpen == true ? ProtectionMode.Open : this.ModeTouch == true ? ProtectionMode.Touch : ProtectionMode.PinTouch;

    [ReactiveCommand]
    private async Task CheckYubiKey()
    {
        var current = this.protection ?? throw new InvalidOperationException("Not activated.");
        this.YubiKeyError = string.Empty;
        var settings = (await this.users.Current!.Data.SettingsAsync()).Value;
        // This flag decides which branch EnableDisableYubiKey takes.
        this.IsYubiKeyConfigured = settings.YubiKeyConfiguration.Keys.Any(k => k.IsFullyConfigured());
        // A plain local copy is taken so that the pool-thread work below does not read a view
        // model property.
        var configured = this.IsYubiKeyConfigured == true;
        // The device calls may invoke the blocking callback. On the UI thread it would wait for
        // the UI thread itself, so the calls run inside Task.Run.
        var (supported, connected, notes) = await this.BeBusyAsync(() => Task.Run(async () =>
        {
            var isSupported = await current.IsSupportedAsync();
            // The connection is judged only after ReadyAsync: a non-empty CurrentScope means a
            // device is present.
            await current.ReadyAsync();
            var isConnected = !string.IsNullOrEmpty(current.CurrentScope);
            return (isSupported, isConnected, await current.NotesAsync(configured, null));
        }));
        this.IsYubiKeySupported = supported;
        this.IsYubiKeyConnected = connected;
        this.Notes = notes;
    }

    /// <summary>
    /// True when the configuration changed: disabling forgets the stored keys; enabling protects the
    /// password in a slot for the selected mode and stores it.
    /// </summary>
    [ReactiveCommand]
    private async Task<bool> EnableDisableYubiKey()
    {
        var current = this.protection ?? throw new InvalidOperationException("Not activated.");
        var user = this.users.Current!;
        var settings = await user.Data.SettingsAsync();
        // IsYubiKeyConfigured is not changed here. It is refreshed only by CheckYubiKey.
        if (this.IsYubiKeyConfigured == true)
        {
            await using (var edit = settings.BeginEdit())
            {
                edit.Value.YubiKeyConfiguration.Keys.Clear();
            }

            return true;
        }

        var mode = this.SelectedMode;
        // The password is read before the work moves to a pool thread.
        var password = user.Credentials.Password;
        YubiKeyData? key;
        try
        {
            key = await this.BeBusyAsync(() => Task.Run(async () =>
            {
                var parameters = await current.ConnectAsync(mode);
                // A missing or empty Purpose means no slot was given. The null result is then
                // reported as a device that is not connected.
                if (parameters?.Purpose is not { Length: > 0 } slot)
                {
                    return null;
                }

                var encryptedPassword = await current.ProtectAsync(slot, password);
                // An empty protected password also gives null. The Scope is stored as the serial
                // number, or as an empty string when it is missing.
                return encryptedPassword.Length == 0 ? null : new YubiKeyData { SerialNumber = parameters.Scope ?? string.Empty, Slot = slot, EncryptedPassword = encryptedPassword, Mode = mode };
            }));
        }
        catch (Exception exception) when (!exception.IsFatalException())
        {
            // Non-fatal device errors are shown to the user, and fatal ones propagate.
            this.YubiKeyError = exception.Message;
            return false;
        }

        if (key is null)
        {
            this.YubiKeyError = Texts.DialogYubiKeyNotConnected;
            return false;
        }

        await using (var edit = settings.BeginEdit())
        {
            // The new key replaces the whole list, so any earlier entries are dropped.
            edit.Value.YubiKeyConfiguration.Keys = [key];
        }

        return true;
    }

    /// <summary>
    /// It does nothing itself; a view can subscribe to its execution as the signal to close.
    /// </summary>
    [ReactiveCommand]
    private void Cancel()
    {
    }
}
