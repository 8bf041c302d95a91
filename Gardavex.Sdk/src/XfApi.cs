/*
 * Wraps an external command-line tool: each method builds a fresh CliBuilder from the constructor
 * values, queues one or more tool operations, runs them with input and output streams or a
 * progress callback, and turns the tool's messages and output bytes into SDK results. Key pairs,
 * text and armor travel through in-memory streams, while file methods queue many steps on one
 * builder and run them in a single execution. The decrypt paths learn the original file name from
 * a successful PreviewDecrypt message, and an empty name is how they report that nothing was
 * decrypted. No state is kept between calls beyond the constructor parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Concurrency;
using ReactiveUI.Primitives.Signals;
using Gardavex.Sdk.Abstractions;
using Gardavex.Sdk.Cli;
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;
using Gardavex.Sdk.Models.XfSlip39;

namespace Gardavex.Sdk;

internal class XfApi(
    string commandPath,
    bool debug,
    string workFolder,
    string crashLogName,
    ISequencer taskpool,
    ISequencer mainThread,
    CancellationToken cancellationToken) : IXfApi
{
    #region Private Methods

    /// <summary>
    /// A new builder per call keeps options and operations queued by one method out of every other
    /// call.
    /// </summary>
    private CliBuilder Builder()
    {
        return new CliBuilder(
            commandPath,
            debug,
            workFolder,
            crashLogName,
            taskpool,
            mainThread,
            cancellationToken);
    }

    /// <summary>
    /// Version queries run with an empty work folder and crash log name, so they do not depend on the
    /// caller's work folder.
    /// </summary>
    private CliBuilder VersionBuilder()
    {
        return new CliBuilder(
            commandPath,
            debug,
            string.Empty,
            string.Empty,
            taskpool,
            mainThread,
            cancellationToken);
    }

    #endregion

    /// <inheritdoc />
    public bool IsSdkCompatibleWith(Version cliApiVersion) => XfSdkVersion.IsSdkCompatibleWith(cliApiVersion);

    /// <inheritdoc />
    public async Task<CliToolInformation> CliToolInformationAsync()
    {
        // Both locals are captured and filled by the callbacks below while the tool runs.
        var version = string.Empty;
        var splash = string.Empty;

        var builder = VersionBuilder();
        // The version arrives through the CliVersion callback, and the splash text through any
        // FirstSplash message. No data is piped in or out, so both streams are Stream.Null.
        await builder.CliVersion(msg => version = msg.CliApiVersion ?? string.Empty)
            .Execute(Stream.Null, Stream.Null)
            .Do(msg =>
                {
                    if (msg.OpCode == XfOpCode.FirstSplash)
                    {
                        splash = msg.Message ?? string.Empty;
                    }
                });

        // CliToolFullName is read only after the await, once the tool has run.
        return new CliToolInformation(version, splash, builder.CliToolFullName);
    }

    /// <inheritdoc />
    public async Task<XfEncryptedKeyPair> CreateKeyPairAsync(string password, string email)
    {
        // The tool writes the encrypted key pair to this stream. There is no input, so Stream.Null
        // is passed.
        var memoryStream = new MemoryStream();

        await Builder()
            .CreateKeyPair(email, password)
            .Execute(Stream.Null, memoryStream);

        var data = memoryStream.ToArray();

        return new XfEncryptedKeyPair(string.Empty, email, data);
    }

    /// <inheritdoc />
    public async Task<XfKeyPair?> DecryptKeyPairAsync(string password, IEnumerable<XfEncryptedKeyPair> encryptedKeyPairs)
    {
        // An empty password is rejected before any tool run.
        if (password.Length == 0)
        {
            throw new ArgumentException("Password cannot be empty.", nameof(password));
        }

        // One credentials object holding only this password is reused for every decrypt attempt.
        var credentials = new XfCredentials();
        credentials.AddPassword(password);

        // Select is lazy, so each async decrypt starts only when the foreach below pulls it. Key
        // pairs are therefore tried one at a time, and those after the first success are never
        // run.
        var keyPairTasks = encryptedKeyPairs
            .Select(async ekp =>
            {
                using var memoryStream = new MemoryStream();
                using var inStream = new MemoryStream(ekp.Data);

                var originalFileName = await DecryptStreamAsync(credentials, inStream, memoryStream);
                // An empty original name means the decryption produced no PreviewDecrypt success,
                // for example after a wrong password that ends as a cancel, so this key pair is
                // skipped.
                if (originalFileName.Length == 0)
                {
                    return null;
                }

                var jsonBytes = memoryStream.ToArray();
                var json = Encoding.UTF8.GetString(jsonBytes);

                CliIdentity? decryptedKeyPair;
                try
                {
                    decryptedKeyPair = JsonSerializer.Deserialize(
                        json,
                        typeof(CliIdentity),
                        SourceGenerationContext.Custom) as CliIdentity;
                }
                catch (JsonException jex)
                {
                    // Malformed JSON is not treated as a miss: it ends the whole search with an
                    // XfException that wraps the parse error.
                    throw new XfException(
                        $"Could not deserialize the decrypted key pair '{ekp.FullName}'. Check the inner.",
                        jex);
                }

                // A null deserialization result yields null, and the search moves on to the next
                // key pair.
                return decryptedKeyPair?.ToXfKeyPair(password, ekp.FullName);
            });

        foreach (var keyPairTask in keyPairTasks)
        {
            var keyPair = await keyPairTask;
            if (keyPair != null)
            {
                return keyPair;
            }
        }

        // Reached when no key pair decrypts, including when the sequence is empty.
        return null;
    }

    /// <inheritdoc />
    public async Task<XfEncryptedKeyPair> EncryptKeyPairAsync(XfKeyPair keyPair)
    {
        // The identity is serialized to JSON and piped into the tool as its input stream.
        var identity = keyPair.ToCliIdentity();
        // The key name passed to the tool is the owner's e-mail, as for a created key pair.
        var keyName = keyPair.Email;

        var byteStream = new MemoryStream();
        var memoryStream = new MemoryStream(
            Encoding.UTF8.GetBytes(
                JsonSerializer.Serialize(
                    identity,
                    typeof(CliIdentity),
                    SourceGenerationContext.Custom)));

        await Builder()
            .EncryptKeyPair(keyName, keyPair.Password)
            .Execute(memoryStream, byteStream);

        var data = byteStream.ToArray();

        return new XfEncryptedKeyPair(string.Empty, keyPair.Email, data);
    }

    /// <inheritdoc />
    public Task EncryptStreamAsync(
        XfCredentials credentials,
        string originalFileName,
        Stream clear,
        Stream cipher)
    {
        if (originalFileName.Length == 0)
        {
            throw new ArgumentException("You must specify a non-empty original file name.");
        }

        // The original file name is embedded in the source argument and later reported back by
        // decryption through PreviewDecrypt.
        return Builder()
            .Credentials(credentials)
            .Add(XfOpCode.EncryptTo, $"-:{originalFileName}", "+")
            .Execute(clear, cipher)
            .ToTask();
    }

    /// <inheritdoc />
    public async Task<string> EncryptTextAsync(
        XfCredentials credentials,
        string text,
        string originalFileName = "Message.txt")
    {
        if (originalFileName.Length == 0)
        {
            throw new ArgumentException("You must specify a non-empty original file name.");
        }

        var clear = new MemoryStream(Encoding.UTF8.GetBytes(text));
        var cipher = new MemoryStream();

        // Only texts longer than 50 UTF-16 characters are compressed: a 50-character text is not,
        // a 51-character text is.
        await Builder()
            .Credentials(credentials)
            .SetCompression(text.Length > 50)
            .Add(XfOpCode.AsciiArmor)
            .Add(XfOpCode.EncryptTo, $"-:{originalFileName}", "+")
            .Execute(clear, cipher)
            .ToTask();

        // Armored output is text, so the ciphertext bytes decode directly as UTF-8.
        return Encoding.UTF8.GetString(cipher.ToArray());
    }

    /// <inheritdoc />
    public async Task<(string, string)> DecryptArmorAsync(XfCredentials credentials, string armor)
    {
        if (armor.Length == 0)
        {
            throw new ArgumentException("You must specify a non-empty ASCII armor value.");
        }

        // Here clear holds the armored input and cipher receives the decrypted bytes. They are
        // passed to the helper in that order.
        var clear = new MemoryStream(Encoding.UTF8.GetBytes(armor));
        var cipher = new MemoryStream();

        var originalFileName = await DecryptStreamAsync(
                Builder()
                    .Credentials(credentials)
                    .Add(XfOpCode.AsciiArmor)
                    .Add(XfOpCode.DecryptTo, "-", "+"),
                clear,
                cipher);

        // An empty name, such as after a cancel, yields two empty strings instead of partial text.
        if (originalFileName.Length == 0)
        {
            return (string.Empty, string.Empty);
        }

        var text = Encoding.UTF8.GetString(cipher.ToArray());

        return (text, originalFileName);
    }

    /// <inheritdoc />
    public async Task<string> DecryptStreamAsync(XfCredentials credentials, Stream cipher, Stream clear)
    {
        // Delegates to the private helper with a plain DecryptTo builder, so no armor step is
        // queued.
        return await DecryptStreamAsync(
                Builder()
                    .Credentials(credentials)
                    .Add(XfOpCode.DecryptTo, "-", "+"),
                cipher,
                clear);
    }

    /// <summary>
    /// Runs the prepared builder and returns the original name from a successful PreviewDecrypt
    /// message with a result, or empty if none comes. An OperationCanceled exit becomes an empty
    /// completion, so the method returns empty instead of throwing, while other tool failures are
    /// rethrown. DefaultIfEmpty lets the await finish even when that empty completion leaves no
    /// messages.
    /// </summary>
    private static async Task<string> DecryptStreamAsync(CliBuilder builder, Stream cipher, Stream clear)
    {
        var originalFileName = string.Empty;

        await builder.Execute(cipher, clear)
            .Do(m =>
            {
                if (m is { OpCode: XfOpCode.PreviewDecrypt, Status: XfStatus.Success, Result: not null })
                {
                    originalFileName = m.OriginalFileName ?? string.Empty;
                }
            })
            .Catch<XfMessage, XfException>(
                xfex => xfex.ExitCode == XfStatus.OperationCanceled
                    ? Signal.Empty<XfMessage>()
                    : Signal.Fail<XfMessage>(xfex))
            .DefaultIfEmpty();

        return originalFileName;
    }

    /// <inheritdoc />
    public async Task<XfFileResult[]> DecryptFilesInPlaceAsync(
        XfCredentials credentials,
        IEnumerable<XfFilePair> pairs,
        Action<XfMessage> progress)
    {
        // A single builder collects every pair, so the tool runs once for the whole batch.
        var builder = Builder().Credentials(credentials);
        var result = new List<XfFileResult>();

        foreach (var pair in pairs)
        {
            // Each Begin/End group decrypts one source into its folder and then wipes that source.
            builder.Begin().DecryptFileToFolder(pair.SourceFullName).WipeFile(pair.SourceFullName).End();
        }

        // Every message goes to the progress callback, and DecryptFile results are also collected
        // here.
        await builder.Execute(progress)
            .Do(msg =>
            {
                // Successes record Result and the original name, and user cancels record Arg1 with
                // false. Other messages are ignored, so the array can hold fewer entries than
                // there were pairs.
                if (msg is { OpCode: XfOpCode.DecryptFile, Status: XfStatus.Success })
                {
                    result.Add(new XfFileResult(msg.Result, msg.OriginalFileName, true));
                }

                if (msg is { OpCode: XfOpCode.DecryptFile, Status: XfStatus.UserCancelled })
                {
                    result.Add(new XfFileResult(msg.Arg1, string.Empty, false));
                }
            });

        return result.ToArray();
    }

    /// <inheritdoc />
    public async Task<XfFileResult[]> DecryptToAndKeepFileAsync(
        XfCredentials credentials,
        FileInfo file,
        DirectoryInfo directory,
        Action<XfMessage> progress)
    {
        // Like DecryptFilesInPlaceAsync, but with an explicit target folder and no wipe, so the
        // encrypted file is kept.
        var builder = Builder().Credentials(credentials);

        builder.Begin().DecryptFileToFolder(file.FullName, directory.FullName).End();

        var result = new List<XfFileResult>();

        await builder.Execute(progress)
            .Do(msg =>
            {
                if (msg is { OpCode: XfOpCode.DecryptFile, Status: XfStatus.Success })
                {
                    result.Add(new XfFileResult(msg.Result, msg.OriginalFileName, true));
                }

                if (msg is { OpCode: XfOpCode.DecryptFile, Status: XfStatus.UserCancelled })
                {
                    result.Add(new XfFileResult(msg.Arg1, string.Empty, false));
                }
            });

        return result.ToArray();
    }

    /// <inheritdoc />
    public async Task<IEnumerable<FileInfo>> EncryptFilesAsync(
        XfCredentials credentials,
        bool overwrite,
        bool wipe,
        IEnumerable<XfFilePair> pairs,
        Action<XfMessage> progress)
    {
        // Overwrite is set once on the builder and applies to every queued encryption.
        var builder = Builder().Credentials(credentials);
        if (overwrite)
        {
            builder.Overwrite();
        }

        var result = new List<FileInfo>();

        foreach (var pair in pairs)
        {
            // EncryptLike is queued only when overwriting and the target already exists at queue
            // time.
            if (overwrite && File.Exists(pair.TargetFullName))
            {
                builder.EncryptLike(pair.TargetFullName);
            }

            // Compression is set per pair before that pair's EncryptFile, so pairs can differ.
            builder.SetCompression(pair.CompressBeforeEncrypt)
                .EncryptFile(QualifyOriginalName(pair.SourceFullName, pair.OriginalFileName), pair.TargetFullName);

            if (wipe)
            {
                // Wipe the file in place
                builder.WipeFile(pair.SourceFullName);
            }

            // Targets are added while queuing, before the tool runs, so the list names planned
            // outputs whether or not each one is written.
            result.Add(new FileInfo(pair.TargetFullName));
        }

        await builder.Execute(progress)
            .DefaultIfEmpty();

        return result;
    }

    /// <summary>
    /// Appends "-:name" only when name is non-empty and differs from the source's file name. For
    /// example, src "C:\a\x.tmp" with "report.pdf" gives "C:\a\x.tmp-:report.pdf", while "x.tmp" or
    /// "" leaves src unchanged.
    /// </summary>
    private static string QualifyOriginalName(string src, string name)
    {
        return Path.GetFileName(src) != name && name.Length > 0
            ? $"{src}-:{name}"
            : src;
    }

    /// <inheritdoc />
    public async Task<string> UpdatePrivateKeysAsync(XfCredentials credentials, string json)
    {
        // The JSON is piped through the tool, and the updated JSON is read back from the second
        // stream. Passwords and key pair names are set separately rather than through Credentials.
        using var stmJson = new MemoryStream(Encoding.UTF8.GetBytes(json));
        using var stmJsonUpd = new MemoryStream();

        await Builder()
            .SetPasswords(credentials.Passwords)
            .SetKeyPairFullNames(credentials.KeyPairFullNames)
            .UpdatePrivateKeys()
            .Execute(stmJson, stmJsonUpd);

        return Encoding.UTF8.GetString(stmJsonUpd.ToArray());
    }

    /// <inheritdoc />
    public async Task WipeFilesAsync(IEnumerable<string> fullNames, Action<XfMessage> progress)
    {
        // With no names nothing is queued, yet the tool is still executed. DefaultIfEmpty lets the
        // await finish without messages.
        var builder = Builder();
        foreach (var fullName in fullNames)
        {
            builder.WipeFile(fullName);
        }

        await builder.Execute(progress)
            .DefaultIfEmpty();
    }

    /// <inheritdoc />
    public async Task<ShareSet?> Slip39SplitAsync(string secret, int shares, int threshold)
    {
        // For example, shares 3 with threshold 2 passes, while threshold 4 with shares 3, or
        // shares 1, throws. Note that Slip39Split takes the threshold before the share count.
        if (shares < 2 || threshold < 2 || threshold > shares)
        {
            throw new ArgumentException(
                "The number of shares must be greater than 1 and the threshold must be greater than 1 and " +
                "less than or equal to the number of shares.");
        }

        var builder = Builder()
            .Slip39Split(secret, threshold, shares);

        using var output = new MemoryStream();

        await builder.Execute(Stream.Null, output)
            .DefaultIfEmpty();

        // A null result throws InvalidOperationException, and malformed JSON surfaces as the
        // serializer's JsonException.
        var json = JsonSerializer.Deserialize(
            Encoding.UTF8.GetString(output.ToArray()),
            typeof(ShareSet),
            SourceGenerationContext.Custom) as ShareSet;

        if (json == null)
        {
            throw new InvalidOperationException("Could not deserialize SLIP-39 json from Cli Tool");
        }

        return json;
    }

    /// <inheritdoc />
    public async Task<ShareSet?> Slip39CombineAsync(IEnumerable<string> shares)
    {
        // Any() checks the sequence for at least one share before Slip39Combine reads it again.
        if (!shares.Any())
        {
            throw new ArgumentException("You must specify at least one share.");
        }

        var builder = Builder()
            .Slip39Combine(shares);

        using var output = new MemoryStream();

        // A Slip39NoCombination exit becomes an empty completion, which leaves the output empty so
        // null is returned below. Every other tool failure is rethrown.
        await builder.Execute(Stream.Null, output)
            .Do(_ => { })
            .Catch<XfMessage, XfException>(
                xfex => xfex.ExitCode is XfStatus.Slip39NoCombination
                    ? Signal.Empty<XfMessage>()
                    : Signal.Fail<XfMessage>(xfex))
            .DefaultIfEmpty();

        var text = Encoding.UTF8.GetString(output.ToArray());
        if (text.Length == 0)
        {
            return null;
        }

        object? deserialized;
        try
        {
            deserialized = JsonSerializer.Deserialize(
                text,
                typeof(ShareSet),
                SourceGenerationContext.Custom);
        }
        catch (JsonException jex)
        {
            throw new InvalidOperationException("Could not deserialize SLIP-39 json from Cli Tool", jex);
        }

        // Catches both a null result and an object of another type.
        if (deserialized is not ShareSet shareSet)
        {
            throw new InvalidOperationException("Could not deserialize SLIP-39 json from Cli Tool");
        }

        return shareSet;
    }
}
