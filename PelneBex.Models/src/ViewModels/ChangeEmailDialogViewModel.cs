/*
 * Backs a change-email dialog: activation loads the current user's email, and ChangeEmail stays
 * disabled until the new address is non-blank, differs from the current one and passes
 * IsEmailValid. It then updates the current user.
 */
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;

namespace PelneBex.Models.ViewModels;

public partial class ChangeEmailDialogViewModel : ViewModelBase
{
    IUsers users;

    public ChangeEmailDialogViewModel(IUsers users)
    {
        this.users = users;
        // The fields start empty rather than null, so the string checks in CanChangeEmail have a
        // defined value before activation.
        _currentEmail = string.Empty;
        _newEmail = string.Empty;
    }

    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        CurrentEmail = users.Current.Credentials.KeyPair.Email;
        return Task.FromResult(RxVoid.Default);
    }

    [Reactive] string _currentEmail;
    [Reactive] string _newEmail;

    [ReactiveCommand]
    void Cancel()
    {
    }

    [ReactiveCommand(CanExecute = nameof(CanChangeEmail))]
    async Task<bool> ChangeEmail()
    {
        // The null-forgiving operator relies on CanChangeEmail having already rejected a blank
        // NewEmail.
        await users.Current.ChangeEmail(NewEmail!);
        return true;
    }

    IObservable<bool> CanChangeEmail()
    {
        return this.ObserveAnySync(nameof(CurrentEmail), nameof(NewEmail)).Select(_ =>
            !string.IsNullOrWhiteSpace(CurrentEmail) &&
            !string.IsNullOrWhiteSpace(NewEmail) &&
            CurrentEmail != NewEmail &&
            NewEmail.IsEmailValid());
    }
}
