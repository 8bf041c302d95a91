/*
 * Holds per-user data under the user's top directory. Sign-in key pairs and the private-keys path
 * come from EzUserFiles. Settings and license records come from a data store that is created on
 * first use and then reused; private keys are likewise created once, on first access.
 * RefreshLicenseAsync stores a non-empty license string, clears the expires-soon dont-show-again
 * flag, and then reloads the runtime license from .txt files.
 */
using System.Linq;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Data;
using Gardavex.Licensing.Abstractions;
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Models;

internal class UserData : IUserData
{
    private IUser _user;
    private ILicense _license;

    private readonly IPrivateKeysFactory _privateKeysFactory;
    private IPrivateKeys? _privateKeys;

    private readonly EzUserFiles _userFiles;
    private EzUserDataStoreFactory _userDataStoreFactory;
    private IUserDataStore? _userStore;

    public UserData(
        IUser user,
        ILicense license,
        IPrivateKeysFactory privateKeysFactory,
        EzUserDataStoreFactory userDataStoreFactory)
    {
        _user = user;
        _license = license;
        _privateKeysFactory = privateKeysFactory;
        _userDataStoreFactory = userDataStoreFactory;

        _userFiles = new(_user.TopDirectory);
        // TopDirectory is the settings subdirectory, not the user's top directory, and
        // RefreshLicenseAsync scans it for *.txt license candidates.
        TopDirectory = new EzUserFiles(_user.TopDirectory).UserSettingsDirectory;
    }

    public DirectoryInfo TopDirectory { get; }

    public async Task<IPersistentData<UserSettings>> SettingsAsync()
    {
        return await (await UserStoreAsync()).LoadSettingsAsync();
    }


    internal async Task<IUserDataStore> UserStoreAsync()
    {
        return _userStore ??= await _userDataStoreFactory.CreateAsync(_user.TopDirectory);
    }

    public IEnumerable<XfEncryptedKeyPair> EncryptedKeyPairs => _userFiles.GetSdkSignInKeys();


    public XfEncryptedKeyPair SaveEncryptedKeyPair(XfEncryptedKeyPair keyPair)
    {
        return _userFiles.SaveSdkSignInKey(keyPair);
    }

    public async Task RefreshLicenseAsync(string licenseString)
    {
        // Current DB contains possibly an old license at different location
        //
        if (0 < licenseString.Length)
        {
            // The edit is disposed at the end of the if block, before settings are opened.
            await using var edit = (await (await UserStoreAsync()).LoadLicenseAsync()).BeginEdit();
            edit.Value.Text = licenseString;
        }

        // Dont show information again is reset
        //
        await using (var settings = (await SettingsAsync()).BeginEdit())
        {
            // Only the ExpiresSoonInformation bit is cleared and the other parsed flags are kept;
            // the string is rewritten only when that bit was set.
            var flags = settings.Value.DontShowAgain.Parse();
            if (flags.HasFlag(DontShowAgain.ExpiresSoonInformation))
            {
                flags &= ~DontShowAgain.ExpiresSoonInformation;
                settings.Value.DontShowAgain = flags.Stringify();
            }
        }

        // Finally reload runtime license
        //
        await _license.LoadFromAsync(ModelServices
            .New<ILicenseCandidates>()
            .CandidatesFromFiles(TopDirectory.GetFiles("*.txt").Select(fi => fi.FullName)));
    }

    public IPrivateKeys PrivateKeys => _privateKeys ??= _privateKeysFactory.Create(_user, _userFiles.PrivateKeysPath);
}
