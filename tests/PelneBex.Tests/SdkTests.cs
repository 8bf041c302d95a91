/*
 * Runs the CLI wrapper against shell scripts written beside the test binary, and checks that the
 * model types survive a JSON round trip. Each test object owns one random script name. Tool writes
 * the script and marks it executable, Builder points a CliBuilder at that name, and Dispose
 * deletes the file afterwards. The process tests need a Unix platform, since the script runs
 * through /bin/sh and SetUnixFileMode is not supported on Windows. RoundTrip serializes and
 * deserializes through SourceGenerationContext.Custom.
 */
using System.Diagnostics;
using System.Text.Json;
using Gardavex.Sdk;
using Gardavex.Sdk.Cli;
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Implementation;
using Gardavex.Sdk.Models;
using Gardavex.Sdk.Models.XfSlip39;
using ReactiveUI.Primitives.Concurrency;
using ReactiveUI.Primitives.Signals;
using Xunit;

namespace PelneBex.Tests;

public sealed class SdkTests : IDisposable
{
    /// <summary>
    /// xUnit creates one class instance per test, so the random suffix gives every test its own
    /// file name and no two tests share a script.
    /// </summary>
    private readonly string tool = "sdk-test-" + Guid.NewGuid().ToString("N");

    /// <summary>
    /// File.Delete does nothing when the file is absent, so tests that never call Tool still
    /// dispose without error.
    /// </summary>
    public void Dispose() => File.Delete(Path.Combine(AppContext.BaseDirectory, tool));

    // A stand-in tool beside the test program, found by CliBuilder through Start as it finds GardavexCli.
    private CliBuilder Tool(string script, CancellationToken ct = default)
    {
        var path = Path.Combine(AppContext.BaseDirectory, tool);
        File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        return Builder(tool, ct);
    }

    private static CliBuilder Builder(string toolName, CancellationToken ct = default) =>
        new("", false, "", "", TaskPoolSequencer.Instance, ImmediateSequencer.Instance, ct, toolName);

    private static T RoundTrip<T>(T value) =>
        (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(value, typeof(T), SourceGenerationContext.Custom), typeof(T), SourceGenerationContext.Custom)!;

    [Fact]
    public async Task MissingToolIsCliToolNotFound()
    {
        // No script is ever written under this name, so the builder is asked to start a tool that
        // does not exist.
        var ex = await Assert.ThrowsAsync<XfException>(async () => await Builder(tool).CliVersion(_ => { }).Execute(Stream.Null, Stream.Null));

        Assert.Equal((int)ExitCode.CliToolNotFound, ex.ExitCode);
    }

    [Fact]
    public async Task NonZeroExitIsXfExceptionWithTheToolsCodeAndMessage()
    {
        var seen = new List<int>();
        // Each line the script writes to standard error is one progress message passed to the
        // callback in order, which is why seen ends as [0, 21]. The exception then carries exit
        // code 21 together with the failing message's text and its arg1 as Args.
        var builder = Tool("""
            echo '{"opCode":19,"status":0,"arg1":"/a"}' >&2
            echo '{"opCode":19,"status":21,"message":"Cannot write","arg1":"/b"}' >&2
            exit 21
            """).WipeFile("/a").WipeFile("/b");

        var ex = await Assert.ThrowsAsync<XfException>(async () => await builder.Execute(m => seen.Add(m.Status)));

        Assert.Equal(21, ex.ExitCode);
        Assert.Equal("Cannot write", ex.Message);
        Assert.Equal(["/b"], ex.Args);
        Assert.Equal([0, 21], seen);
    }

    [Fact]
    public async Task CancellationKillsTheToolWithCode12()
    {
        // The token fires after 300 ms while the script would sleep for 30 s. exec replaces the
        // shell with sleep, so stopping the process stops the sleep itself and not only a parent
        // shell.
        using var cts = new CancellationTokenSource(TimeSpan.FromMilliseconds(300));
        var watch = Stopwatch.StartNew();

        var ex = await Assert.ThrowsAsync<XfException>(async () => await Tool("exec sleep 30", cts.Token).Execute(Stream.Null, Stream.Null));

        Assert.Equal(XfStatus.OperationCanceled, ex.ExitCode);
        // A 20-second bound is well below the 30-second sleep, so a pass shows the process was
        // stopped rather than waited out.
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20));
    }

    [Fact]
    public void StartArgsStartASiblingProgram()
    {
        Tool("echo sibling");

        // The returned array is run as given, with the first element as the program and the rest
        // as its arguments. For a name with no file beside the test binary, the last element is
        // that name plus .dll in the same folder.
        var args = new Start().StartArgs(tool);
        using var process = Process.Start(new ProcessStartInfo(args[0], args.Skip(1)) { RedirectStandardOutput = true })!;

        Assert.Equal("sibling", process.StandardOutput.ReadToEnd().Trim());
        Assert.Equal(Path.Combine(AppContext.BaseDirectory, "NoSuchSibling.dll"), new Start().StartArgs("NoSuchSibling")[^1]);
    }

    [Fact]
    public void XfMessageReadsBackThroughTheContext()
    {
        // TotalDone is 1 << 40, which is 1,099,511,627,776 and beyond the int range, so the round
        // trip shows the value stays a long.
        var message = new XfMessage { OpCode = XfOpCode.DecryptFile, Status = XfStatus.UserCancelled, Arg1 = "a.axx", TotalDone = 1L << 40, Utc = DateTime.UnixEpoch };

        var json = JsonSerializer.Serialize(message, typeof(XfMessage), SourceGenerationContext.Custom);
        var back = RoundTrip(message);

        // The op code is written as a number and not as a member name.
        Assert.Contains("\"opCode\": 18", json);
        Assert.Equal((18, 75, "a.axx", 1L << 40, DateTime.UnixEpoch), (back.OpCode, back.Status, back.Arg1, back.TotalDone, back.Utc));
    }

    [Fact]
    public void ShareSetReadsBackThroughTheContext()
    {
        var set = new ShareSet("set", 1, [new Group("g", 2, [new Share("ab-cd", "abcd", "q80=")])], new Secret("", "6869", "aGk=", "hi"));

        var back = RoundTrip(set);

        Assert.Equal(("g", 2, new Share("ab-cd", "abcd", "q80=")), (back.Groups[0].Description, back.Groups[0].Threshold, back.Groups[0].Shares[0]));
        Assert.Equal(set.Value, back.Value);
        // The serialized text must contain the secret property, which shows the secret is written
        // out and not left out.
        Assert.Contains("\"secret\"", JsonSerializer.Serialize(set, typeof(ShareSet), SourceGenerationContext.Custom));
    }

    [Fact]
    public void CliIdentityReadsBackThroughTheContext()
    {
        var keyPair = new XfKeyPair { Email = "a@b.c", PublicKey = "PUB", PrivateKey = "PRIV", Created = DateTime.UnixEpoch };

        var json = JsonSerializer.Serialize(keyPair.ToCliIdentity(), typeof(CliIdentity), SourceGenerationContext.Custom);
        // The password is supplied only on the way back, yet it must appear on the result next to
        // the four fields that went through JSON.
        var back = RoundTrip(keyPair.ToCliIdentity()).ToXfKeyPair("pw", "Keys-a@b.c.axx");

        Assert.Contains("\"useremail\": \"a@b.c\"", json);
        Assert.Equal(("a@b.c", "PUB", "PRIV", DateTime.UnixEpoch, "pw"), (back.Email, back.PublicKey, back.PrivateKey, back.Created, back.Password));
    }

    [Fact]
    public void XfEncryptedKeysReadBackThroughTheContext()
    {
        var key = new XfEncryptedKeys.EncryptedKey
        {
            Email = "a@b.c",
            Thumbprint = "00ff",
            Timestamp = DateTime.UnixEpoch,
            EncryptedKeyPair = new() { PublicKey = "PUB", EncryptedPrivateKey = "ENC" },
            PrivateKeyStatus = XfEncryptedKeys.PrivateKeyPassword.Locked,
        };
        var keys = new XfEncryptedKeys { UserKeys = [new() { Email = "a@b.c", EncryptedKeys = [key] }] };

        var back = XfEncryptedKeys.Deserialize(JsonSerializer.Serialize(keys, typeof(XfEncryptedKeys), SourceGenerationContext.Custom));

        Assert.Equal(1, back.Version);
        Assert.Equal("a@b.c", back.UserKeys.Single().Email);
        Assert.Equal(key, back.UserKeys.Single().EncryptedKeys.Single());
        // Malformed JSON does not throw. Deserialize returns an object of the same type as Empty,
        // with no user keys.
        Assert.Same(XfEncryptedKeys.Empty.GetType(), XfEncryptedKeys.Deserialize("{not json").GetType());
        Assert.Empty(XfEncryptedKeys.Deserialize("{not json").UserKeys);
    }
}
