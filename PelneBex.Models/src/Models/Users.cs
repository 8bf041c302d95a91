/*
 * Manages local user profiles kept as subdirectories of the application's top directory, and
 * supplies reactive validation rules for email, password and confirmation fields. Users lists
 * profiles by scanning for subdirectories that have a settings directory, then orders them by
 * their settings' last write time. On the first listing, if this is the only running instance, it
 * renames directories to match disambiguated display names. Creating a user saves its encrypted
 * key pair and, for a new profile, assigns a local id taken from application settings. The
 * validation extensions recompute a rule whenever the relevant properties change and set or clear
 * errors in the model's validation context.
 */
using System.Net.Mail;
using System.Text.RegularExpressions;
using ReactiveUI.Primitives;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Data;
using Gardavex.Sdk.Models;
using Gardavex.Texts;

namespace PelneBex.Models.Models;

internal class Users(
    IEzAppContext appContext,
    IGardavexDataStore dataStore,
    IUserFactory userFactory,
    ISystemGlobal systemGlobal)
    : IUsers
{
    private IEzAppContext _appContext = appContext;
    private IGardavexDataStore _dataStore = dataStore;
    private IUserFactory _userFactory = userFactory;
    private ISystemGlobal _systemGlobal = systemGlobal;
    /// <summary>
    /// Null until the first listing; it becomes true only when this is the only running instance,
    /// and is reset to false after one rename pass, so the fixup runs at most once per Users
    /// object.
    /// </summary>
    private bool? _fixupDirectories;

    public async Task<IList<IUser>> AllAsync()
    {
        var directories = await GetUserDirectoriesAsync();
        return await UsersAsync(directories);
    }

    private async Task<IList<IUser>> UsersAsync(IList<DirectoryInfo> directories)
    {
        // Directories whose created user reports it does not exist are dropped before any settings
        // are loaded.
        var list = directories
            .Select(_userFactory.Create)
            .Where(u => u.Exists)
            .ToList();
        var withSettings = new List<(IUser User, UserSettings Settings)>();
        foreach (IUser user in list)
        {
            var settings = await user.Data.SettingsAsync();
            withSettings.Add((user, settings.Value));
        }

        var result = new List<IUser>();
        // Newest LastWriteUtc first, so the most recently written profile heads the list.
        result.AddRange(withSettings.OrderByDescending(t => t.Settings.LastWriteUtc).Select(t => t.User));
        return result;
    }

    private IUser? _currentUser;

    public IUser Current
    {
        get
        {
            if (_currentUser is null)
            {
                // Callers must call SetCurrentAsync first or check IsSignedIn.
                throw new InvalidOperationException("Internal error, attempt to get Current without being signed in.");
            }

            return _currentUser;
        }
    }

    public bool IsSignedIn => _currentUser is not null;

    public async Task SetCurrentAsync(IUser user)
    {
        _currentUser = user;
        await user.OpenFilesCache.SetUserAsync(user);
    }

    /// <summary>
    /// A null user means a new profile whose directory is derived from the email; an existing user
    /// only has its key pair replaced and returns early, keeping its settings and local id.
    /// </summary>
    public async Task CreateAsync(XfEncryptedKeyPair encryptedKeyPair, IUser? user)
    {
        var isNewUser = false;
        if (user is null)
        {
            isNewUser = true;
            var directory = GetNewUserDirectory(encryptedKeyPair.Email);
            user = _userFactory.Create(directory);
        }

        user.Data.SaveEncryptedKeyPair(encryptedKeyPair);
        if (!isNewUser)
        {
            return;
        }

        var settings = await user.Data.SettingsAsync();
        await using (var wtr = settings.BeginEdit())
        {
            // Reads and increments NextLocalUserId inside one application settings edit; for
            // example, a counter of 5 gives the new user id 5 and leaves 6 for the next user.
            await using (var appSettings = (await _dataStore.OpenApplicationSettingsAsync()).BeginEdit())
            {
                wtr.Value.LocalUserId = appSettings.Value.NextLocalUserId;
                appSettings.Value.NextLocalUserId++;
            }

            wtr.Value.UserDisplayName = encryptedKeyPair.Email;
        }

        // Only new profiles get their open files directory created here.
        user.OpenFilesDirectory.Create();
    }

    private async Task<List<DirectoryInfo>> GetUserDirectoriesAsync()
    {
        if (!_fixupDirectories.HasValue)
        {
            var isOnly = await _systemGlobal.IsOnlyInstanceRunningAsync();
            _fixupDirectories = isOnly;
        }

        if (_fixupDirectories == true)
        {
            // Builds the user list from the raw directory scan rather than calling this method
            // again, which would re-enter the fixup.
            await FixDisambiguatedDirectoryNamesAsync(await UsersAsync(GetUserDirectoriesInternal()));
            _fixupDirectories = false;
        }

        return GetUserDirectoriesInternal();
    }

    /// <summary>
    /// Appends " (n)" to the original name until the path does not exist: if "x" and "x (1)" exist,
    /// the result is "x (2)". A directory that does not exist is returned unchanged.
    /// </summary>
    private static DirectoryInfo FindUniqueDirectory(DirectoryInfo directory)
    {
        var name = directory.Name;
        var count = 0;
        while (directory.Exists)
        {
            var parent = directory.Parent!;
            directory = parent.Combine($"{name} ({++count})");
        }

        return directory;
    }

    private DirectoryInfo GetNewUserDirectory(string email)
    {
        var directory = _appContext.TopDirectory.Combine(email);
        directory = FindUniqueDirectory(directory);
        return directory;
    }

    private List<DirectoryInfo> GetUserDirectoriesInternal()
    {
        var directories = new List<DirectoryInfo>();
        // Refresh so that Exists reflects the disk now, not cached state.
        _appContext.TopDirectory.Refresh();
        if (_appContext.TopDirectory.Exists)
        {
            foreach (var directory in _appContext.TopDirectory.GetDirectories())
            {
                var files = new EzUserFiles(directory);
                // Only subdirectories with a settings directory count as users, and listing
                // creates each one's documents directory as a side effect.
                if (files.HasSettingsDirectory)
                {
                    files.DocumentsDirectory.Create();
                    directories.Add(directory);
                }
            }
        }

        return directories;
    }

    /// <summary>
    /// The names list is index-aligned with users. A directory is moved only when its name differs
    /// from the path-safe name, and the target is made unique so it never lands on an existing
    /// directory.
    /// </summary>
    private static async Task FixDisambiguatedDirectoryNamesAsync(IList<IUser> users)
    {
        var names = await users.DisambiguateDisplayNamesAsync();
        for (var i = 0; i < users.Count; ++i)
        {
            var user = users[i];
            var name = names[i].SafePathName();
            if (user.TopDirectory.Exists && user.TopDirectory.Name != name)
            {
                var newUserDirectory = user.TopDirectory.Parent!.Combine(name);
                newUserDirectory = FindUniqueDirectory(newUserDirectory);
                user.TopDirectory.MoveTo(newUserDirectory.FullName);
            }
        }
    }
}

internal static partial class ValidationHelperExtensions
{
    public static IDisposable EmailValidation(this IEmailValidationModel target)
    {
        // The email rule also watches the password fields and ValidationEnabled, because its
        // result depends on them.
        var source = target.ObserveAnySync(nameof(IEmailValidationModel.UserEmail),
            nameof(IPasswordValidationModel.Password), nameof(IPasswordValidationModel.Confirmation),
            nameof(IPasswordValidationModel.ValidationEnabled));
        return target.ValidationRule(nameof(IEmailValidationModel.UserEmail),
            source.Select(_ => EmailValidationRule(target.UserEmail, target.Password, target.Confirmation, target.ValidationEnabled)),
            Gardavex.Texts.Texts.DialogValidationInvalidEmail);
    }

    public static bool IsEmailValid(this IEmailValidationModel target) => target.UserEmail.IsEmailValid();

    public static IDisposable PasswordValidation(this IPasswordValidationModel target)
    {
        var source = target.ObserveAnySync(nameof(IPasswordValidationModel.Password),
            nameof(IPasswordValidationModel.Confirmation), nameof(IPasswordValidationModel.ValidationEnabled));
        return target.ValidationRule(nameof(IPasswordValidationModel.Password),
            source.Select(_ => PasswordValidationRule(target.Password, target.Confirmation, target.ValidationEnabled)),
            Gardavex.Texts.Texts.DialogValidationPasswordRequired);
    }

    public static IDisposable ConfirmationValidation(this IPasswordValidationModel target)
    {
        var source = target.ObserveAnySync(nameof(IPasswordValidationModel.Password),
            nameof(IPasswordValidationModel.Confirmation), nameof(IPasswordValidationModel.ValidationEnabled));
        return target.ValidationRule(nameof(IPasswordValidationModel.Confirmation),
            source.Select(_ => ConfirmationValidationRule(target.Password, target.Confirmation, target.ValidationEnabled)),
            Gardavex.Texts.Texts.DialogValidationConfirmPassword);
    }

    /// <summary>
    /// Needs a non-empty password equal to the confirmation, whatever ValidationEnabled is.
    /// </summary>
    public static bool IsConfirmationValid(this IPasswordValidationModel target)
    {
        return target.Password.Length > 0 && target.Password == target.Confirmation;
    }

    private static bool EmailValidationRule(string userEmail, string password, string confirmation, bool validationEnabled)
    {
        // Any email passes while validation is off or both password fields are empty; the email is
        // checked only once a password field has text.
        var result = !validationEnabled ||
                     (password.Length == 0 && confirmation.Length == 0) ||
                     userEmail.IsEmailValid();
        return result;
    }

    public static bool IsEmailValid(this string value)
    {
        // Both the regex and MailAddress.TryCreate must accept the value; an empty string fails at
        // once.
        var result = value.Length > 0 && RealWorldEmailRegEx().IsMatch(value) &&
                     MailAddress.TryCreate(value, out var dummy);
        return result;
    }

    private static bool PasswordValidationRule(string password, string confirmation, bool validationEnabled)
    {
        // With validation on, this fails only when the confirmation has text but the password is
        // empty.
        var result = !validationEnabled ||
                     (password.Length == 0 && confirmation.Length == 0) ||
                     password.Length > 0;
        return result;
    }

    private static bool ConfirmationValidationRule(string password, string confirmation, bool validationEnabled)
    {
        // With validation on and either field non-empty, this fails when the password is empty or
        // differs from the confirmation.
        var result = !validationEnabled ||
                     (password.Length == 0 && confirmation.Length == 0) ||
                     IsConfirmationValid(password, confirmation);
        return result;
    }

#pragma warning disable SA1503 // Braces must not be omitted
    private static bool IsConfirmationValid(string password, string confirmation)
    {
        return password.Length > 0 && password == confirmation;
    }
#pragma warning restore SA1503 // Braces must not be omitted

    public static IDisposable ValidationRule(
        this IValidatableViewModel model,
        string propertyName,
        IObservable<bool> observable,
        string message)
    {
        ArgumentNullException.ThrowIfNull(model, nameof(model));
        ArgumentNullException.ThrowIfNull(observable, nameof(observable));
        // Each false emission sets the error for the property and each true clears it. Disposing
        // the returned subscription stops further updates.
        return observable.Subscribe(ok =>
        {
            if (!ok)
            {
                model.ValidationContext.SetError(propertyName, message);
            }
            else
            {
                model.ValidationContext.ClearError(propertyName, message);
            }
        });
    }

    /// <summary>
    /// Local and domain parts allow letters, digits and &amp;+-_ in dot-separated segments, and the
    /// domain must contain at least one dot.
    /// </summary>
    [GeneratedRegex("^[a-zA-Z\\d&\\+\\-_]+(\\.[a-zA-Z\\d&\\+\\-_]+)*@[a-zA-Z\\d&\\+\\-_]+(\\.[a-zA-Z\\d&\\+\\-_]+)+$", RegexOptions.Compiled)]
    private static partial Regex RealWorldEmailRegEx();
}
