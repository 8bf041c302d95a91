/*
 * Runs the SDK's API object against the command-line tool and checks its round trips. It covers
 * stream and text encryption with a password, file encryption with wiping and in-place decryption,
 * key-pair creation and reopening, secret sharing with a threshold, and the error raised for a
 * plain file. xUnit builds a new class instance for each test, so each test gets its own temporary
 * folder and API and shares no files with the others. Dispose deletes the folder with everything
 * the tool or the tests wrote into it.
 */
using System.Text;
using Gardavex.Sdk;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Models;
using ReactiveUI;
using Xunit;

namespace PelneBex.Tests;

/// <summary>
/// The SDK's XfApi as the program creates it (ModelServices), running the GardavexCli stand-in built beside the tests.
/// </summary>
public sealed class CliToolTests : IDisposable
{
    /// <summary>
    /// Created when the instance is built, so each test starts with an empty folder; it is passed
    /// to the factory and used by WriteFile.
    /// </summary>
    private readonly DirectoryInfo _folder = Directory.CreateTempSubdirectory("cli-tool-");
    private readonly IXfApi _api;

    /// <summary>
    /// The factory gets an empty first argument, a callback that returns false, this folder, a
    /// crash-log file name and the ReactiveUI task-pool and main-thread schedulers; Create builds
    /// the API every test calls.
    /// </summary>
    public CliToolTests() => _api = new XfApiFactory(string.Empty, () => false, _folder.FullName, "cli-crash.log",
        RxSchedulers.TaskpoolScheduler, RxSchedulers.MainThreadScheduler).Create();

    /// <summary>
    /// Recursive, so files written by the tool or the tests go with the folder.
    /// </summary>
    public void Dispose() => _folder.Delete(recursive: true);

    /// <summary>
    /// Each call builds new credentials holding just the given password, so encryption and
    /// decryption never share an instance.
    /// </summary>
    private static XfCredentials Password(string password)
    {
        var credentials = new XfCredentials();
        credentials.AddPasswords([password]);
        return credentials;
    }

    /// <summary>
    /// Writes inside the test folder and returns the full path, so Dispose removes the file.
    /// </summary>
    private string WriteFile(string name, string content)
    {
        var path = Path.Combine(_folder.FullName, name);
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public async Task ToolAnnouncesACompatibleApiVersion()
    {
        var info = await _api.CliToolInformationAsync();

        // The reported version string is parsed with System.Version (for example "1.2" gives major
        // 1, minor 2) and checked against what the SDK accepts.
        Assert.True(_api.IsSdkCompatibleWith(new Version(info.CliToolApiVersion)));
    }

    [Fact]
    public async Task StreamEncryptedWithPasswordDecryptsWithItsOriginalName()
    {
        var cipher = new MemoryStream();
        // The name note.txt is stored with the ciphertext and comes back as the return value of
        // DecryptStreamAsync.
        await _api.EncryptStreamAsync(Password("pw"), "note.txt", new MemoryStream("secret"u8.ToArray()), cipher);
        var clear = new MemoryStream();

        // The ciphertext is copied into a new stream so reading starts at position zero; the
        // written stream's position is at its end.
        var name = await _api.DecryptStreamAsync(Password("pw"), new MemoryStream(cipher.ToArray()), clear);

        Assert.Equal("note.txt", name);
        Assert.Equal("secret", Encoding.UTF8.GetString(clear.ToArray()));
    }

    [Fact]
    public async Task WrongPasswordDecryptsNothing()
    {
        var cipher = new MemoryStream();
        await _api.EncryptStreamAsync(Password("pw"), "note.txt", new MemoryStream("secret"u8.ToArray()), cipher);
        var clear = new MemoryStream();

        // A wrong password gives an empty name and writes no bytes instead of throwing.
        var name = await _api.DecryptStreamAsync(Password("other"), new MemoryStream(cipher.ToArray()), clear);

        Assert.Equal(string.Empty, name);
        Assert.Equal(0, clear.Length);
    }

    [Fact]
    public async Task TextEncryptedToArmorDecryptsBack()
    {
        // The 41-character sentence repeated three times, 123 characters in all.
        var text = string.Concat(Enumerable.Repeat("A longer text, so that it is compressed. ", 3));

        var armor = await _api.EncryptTextAsync(Password("pw"), text);

        Assert.StartsWith("-----BEGIN GARDAVEX MESSAGE-----", armor);
        // Text encrypted without a file name decrypts with the fixed name Message.txt.
        Assert.Equal((text, "Message.txt"), await _api.DecryptArmorAsync(Password("pw"), armor));
    }

    [Fact]
    public async Task FilesEncryptedWithWipeDecryptInPlace()
    {
        var plain = WriteFile("report.txt", "quarterly figures");
        var encrypted = Path.Combine(_folder.FullName, "report-txt.axx");
        // With these arguments the plain file is gone after encryption, as the next assertion
        // checks.
        await _api.EncryptFilesAsync(Password("pw"), false, true, [new XfFilePair(plain, encrypted, string.Empty, true)], _ => { });
        Assert.False(File.Exists(plain));

        // Given only the encrypted path, decryption writes back to the original full path and
        // removes the encrypted file.
        var result = Assert.Single(await _api.DecryptFilesInPlaceAsync(Password("pw"), [new XfFilePair(encrypted, string.Empty)], _ => { }));

        Assert.True(result.Success);
        Assert.Equal(plain, result.FileName);
        Assert.Equal("quarterly figures", File.ReadAllText(plain));
        Assert.False(File.Exists(encrypted));
    }

    [Fact]
    public async Task KeyPairOpensWithItsPasswordOnly()
    {
        var created = await _api.CreateKeyPairAsync("pw", "user@example.com");
        // The created data is wrapped as a stored key pair under a Keys-<email>.axx file name.
        XfEncryptedKeyPair[] pairs = [new("Keys-user@example.com.axx", created.Email, created.Data)];

        var keyPair = await _api.DecryptKeyPairAsync("pw", pairs);

        Assert.Equal("user@example.com", keyPair?.Email);
        Assert.Contains("PRIVATE KEY", keyPair!.PrivateKey);
        // The same data with another password gives null rather than an exception.
        Assert.Null(await _api.DecryptKeyPairAsync("other", pairs));

        // Saved again (a changed password or e-mail), the key pair is stored under its owner's name, as when created.
        var resaved = await _api.EncryptKeyPairAsync(keyPair);
        Assert.Equal("user@example.com.json", await _api.DecryptStreamAsync(Password("pw"), new MemoryStream(resaved.Data), new MemoryStream()));
    }

    [Fact]
    public async Task SharesCombineFromThresholdButNotFromFewer()
    {
        // Five shares, three needed; the first group holds all five.
        var set = await _api.Slip39SplitAsync("correct horse", 5, 3);
        var shares = set!.Groups[0].Shares.Select(s => s.Slip39).ToArray();

        Assert.Equal(5, shares.Length);
        // shares[2..] is the last three, exactly the threshold, while shares[..2] is the first
        // two, one short, and gives null.
        Assert.Equal("correct horse", (await _api.Slip39CombineAsync(shares[2..]))?.Value?.Text);
        Assert.Null(await _api.Slip39CombineAsync(shares[..2]));
    }

    [Fact]
    public async Task PlainFileGivenToDecryptExitsNotEncrypted()
    {
        var plain = WriteFile("plain.txt", "not encrypted");

        // The tool exits with a file-format error and a not-encrypted sub-status, surfaced as
        // XfException, and leaves the file in place.
        var e = await Assert.ThrowsAsync<XfException>(() => _api.DecryptFilesInPlaceAsync(Password("pw"), [new XfFilePair(plain, string.Empty)], _ => { }));

        Assert.Equal((int)XfStatusCode.FileFormatError, e.ExitCode);
        Assert.Equal(XfSubStatusCode.NotEncrypted, e.SubStatusCode);
        Assert.True(File.Exists(plain));
    }
}
