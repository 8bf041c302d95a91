/*
 * Splits a secret into SLIP-39 shares and saves the share set as an encrypted JSON file. The
 * secret is either the current user's sign-in password or a typed secret. Activation wires two
 * subscriptions: one keeps the masking character in step with the show/hide toggle, the other
 * keeps the share counts valid. SaveAs gets its target path from the view through
 * SaveAsInteraction, so a handler must be registered before the command runs.
 */
namespace PelneBex.Models.ViewModels;

using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Concurrency;
using ReactiveUI.Primitives.Disposables;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models.XfSlip39;
using Gardavex.Texts;

/// <summary>
/// SLIP-39 shares dialog.
/// </summary>
public partial class Slip39CreateSharesDialogViewModel : ViewModelBase
{
#pragma warning disable IDE1006 // Naming Styles
    readonly IXfApiFactory xfApiFactory;
    readonly IUsers users;
    readonly IFileShellOpen fileShellOpen;

    /// <summary>
    /// When true, SaveAs splits the signed-in user's password and ignores AnySecret.
    /// </summary>
    [Reactive] bool? shareSignInPassword = true;
    [Reactive] string anySecret = string.Empty;
    [Reactive] int totalShares = 5;
    [Reactive] int requiredShares = 3;
    [Reactive] string maskingChar = "●";
    [Reactive] bool? showingSecret;
#pragma warning restore IDE1006 // Naming Styles

    /// <summary>
    /// Initializes a new instance of the <see cref="Slip39CreateSharesDialogViewModel" /> class.
    /// </summary>
    /// <param name="xfApiFactory">The xf-api factory.</param>
    /// <param name="users">The users.</param>
    /// <param name="fileShellOpen">The file shell open.</param>
    public Slip39CreateSharesDialogViewModel(IXfApiFactory xfApiFactory, IUsers users, IFileShellOpen fileShellOpen)
    {
        this.xfApiFactory = xfApiFactory;
        this.users = users;
        this.fileShellOpen = fileShellOpen;
    }

    /// <inheritdoc/>
    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        c(this.ObserveAny(nameof(this.ShowingSecret)).Subscribe(_ =>
        {
            this.MaskingChar = this.ShowingSecret.GetValueOrDefault() ? string.Empty : "●";
        }));
        // Keeps both counts at least 2 and the required count no higher than the total; for
        // example, total 5 and required 3, then total set to 1, becomes total 2 and required 2.
        c(this.ObserveAny(nameof(this.TotalShares), nameof(this.RequiredShares)).Subscribe(_ =>
        {
            if (this.TotalShares < 2)
            {
                this.TotalShares = 2;
            }

            if (this.RequiredShares < 2)
            {
                this.RequiredShares = 2;
            }

            if (this.TotalShares < this.RequiredShares)
            {
                this.RequiredShares = this.TotalShares;
            }
        }));

        return Task.FromResult(RxVoid.Default);
    }

    /// <summary>
    /// Relies on a signed-in user; the null-forgiving operator only silences the compiler warning.
    /// </summary>
    private IUser User => this.users.Current!;

    [ReactiveCommand]
    private void Help()
    {
        this.fileShellOpen.Open(new Uri(Texts.GardavexHelpUrl("#sss")));
    }

    [ReactiveCommand]
    private bool? ShowHideSecret()
    {
        // A null state counts as hidden, so the first toggle shows the secret.
        this.ShowingSecret = !this.ShowingSecret.GetValueOrDefault();
        return this.ShowingSecret;
    }

    [ReactiveCommand]
    private async Task<Models.Slip39> SaveAs()
    {

        var x = Extensions.Create(this.xfApiFactory);
        var secret = this.ShareSignInPassword!.GetValueOrDefault() ? this.User.Credentials.Password : this.AnySecret;
        // The split runs before the user picks a file.
        var shareSet = await x.Slip39SplitAsync(secret, this.TotalShares, this.RequiredShares);
        var suggestedFileName = $"{(this.ShareSignInPassword!.GetValueOrDefault() ? this.User.Credentials.KeyPair.Email : "secret-shares")}.sss.json";
        var fileName = await this.SaveAsInteraction.Handle(StorageSelectionOptions.SaveAs(Texts.ButtonSaveAs, suggestedFileName.ToEncryptedName(string.Empty), true));
        // An empty or null path means the user cancelled, so nothing is written and null is
        // returned.
        if (string.IsNullOrEmpty(fileName))
        {
            return null!;
        }

        var result = Models.Slip39.FromXfSlip39(shareSet);
        var jsonEncodedText = JsonSerializer.Serialize(result, typeof(Models.Slip39), SourceGenerationContext.Relaxed);
        var buffer = Encoding.UTF8.GetBytes(jsonEncodedText);
        var destination = new FileInfo(fileName);
        // Creates the target folder if it is missing so the encrypted write does not fail on a new
        // path.
        destination.Directory!.Create();

        var xfCredentials = await this.User.EncryptionXfCredentialsAsync();
        await x.EncryptFileAsync(xfCredentials, suggestedFileName, buffer, fileName);

        // Subscribers receive the unencrypted share model.
        return result;
    }

    [ReactiveCommand]
    private void Cancel()
    {
    }

    /// <summary>
    /// Gets the save as interaction.
    /// </summary>
    /// <value>The save as interaction.</value>
    public Interaction<StorageSelectionOptions, string> SaveAsInteraction { get; } = new();
}
