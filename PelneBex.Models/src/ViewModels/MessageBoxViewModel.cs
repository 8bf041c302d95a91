/*
 * Backs a message box that can offer a "don't show again" checkbox, keeping the suppressed boxes
 * as combined DontShowAgain flags stored as a string in the current user's settings. On
 * activation, every checkbox change runs SaveDontShowAgainCommand, and every DontShowAgain change
 * recomputes whether the checkbox is offered. ShouldShow reads the same stored flags to decide
 * whether a box should appear.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class MessageBoxViewModel : ViewModelBase
{
    private readonly IUsers _users;
    private readonly IEzVersion _ezVersion;

    public MessageBoxViewModel(IUsers users, IEzVersion ezVersion)
    {
        _users = users;
        _ezVersion = ezVersion;
    }

    protected override Task<RxVoid> WhenActivatedAsync(
        Action<IDisposable> c
    )
    {
        // Null and false both become false, so an unset checkbox clears this box's flag.
        c(
            this.ObserveAny(nameof(DontShowAgainCheckBox))
                .Select(_ => DontShowAgainCheckBox == true)
                .InvokeCommand(SaveDontShowAgainCommand)
        );

        c(
            this
                .ObserveAny(nameof(DontShowAgain))
                .Subscribe(
                    _ =>
                    {
                        // The checkbox is offered for any value other than Never.
                        ShowDontShowAgain =
                            DontShowAgain != DontShowAgain.Never;
                    }
                )
        );
        return Task.FromResult(RxVoid.Default);
    }


    [ReactiveCommand]
    private async Task SaveDontShowAgain(bool isChecked)
    {
        // Never is the value for boxes that can't be suppressed, so nothing is stored for it.
        if (DontShowAgain == DontShowAgain.Never)
        {
            return;
        }

        IEditScope<UserSettings> scope = (
            await _users.Current.Data.SettingsAsync()
        ).BeginEdit();
        // The settings are changed inside the scope, so the new string is assigned before the
        // scope is disposed.
        await using (scope)
        {
            DontShowAgain value = scope.Value.DontShowAgain.Parse();
            if (isChecked)
            {
                // Only this box's bits change, and the other stored flags stay as they are: if A|B
                // is stored and this box is B, unchecking leaves A.
                value |= DontShowAgain;
            }
            else
            {
                value &= ~DontShowAgain;
            }

            scope.Value.DontShowAgain = value.Stringify();
        }
    }

    public async Task<bool> ShouldShow(DontShowAgain value)
    {
        if (value == DontShowAgain.Never)
        {
            // The message box should always be shown if 'Never' is requested
            return true;
        }

        IPersistentData<UserSettings> settings =
            await _users.Current.Data.SettingsAsync();
        DontShowAgain dontShowAgain = settings.Value.DontShowAgain.Parse();

        // The box stays hidden only if the stored flags hold every bit of value.
        return !dontShowAgain.HasFlag(value);
    }

    /// <summary>
    /// Signed-out users get an empty string in place of an email.
    /// </summary>
    public string EzTitle =>
        Texts.EzTitle(
            _ezVersion.Version,
            _users.IsSignedIn,
            _users.IsSignedIn ? _users.Current.Credentials.KeyPair.Email : string.Empty
        );

    public IEzVersion EzVersion => _ezVersion;

    [Reactive]
    public partial DontShowAgain DontShowAgain { get; set; }

    [Reactive]
    public partial bool? DontShowAgainCheckBox { get; set; }

    [Reactive]
    public partial bool? ShowDontShowAgain { get; private set; }
}
