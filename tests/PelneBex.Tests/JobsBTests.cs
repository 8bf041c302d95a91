/*
 * Runs the file jobs against one user who is created and signed in once by SignInAsync, the first
 * time any test awaits User.Value. That call also points the data, home and temp folders at a new
 * temporary folder and puts a shell script named xdg-open first on PATH, so every test must await
 * it before using _top, Folder or Transform. Each test makes its own subfolder with Folder and
 * encrypts through EncryptedAsync. It checks results by decrypting directly through the SDK with
 * DecryptAsync, which needs only a password. Gated commands are first run through RefusedAsync to
 * count the not-free prompts, and then the method behind the check is called. Until polls for
 * effects that arrive later, such as the viewer closing.
 */
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using Gardavex.Common.Models;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using PelneBex.Models;
using PelneBex.Models.Abstractions;
using PelneBex.Models.Models;
using PelneBex.Models.Operations;
using PelneBex.Models.ViewModels;
using ReactiveUI;
using ReactiveUI.Primitives;
using Xunit;

namespace PelneBex.Tests;

/// <summary>
/// Jobs B1-B11 (files) through MainWindowViewModel and Transform as Program.BuildServiceProvider
/// registers them, with the stand-in tool, a signed-in user without a licence, and a stand-in
/// viewer on PATH as xdg-open that adds a line to the file it is given and closes.
/// Gated jobs are refused first; their tests then call what the command calls behind the check.
/// </summary>
public class JobsBTests
{
    /// <summary>
    /// Password is the created user's sign-in password, so DecryptAsync with it opens anything
    /// encrypted with that user's credentials. Edit is the text the xdg-open script appends, which
    /// the B6 tests look for at the end of the opened copy.
    /// </summary>
    private const string Password = "bea's sign-in words", Edit = "edited in the viewer\n";

    /// <summary>
    /// Lazy&lt;T&gt; runs SignInAsync only once, and concurrent tests all await the same task. If
    /// sign-in fails, the faulted task is kept, so every later test fails too.
    /// </summary>
    private static readonly Lazy<Task<IUser>> User = new(SignInAsync);

    /// <summary>
    /// Stays null until SignInAsync runs, which is why Folder and B11 only work after User.Value
    /// has been awaited.
    /// </summary>
    private static DirectoryInfo _top = null!;

    private static async Task<IUser> SignInAsync()
    {
        // Each run gets a fresh folder for user data, so accounts and settings from an earlier run
        // or from the real profile are not seen.
        _top = Directory.CreateTempSubdirectory("pelnebex-jobs-b-");
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _top.FullName);
        Environment.SetEnvironmentVariable("HOME", _top.FullName);
        // The single-instance and signed-in sockets go here, away from other runs of the program.
        Environment.SetEnvironmentVariable("TMPDIR", _top.FullName);
        // The script appends Edit to the file passed as its first argument and exits, as a viewer
        // that edits and closes would. The mode gives the owner read, write and execute and gives
        // everyone else read and execute, so the script can be run; bin is put ahead of the
        // existing PATH so this script is found first.
        var bin = _top.CreateSubdirectory("bin").FullName;
        File.WriteAllText(Path.Combine(bin, "xdg-open"), $"#!/bin/sh\nprintf '{Edit}' >> \"$1\"\n");
        File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), (UnixFileMode)0b111_101_101);
        Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        // The services are built only after the environment variables are set.
        Program.BuildServiceProvider();
        ModelServices.New<Cultures>().SetBestCurrent(string.Empty);

        // The create-user dialog model is scoped and disposed before sign-in.
        await using (var scope = ModelServices.Scope())
        {
            var create = ModelServices.Scoped<CreateUserDialogViewModel>(scope);
            (create.FirstTime, create.UserEmail, create.Password, create.Confirmation) = (true, "bea@example.com", Password, Password);
            Assert.True(await create.CreateCommand.Execute().ToTask());
        }

        var users = ModelServices.New<IUsers>();
        // Signs in the user at index 0 with the same password; users.Current is the signed-in user
        // that every test uses.
        Assert.Equal(SignInStatus.Success, await ModelServices.New<SignIn>().SignInAsync(users, 0, Password));
        return users.Current!;
    }

    /// <summary>
    /// Tests register handlers through one use of Vm and run commands through another, so they rely
    /// on ModelServices.New handing back a view model whose interactions are shared.
    /// </summary>
    private static MainWindowViewModel Vm => ModelServices.New<MainWindowViewModel>();

    /// <summary>
    /// Each call builds a Transform for the given user with no cancellation.
    /// </summary>
    private static ITransform Transform(IUser user) => ModelServices.New<TransformFactory>().Create(user, CancellationToken.None);

    /// <summary>
    /// A new folder holding the named files, each with its name as text ("" for names starting with "empty").
    /// </summary>
    private static string Folder(string name, params string[] files)
    {
        // Names may contain '/', as in "sub/deep.txt", so each file's parent folder is created
        // first. Each file's text is its relative name, and B5 relies on this when it reads
        // "sub/theirs.txt" back after decrypting.
        var folder = _top.CreateSubdirectory(name).FullName;
        foreach (var file in files)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file))!);
            File.WriteAllText(Path.Combine(folder, file), file.StartsWith("empty") ? string.Empty : file);
        }

        return folder;
    }

    /// <summary>
    /// The returned path is worked out with ToEncryptedName and is not read from disk. For example,
    /// "my notes.txt" gives "my notes-txt.axx". When the tool instead picks a numbered name because
    /// that one is taken, the path still points at the earlier file.
    /// </summary>
    private static async Task<string> EncryptedAsync(XfCredentials credentials, string folder, string name)
    {
        await Vm.DoEncryptAsync(credentials, [Path.Combine(folder, name)], true, string.Empty);
        return Path.Combine(folder, name.ToEncryptedName(string.Empty));
    }

    /// <summary>
    /// Uses only the given password, without the user's keys, so a null result means that password
    /// cannot open the file.
    /// </summary>
    private static async Task<string?> DecryptAsync(string password, string file)
    {
        var credentials = new XfCredentials();
        credentials.AddPassword(password);
        var bytes = await ModelServices.New<IXfApiFactory>().Create().DecryptFileAsync(credentials, file);
        return bytes is null ? null : Encoding.UTF8.GetString(bytes);
    }

    /// <summary>
    /// Polls up to 200 times at 25 ms, so about five seconds, and then asserts, so a condition that
    /// never comes true fails the test.
    /// </summary>
    private static async Task Until(Func<bool> done)
    {
        for (var i = 0; i < 200 && !done(); i++)
        {
            await Task.Delay(25);
        }

        Assert.True(done());
    }

    /// <summary>
    /// The handler is disposed when the method returns. A result of 1 means the command stopped at
    /// the licence check once.
    /// </summary>
    private static async Task<int> RefusedAsync(ReactiveCommand<RxVoid, RxVoid> command)
    {
        var notFree = 0;
        using var _ = Vm.FeatureNotFreeInteraction.RegisterHandler(c => { notFree++; c.SetOutput(RxVoid.Default); });
        await command.Execute().ToTask();
        return notFree;
    }

    [Fact]
    public async Task B1_DroppedFilesAreEncryptedInPlaceAfterTheZeroLengthQuestion()
    {
        await User.Value;
        var folder = Folder("b1", "my notes.txt", "sub/deep.txt", "empty.txt");
        string[] zero = [];
        // Records which files the zero-length question names and answers yes, so the empty file is
        // encrypted as well.
        using var _ = Vm.ZeroLengthWarningInteraction.RegisterHandler(c => { zero = c.Input; c.SetOutput(true); });

        await Vm.EncryptDecryptFilesCommand.Execute([folder]).ToTask();

        // Only the empty file is named. The dropped folder is searched recursively, and
        // "sub/deep.txt" is encrypted in its own folder.
        Assert.Equal([Path.Combine(folder, "empty.txt")], zero);
        Assert.Equal(["deep-txt.axx"], Directory.GetFiles(Path.Combine(folder, "sub")).Select(Path.GetFileName));
        Assert.Equal(["empty-txt.axx", "my notes-txt.axx"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        // FilesDone counts all three files, including the empty one.
        Assert.Equal(3, Vm.FilesDone);
        Assert.Equal(1, await RefusedAsync(Vm.FileEncryptCommand));
    }

    [Fact]
    public async Task B2_EncryptFolderEncryptsEveryPlainFileBehindTheCheck()
    {
        var user = await User.Value;
        var folder = Folder("b2", "a.txt", "with space/b c.txt", "done.txt");
        // done.txt is encrypted beforehand. Its bytes are compared at the end to show that
        // NotEncrypted keeps files that are already encrypted out of the second pass.
        var done = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "done.txt");
        var before = File.ReadAllBytes(done);
        Assert.Equal(1, await RefusedAsync(Vm.EncryptFolderCommand));

        // Behind the check: the folder's plain files, encrypted in place.
        await Vm.DoEncryptAsync(await user.EncryptionXfCredentialsAsync(), folder.RecurseFolder().NotEncrypted(), true, string.Empty);

        Assert.All(folder.RecurseFolder(), f => Assert.True(f.IsEncrypted()));
        // Three files: a.txt, "b c.txt" from the subfolder, and done.txt; none of them is left in
        // plain form or duplicated.
        Assert.Equal(3, folder.RecurseFolder().Length);
        Assert.Equal(before, File.ReadAllBytes(done));
    }

    [Fact]
    public async Task B3_EncryptCopyLeavesTheOriginalsAndCopiesIntoTheFolder()
    {
        await User.Value;
        var folder = Folder("b3", "one.txt", "two words.txt");
        // The copies go to a subfolder, and Directory.GetFiles(folder) lists only the top level,
        // so the check below sees just the untouched originals.
        var to = Directory.CreateDirectory(Path.Combine(folder, "copies")).FullName;
        using var a = Vm.SelectFilesInteraction.RegisterHandler(c => c.SetOutput([Path.Combine(folder, "one.txt"), Path.Combine(folder, "two words.txt")]));
        using var b = Vm.SelectDestinationFolderInteraction.RegisterHandler(c => c.SetOutput([to]));

        await Vm.EncryptCopyCommand.Execute().ToTask();

        Assert.Equal(["one.txt", "two words.txt"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal("two words.txt", await DecryptAsync(Password, Path.Combine(to, "two words-txt.axx")));
    }

    [Fact]
    public async Task B4_CopyForSomeoneOpensWithTheSharingPassword()
    {
        var user = await User.Value;
        var folder = Folder("b4", "for ann.txt");
        using var a = Vm.SelectFilesInteraction.RegisterHandler(c => c.SetOutput([Path.Combine(folder, "for ann.txt")]));
        using var b = Vm.SelectDestinationFolderInteraction.RegisterHandler(c => c.SetOutput([folder]));
        // The recipient's credentials come from a share password that is not saved (false).
        using var d = Vm.EncryptCopyForInteraction.RegisterHandler(async c => c.SetOutput(await user.UseExtraSharingPasswordAsync("ann's share", false)));

        await Vm.EncryptCopyForCommand.Execute().ToTask();

        var copy = Path.Combine(folder, "for ann-txt.axx");
        Assert.Equal("for ann.txt", await DecryptAsync("ann's share", copy));
        // The sign-in password also opens the copy, so the copy is encrypted for the user as well
        // as for the share password.
        Assert.Equal("for ann.txt", await DecryptAsync(Password, copy));
        Assert.Null(await DecryptAsync("not the share", copy));
    }

    [Fact]
    public async Task B5_DecryptAsksForAnUnknownPasswordAndRetriesOnlyTheFailedFiles()
    {
        var user = await User.Value;
        var folder = Folder("b5", "mine.txt", "also mine.txt", "sub/theirs.txt");
        var mine = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "mine.txt");
        var alsoMine = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "also mine.txt");
        var other = new XfCredentials();
        other.AddPassword("their password");
        var theirs = await EncryptedAsync(other, Path.Combine(folder, "sub"), "theirs.txt");
        var asked = new List<string>();
        using var a = Vm.SelectFilesInteraction.RegisterHandler(c => c.SetOutput([mine, alsoMine, theirs]));
        // The handler is asked once per round of failed files. The first guess is wrong, so a
        // second prompt is expected, and the second guess opens theirs.txt.
        using var b = Vm.AddPasswordInteraction.RegisterHandler(async c =>
        {
            // As the add-password dialog does with what the user types: a wrong guess, then the right one.
            asked.Add(c.Input);
            await using var scope = ModelServices.Scope();
            var dialog = ModelServices.Scoped<AddPasswordDialogViewModel>(scope);
            dialog.Password = asked.Count == 1 ? "a wrong guess" : "their password";
            c.SetOutput(await dialog.AddPasswordCommand.Execute().ToTask());
        });

        await Vm.SelectFilesAndDecryptCommand.Execute().ToTask();

        Assert.Equal(2, asked.Count);
        // Both prompts name theirs.txt, and the first does not name mine.txt, so files already
        // decrypted in the first pass are not retried.
        Assert.All(asked, m => Assert.Contains(theirs, m));
        Assert.DoesNotContain(mine, asked[0]);
        Assert.Equal("mine.txt", File.ReadAllText(Path.Combine(folder, "mine.txt")));
        Assert.Equal("sub/theirs.txt", File.ReadAllText(Path.Combine(folder, "sub", "theirs.txt")));
        Assert.False(File.Exists(mine) || File.Exists(alsoMine) || File.Exists(theirs));
        // The status counts the files decrypted over both passes, not only the retried one.
        Assert.Equal(3, Vm.FilesDone);
        Assert.Equal(1, await RefusedAsync(Vm.DecryptFolderCommand));
    }

    [Fact]
    public async Task B6_OpenedFileEditedInTheViewerIsEncryptedBackForTheSameRecipients()
    {
        var user = await User.Value;
        var folder = Folder("b6", "open me.txt");
        // The file is encrypted for both a share password and the user, so that re-encrypting
        // after the edit can be checked against the share password.
        var credentials = await user.UseExtraSharingPasswordAsync("b6 share", false);
        credentials.Add(await user.EncryptionXfCredentialsAsync());
        var encrypted = await EncryptedAsync(credentials, folder, "open me.txt");
        Assert.Equal(1, await RefusedAsync(Vm.OpenEncryptedFileCommand));

        // Behind the check: what Open runs; the viewer adds a line and closes, then Close all.
        var opened = await Transform(user).DecryptAndOpenAsync(await user.DecryptionXfCredentialsAsync(), encrypted, Vm);
        var copy = opened.Single().FileName;
        // The decrypted copy is placed in the user's open-files folder.
        Assert.Equal(user.OpenFilesDirectory.FullName, Path.GetDirectoryName(copy));
        // Waits until the viewer script has exited and the monitor has let go of the copy, with
        // Edit appended.
        await Until(() => !ModelServices.New<IOpenProcessMonitor>().IsMonitored(copy) && File.ReadAllText(copy).EndsWith(Edit));
        await Vm.FileCloseAllCommand.Execute().ToTask();

        // Close all deletes the copy and clears the open-files cache. The share password still
        // opening the edited content shows that it was encrypted back for the same recipients.
        Assert.False(File.Exists(copy));
        Assert.Empty(user.OpenFilesCache.AllOpenFiles);
        Assert.Equal("open me.txt" + Edit, await DecryptAsync("b6 share", encrypted));
    }

    [Fact]
    public async Task B6_FileOpenedAgainStaysMonitoredUntilTheNewerViewerCloses()
    {
        await User.Value;
        var monitor = ModelServices.New<IOpenProcessMonitor>();
        var copy = Path.Combine(_top.FullName, "opened twice.txt");
        var closed = new List<string>();
        using var _ = monitor.Closed.Subscribe(closed.Add);
        // Two viewers for one path: the first sleeps 8 seconds and the second 5 seconds. Adding
        // the second replaces the first one's monitoring.
        monitor.Add(Process.Start("sleep", "8"), copy);
        monitor.Add(Process.Start("sleep", "5"), copy);

        // The replaced monitor wakes after its three-second wait while its viewer still runs.
        await Task.Delay(3500);
        Assert.True(monitor.IsMonitored(copy));
        // Until allows about 5 more seconds, which covers the 5-second viewer. Closed must hold
        // the path exactly once.
        await Until(() => closed.Count > 0);
        Assert.Equal([copy], closed);
        Assert.False(monitor.IsMonitored(copy));
    }

    [Fact]
    public async Task B7_ReEncryptKeepsTheNameAndUsesOnlyTheCurrentCredentials()
    {
        var user = await User.Value;
        var folder = Folder("b7", "old keys.txt");
        var credentials = await user.UseExtraSharingPasswordAsync("b7 share", false);
        credentials.Add(await user.EncryptionXfCredentialsAsync());
        var file = await EncryptedAsync(credentials, folder, "old keys.txt");
        Assert.Equal(1, await RefusedAsync(Vm.ReEncryptFilesCommand));

        await Vm.ReEncryptAsync([file]);

        // The file keeps its name, and no other file is added.
        Assert.Equal([file], Directory.GetFiles(folder));
        // The share password used before no longer opens the file, but the sign-in password does,
        // so only the current credentials were used.
        Assert.Null(await DecryptAsync("b7 share", file));
        Assert.Equal("old keys.txt", await DecryptAsync(Password, file));
    }

    [Fact]
    public async Task B8_RandomRenameRenamesAndListsTheNewNames()
    {
        var user = await User.Value;
        var folder = Folder("b8", "secret plan.txt");
        var file = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "secret plan.txt");
        var listed = string.Empty;
        // Captures the text listing each rename as "old -> new".
        using var _ = Vm.RenamedFilesInteraction.RegisterHandler(c => { listed = c.Input; c.SetOutput(RxVoid.Default); });
        Assert.Equal(1, await RefusedAsync(Vm.RandomRenameCommand));

        await Vm.DoRenameAsync([file]);

        var renamed = Assert.Single(Directory.GetFiles(folder));
        // For example, "secret plan-txt.axx -> <new name>". The new name keeps .axx, and the
        // content still decrypts.
        Assert.Equal($"secret plan-txt.axx -> {Path.GetFileName(renamed)}", listed);
        Assert.Equal(".axx", Path.GetExtension(renamed));
        Assert.Equal("secret plan.txt", await DecryptAsync(Password, renamed));
    }

    [Fact]
    public async Task B9_WipeRemovesTheFilesOnlyAfterTheConfirmation()
    {
        await User.Value;
        var folder = Folder("b9", "a.txt", "b c.txt");
        var answer = false;
        // Lists the folder when the command runs, so the second wipe selects the same two files.
        using var a = Vm.SelectFilesInteraction.RegisterHandler(c => c.SetOutput(Directory.GetFiles(folder)));
        using var b = Vm.ConfirmWipeInteraction.RegisterHandler(c => c.SetOutput(answer));
        Assert.Equal(1, await RefusedAsync(Vm.WipeFilesCommand));

        // A confirmation answer of false leaves both files, and true removes them.
        await Vm.WipeFilesAsync();
        Assert.Equal(2, Directory.GetFiles(folder).Length);
        answer = true;
        await Vm.WipeFilesAsync();

        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public async Task B10_OpenedFilesAreRecentUntilCleared()
    {
        var user = await User.Value;
        var folder = Folder("b10", "recent one.txt");
        var file = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "recent one.txt");
        var copy = (await Transform(user).DecryptAndOpenAsync(await user.DecryptionXfCredentialsAsync(), file, Vm)).Single().FileName;
        // The copy has to be closed before it shows up among the recent files.
        await Until(() => !ModelServices.New<IOpenProcessMonitor>().IsMonitored(copy));
        await Vm.FileCloseAllCommand.Execute().ToTask();
        // The file becomes recent only after close all, and it is checked as the encrypted path,
        // not the copy.
        await Until(() => user.OpenFilesCache.AvailableRecentFiles.Contains(file));
        Assert.Equal(1, await RefusedAsync(Vm.ClearRecentCommand));
        Assert.Contains(file, user.OpenFilesCache.AvailableRecentFiles);

        // Behind the check and the confirmation.
        await user.OpenFilesCache.ClearRecentFilesAsync();

        await Until(() => user.OpenFilesCache.AvailableRecentFiles.Count == 0);
    }

    [Fact]
    public async Task B11_KeysFromTheOlderKeyFileAreImportedOnce()
    {
        var user = await User.Value;
        // Two key pairs: one private key encrypted with the sign-in password and one with another
        // password. AES-256-CBC with SHA-256 and 1000 iterations is used for both.
        using var opens = RSA.Create(2048);
        using var locked = RSA.Create(2048);
        var pbe = new PbeParameters(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 1000);
        var data = new PrivateKeyData
        {
            Version = 1,
            Accounts = [new() { Email = "bea@example.com", Keys = [
                new() { Email = "bea@example.com", Thumbprint = "opens", KeyPair = new() { PublicKey = opens.ExportSubjectPublicKeyInfoPem(), EncryptedPrivateKey = opens.ExportEncryptedPkcs8PrivateKeyPem(Password, pbe) } },
                new() { Email = "bea@example.com", Thumbprint = "locked", KeyPair = new() { PublicKey = locked.ExportSubjectPublicKeyInfoPem(), EncryptedPrivateKey = locked.ExportEncryptedPkcs8PrivateKeyPem("an old password", pbe) } },
            ] }],
        };
        // The older key file is looked for under HOME, which SignInAsync set to _top.
        var import = Directory.CreateDirectory(Path.Combine(_top.FullName, ".local", "share", "AxCrypt")).FullName;
        File.WriteAllText(Path.Combine(import, "UserAccounts.txt"), System.Text.Json.JsonSerializer.Serialize(data));
        var told = 0;
        using var _ = Vm.ImportPrivateKeysInteraction.RegisterHandler(c => { told++; c.SetOutput(RxVoid.Default); });

        // The first import returns true and shows the notice once. The second returns false
        // without telling, so keys are not imported twice.
        Assert.True(await Vm.ImportPrivateKeysCommand.Execute().ToTask());
        Assert.False(await Vm.ImportPrivateKeysCommand.Execute().ToTask());

        Assert.Equal(1, told);
        var keys = System.Text.Json.JsonSerializer.Deserialize<PrivateKeyData>(File.ReadAllText(user.Data.PrivateKeys.FullName))!;
        // The key whose password matches the sign-in password is stored as Unlocked, and the other
        // as Locked.
        Assert.Equal([PrivateKeyPasswordStatus.Unlocked, PrivateKeyPasswordStatus.Locked], keys.Accounts.Single().Keys.Select(k => k.Status));
    }

    [Fact]
    public async Task EncryptedNamesKeepTheExtensionAndNeverOverwrite()
    {
        var user = await User.Value;
        var folder = Folder("names", "report.v2.txt", "README");
        // "report.v2.txt" becomes "report.v2-txt.axx", so only the last extension is folded into
        // the name. "README" has no extension and becomes "README.axx".
        var first = await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "report.v2.txt");
        // Writing the plain file again and encrypting it gives "report.v2-txt (1).axx" instead of
        // replacing the first file, and the first file still decrypts to its original text.
        File.WriteAllText(Path.Combine(folder, "report.v2.txt"), "second");
        await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "report.v2.txt");
        await EncryptedAsync(await user.EncryptionXfCredentialsAsync(), folder, "README");

        Assert.Equal(["README.axx", "report.v2-txt (1).axx", "report.v2-txt.axx"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal("report.v2.txt", await DecryptAsync(Password, first));
    }

    [Fact]
    public async Task FailedDecryptWipesNothing()
    {
        await User.Value;
        var other = new XfCredentials();
        other.AddPassword("nobody's password");
        var folder = Folder("nowipe", "kept.txt");
        // Encrypted for a password the user does not hold, so the view model's decrypt fails.
        var file = await EncryptedAsync(other, folder, "kept.txt");
        var bytes = File.ReadAllBytes(file);

        await Vm.DecryptAsync([file]);

        // The encrypted file is still there with the same bytes, so a failed decrypt removes
        // nothing.
        Assert.Equal([file], Directory.GetFiles(folder));
        Assert.Equal(bytes, File.ReadAllBytes(file));
    }

    [Fact]
    public async Task MoreThan25FilesAreConfirmedFirst()
    {
        await User.Value;
        // Twenty-six files, f1.txt to f26.txt, which is one over the limit of 25 that this test
        // checks.
        var folder = Folder("many", [.. Enumerable.Range(1, 26).Select(i => $"f{i}.txt")]);
        var asked = 0;
        // Records the file count given to the question and answers no, which leaves all the files
        // as they were.
        using var _ = Vm.ConfirmManyFilesInteraction.RegisterHandler(c => { asked = c.Input; c.SetOutput(false); });

        await Vm.EncryptDecryptFilesCommand.Execute([folder]).ToTask();
        Assert.Equal(26, asked);
        // With 25 files left, no question is asked and every file is encrypted.
        File.Delete(Path.Combine(folder, "f26.txt"));
        asked = 0;
        await Vm.EncryptDecryptFilesCommand.Execute([folder]).ToTask();

        Assert.Equal(0, asked);
        Assert.All(Directory.GetFiles(folder), f => Assert.EndsWith(".axx", f));
    }

    [Fact]
    public async Task CancelStopsTheToolAndLeavesNoPartialFile()
    {
        await User.Value;
        var folder = Folder("cancel");
        var big = Path.Combine(folder, "big film.mp4");
        using (var stream = File.Create(big))
        {
            // SetLength makes a 3 GiB file (3L << 30 = 3,221,225,472 bytes) without writing data,
            // so the work takes long enough to cancel.
            stream.SetLength(3L << 30);
        }

        // Starting at 1000 means that progress dropping below it shows the work has begun before
        // Cancel is sent.
        Vm.PermilleWorkDone = 1000;
        var run = Vm.EncryptDecryptFilesCommand.Execute([big]).ToTask();
        await Until(() => Vm.PermilleWorkDone < 1000);
        await Vm.CancelCommand.Execute().ToTask();
        await run;

        Assert.True(Vm.Canceled);
        // Only the original remains, at full size, with no partial encrypted file beside it.
        Assert.Equal([big], Directory.GetFiles(folder));
        Assert.Equal(3L << 30, new FileInfo(big).Length);
    }
}
