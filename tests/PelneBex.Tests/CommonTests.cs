/*
 * Tests the shared persistence layer. Settings files are loaded and written as JSON, edit scopes
 * save only on a change unless forced, and missing or corrupt files give defaults. The models
 * stored on disk must round-trip through the source-generated JSON context, protected payloads
 * must read back under their protection, and the best supported culture must become current. Each
 * instance gets its own temporary folder path, which nothing creates until a save or a test does,
 * and Dispose removes it if it exists.
 */
using System.Globalization;
using System.Text;
using System.Text.Json;
using Gardavex.Common;
using Gardavex.Common.Abstractions;
using Gardavex.Common.Implementation;
using Gardavex.Common.Models;
using Xunit;

namespace PelneBex.Tests;

public sealed class CommonTests : IDisposable
{
    /// <summary>
    /// A GUID in "N" format (32 hex digits, no hyphens) makes the path unique to this instance, so
    /// tests don't share a settings file.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(folder))
        {
            Directory.Delete(folder, recursive: true);
        }
    }

    /// <summary>
    /// Nothing in these tests creates the Configuration subfolder beforehand, except the
    /// corrupt-file test, which creates it explicitly.
    /// </summary>
    private string SettingsPath => Path.Combine(folder, "Configuration", "settings.json");

    // Opened as EzDataStore opens the application settings: loaded from disk, persisted with a time stamp.
    private async Task<IPersistentData<ApplicationSettings>> OpenSettingsAsync(List<Exception> errors, Action? persisted = null) =>
        new PersistentData<ApplicationSettings>(await JsonFile.LoadAsync<ApplicationSettings>(SettingsPath, errors.Add), async settings =>
        {
            // Counted before the write, so each call to this callback adds one save.
            persisted?.Invoke();
            // A fixed time stamp, so a reopened file showing the year 2025 proves the save went
            // through this callback.
            settings.LastWriteUtc = new DateTime(2025, 3, 4, 5, 6, 7, DateTimeKind.Utc);
            return await JsonFile.WriteAsync(SettingsPath, settings);
        });

    [Fact]
    public async Task SettingsChangedInAnEditScopeAreWrittenAndReadBack()
    {
        var errors = new List<Exception>();
        var settings = await OpenSettingsAsync(errors);
        // With no file yet, the model's defaults apply, here the theme "Default".
        Assert.Equal("Default", settings.Value.Theme);

        // Disposing the scope at the closing brace saves the changes; await using is needed
        // because that save is asynchronous.
        await using (var edit = settings.BeginEdit())
        {
            edit.Value.Theme = "Dark";
            edit.Value.LastReleaseNotesSeenVersion = new Version(2, 3, 1);
        }

        // A second load from disk rather than the same object, so the checked values came through
        // the file.
        var reread = await OpenSettingsAsync(errors);
        Assert.Equal("Dark", reread.Value.Theme);
        Assert.Equal(new Version(2, 3, 1), reread.Value.LastReleaseNotesSeenVersion);
        Assert.Equal(2025, reread.Value.LastWriteUtc.Year);
        Assert.Empty(errors);
    }

    [Fact]
    public async Task AnEditScopeSavesOnlyAChangedValueUnlessForced()
    {
        // Counts calls to the persist callback, which runs only when a scope actually saves.
        int saves = 0;
        var settings = await OpenSettingsAsync([], () => saves++);

        // An empty scope changes nothing, so disposing it calls no save and writes no file.
        await using (settings.BeginEdit())
        {
        }
        Assert.Equal(0, saves);
        Assert.False(File.Exists(SettingsPath));

        // A change made outside the scope is still saved by it, once.
        settings.Value.GlobalScaleFactor = 1.5;
        await using (var edit = settings.BeginEdit())
        {
            // SaveAsync followed by the scope's dispose writes once in total, as the count of 1
            // shows.
            await edit.SaveAsync();
        }
        Assert.Equal(1, saves);

        await using (var edit = settings.BeginEdit())
        {
            // With force the save runs although nothing changed, taking the count from 1 to 2.
            await edit.SaveAsync(force: true);
        }
        Assert.Equal(2, saves);
    }

    [Fact]
    public async Task ACorruptFileGivesDefaultsAndReportsItsException()
    {
        var errors = new List<Exception>();
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath)!);
        // Truncated JSON, so both loaders fail to parse it; the token is xUnit's cancellation
        // token for the test.
        await File.WriteAllTextAsync(SettingsPath, "{ \"Theme\": ", TestContext.Current.CancellationToken);

        // Each loader reports its exception through the callback and returns a default instance
        // instead of throwing, giving two errors in all.
        Assert.Equal("Default", (await JsonFile.LoadAsync<ApplicationSettings>(SettingsPath, errors.Add)).Theme);
        Assert.Equal("Default", JsonFile.Load<ApplicationSettings>(SettingsPath, errors.Add).Theme);

        Assert.Equal(2, errors.Count);
        Assert.All(errors, error => Assert.IsAssignableFrom<JsonException>(error));
    }

    [Fact]
    public async Task AMissingFileGivesDefaultsWithoutAnError()
    {
        var errors = new List<Exception>();

        // A missing file is not an error: defaults come back and the callback is not called.
        var settings = await JsonFile.LoadAsync<UserSettings>(Path.Combine(folder, "none.json"), errors.Add);

        Assert.Equal(string.Empty, settings.UserDisplayName);
        Assert.Empty(errors);
    }

    /// <summary>
    /// One filled-in instance of each stored model, with nested collections, an enum, dates and
    /// byte arrays, so the round trip checks more than default values.
    /// </summary>
    public static TheoryData<object> PersistedModels() =>
    [
        new ApplicationSettings { Culture = "de-DE", HidePremium = true, LastUpdateCheckUtc = DateTime.UnixEpoch, NextLocalUserId = 3 },
        new UserSettings
        {
            UserDisplayName = "a@b.c", NextReviewFromFirstStart = 30, DontShowAgain = "ExpiresSoonInformation",
            YubiKeyConfiguration = { Keys = [new YubiKeyData { SerialNumber = "123", Slot = "9a", EncryptedPassword = "x", Mode = ProtectionMode.Touch }] },
        },
        new ExtraCredentials { Passwords = [new PasswordUsage { Password = "secret" }], LastSharePassword = "shared" },
        new OpenState
        {
            OpenFiles = [new OpenFilePairState { OriginalName = "a.txt", Decrypted = { FullName = "/d/a.txt", Length = 5 }, Encrypted = { FullName = "/e/a.axx" } }],
            RecentFiles = ["/e/a.axx"],
        },
        new OpenFiles { Files = [new OpenFilePairState { OriginalName = "b.txt" }] },
        new RecentFiles { Files = ["/e/b.axx"] },
        new LicenseData("token"),
        new ApplicationData
        {
            Profiles = [new LocalProfileData
            {
                Email = "a@b.c", WorkFolders = [new WorkFolder { FullName = "/w" }], Files = { ["k"] = [1, 2] },
                SignInKeys = [new SignInKey("a@b.c", new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), [7, 8, 9])],
            }],
        },
    ];

    [Theory]
    [MemberData(nameof(PersistedModels))]
    public void TheContextReadsBackWhatItWrites(object model)
    {
        var type = model.GetType();
        // The runtime type selects the context's metadata, so each model must be registered in
        // CommonJsonContext.
        var json = JsonSerializer.Serialize(model, CommonJsonContext.Default.GetTypeInfo(type)!);

        var back = JsonSerializer.Deserialize(json, CommonJsonContext.Default.GetTypeInfo(type)!);

        // Comparing the second serialization with the first avoids needing equality on the models;
        // a field lost in either direction changes the JSON.
        Assert.Equal(json, JsonSerializer.Serialize(back, CommonJsonContext.Default.GetTypeInfo(type)!));
    }

    [Fact]
    public void RecentFilesAndSignInKeysUseTheirFixedJsonNames()
    {
        // The collection is written under the camel-case name "recentFiles".
        Assert.Contains("\"recentFiles\"", JsonFile.Serialize(new RecentFiles { Files = ["x"] }));

        var key = new SignInKey("a@b.c", new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), [1, 2, 3]);
        var json = JsonFile.Serialize(key);
        // The bytes 1, 2, 3 are written as the base64 string "AQID" under the property name
        // ProtectedBytes.
        Assert.Contains("\"ProtectedBytes\": \"AQID\"", json);
        var back = JsonSerializer.Deserialize(json, JsonFile.TypeInfo<SignInKey>())!;
        // The tuples compare both fields at once; the byte arrays are then compared element by
        // element.
        Assert.Equal((key.Email, key.CreatedUtc), (back.Email, back.CreatedUtc));
        Assert.Equal(key.ProtectedBytes, back.ProtectedBytes);
    }

    [Fact]
    public void PrivateKeysNormalizeWithoutLosingAField()
    {
        // As PrivateKeys.Normalize round-trips the tool's private-keys JSON.
        const string json = """
            {"version":1,"accounts":[{"user":"a@b.c","keys":[{"email":"a@b.c","timestamp":"2024-01-02T03:04:05Z",
            "thumbprint":"ab12","keypair":{"public":"PUB","private":"PRIV"},"status":2}]}]}
            """;

        // The error callback fails the test on any reported error; serializing the result gives
        // the normalized form.
        var normalized = JsonFile.Serialize(JsonFile.Deserialize<PrivateKeyData>(json, _ => Assert.Fail()));

        using var expected = JsonDocument.Parse(json);
        using var actual = JsonDocument.Parse(normalized);
        // DeepEquals compares structure and values rather than text, so reformatted output still
        // matches; on failure the normalized text is shown.
        Assert.True(JsonElement.DeepEquals(expected.RootElement, actual.RootElement), normalized);
        // Normalizing twice gives identical text, so the normalized form is stable.
        Assert.Equal(normalized, JsonFile.Serialize(JsonFile.Deserialize<PrivateKeyData>(normalized, _ => Assert.Fail())));
    }

    /// <summary>
    /// A protection for tests that reverses the bytes both ways and records each file name it is
    /// asked to protect under.
    /// </summary>
    private sealed class ReversingProtection : IGardavexProtection
    {
        public List<string?> Names { get; } = [];

        public Task<byte[]> ProtectAsync(byte[] cleartext, string? originalFilename)
        {
            Names.Add(originalFilename);
            return Task.FromResult(cleartext.Reverse().ToArray());
        }

        /// <summary>
        /// A one-byte input throws, modelling a failed unprotect; [1, 2, 3] gives [3, 2, 1].
        /// </summary>
        public Task<byte[]> UnprotectAsync(byte[] protectedBytes) =>
            protectedBytes.Length == 1 ? throw new UnauthorizedAccessException() : Task.FromResult(protectedBytes.Reverse().ToArray());
    }

    [Fact]
    public async Task AProtectedPayloadReadsBackUnderItsProtection()
    {
        var payload = new ProtectedPayload();
        var protection = new ReversingProtection();

        // The assertion below shows that Protect passes exactly one non-empty file name to
        // ProtectAsync.
        var bytes = await payload.Protect(new ExtraCredentials { LastSharePassword = "shared" }, protection);

        Assert.Equal("shared", (await payload.Unprotect<ExtraCredentials>(bytes, protection)).LastSharePassword);
        Assert.False(string.IsNullOrEmpty(Assert.Single(protection.Names)));
    }

    [Fact]
    public async Task AProtectedPayloadReportsBadJsonAndLetsProtectionErrorsThrough()
    {
        var payload = new ProtectedPayload();
        var protection = new ReversingProtection();
        var errors = new List<Exception>();

        // Null bytes give defaults without a reported error; the single error collected comes from
        // the "not json" bytes, which are still not JSON once reversed.
        Assert.Empty((await payload.Unprotect<ExtraCredentials>(null, protection, errors.Add)).Passwords);
        Assert.Empty((await payload.Unprotect<ExtraCredentials>(Encoding.UTF8.GetBytes("not json"), protection, errors.Add)).Passwords);
        // Exceptions thrown by the protection itself are not caught and reach the caller.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => payload.Unprotect<ExtraCredentials>([1], protection, errors.Add));

        Assert.IsAssignableFrom<JsonException>(Assert.Single(errors));
    }

    [Fact]
    public void TheBestSupportedCultureBecomesCurrent()
    {
        // The current cultures are saved here and restored in finally, so tests that run later
        // keep their culture.
        var (ui, formatting) = (CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture);
        try
        {
            // The delegate supplies en-GB, which becomes the formatting culture while the UI
            // culture follows the request.
            var cultures = new Cultures(() => "en-GB");

            // pt-PT is not offered, so pt-BR, the supported culture with the same language, is
            // picked and returned.
            Assert.Equal("pt-BR", cultures.SetBestCurrent("pt-PT"));
            Assert.Equal("pt-BR", CultureInfo.CurrentUICulture.Name);
            Assert.Equal("en-GB", CultureInfo.CurrentCulture.Name);
            Assert.Equal("pt-BR", cultures[cultures.IndexOf(CultureInfo.CurrentUICulture.Name)]);
            // An unknown culture falls back to en-US.
            Assert.Equal("en-US", cultures.SetBestCurrent("xx-YY"));
            Assert.Equal("English", cultures["en-US"]);
            // The supported cultures have nine distinct display names.
            Assert.Equal(9, cultures.DisplayNames.Distinct().Count());
        }
        finally
        {
            (CultureInfo.CurrentUICulture, CultureInfo.CurrentCulture) = (ui, formatting);
            (CultureInfo.DefaultThreadCurrentUICulture, CultureInfo.DefaultThreadCurrentCulture) = (null, null);
        }
    }
}
