using Gardavex.Sdk.Abstractions;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;

namespace PelneBex.Models.Operations;

/// <summary>
/// Signs a profile in: its key pair must decrypt with the password (through the tool), and no
/// other instance may hold the profile's sign-in.
/// </summary>
public class SignIn(IXfApiFactory apiFactory, ISystemGlobal systemGlobal)
{
    public async Task<SignInStatus> SignInAsync(IUsers users, int userIndex, string password)
    {
        var user = (await users.AllAsync())[userIndex];
        var keyPair = await apiFactory.Create().DecryptKeyPairAsync(password, user.Data.EncryptedKeyPairs);
        if (keyPair is null)
        {
            return SignInStatus.WrongPassword;
        }

        // The sign-in stays held by this instance until it exits.
        if (!await systemGlobal.AcquireSignInAsync(user))
        {
            return SignInStatus.AlreadySignedIn;
        }

        user.Credentials.KeyPair = keyPair;
        user.Credentials.Password = password;
        await users.SetCurrentAsync(user);
        return SignInStatus.Success;
    }

    public static string SignInMessage(SignInStatus status) => status switch
    {
        SignInStatus.WrongPassword => Texts.DialogValidationWrongPassword,
        SignInStatus.AlreadySignedIn => Texts.DialogValidationAlreadySignedIn,
        _ => string.Empty,
    };

    /// <summary>
    /// True when the only profile is already signed in by another instance.
    /// </summary>
    public async Task<bool> SingleProfileUserIsSignedIn(IUsers users)
    {
        var all = await users.AllAsync();
        return all.Count == 1 && await systemGlobal.IsUserAlreadySignedInAsync(all[0]);
    }
}
