// Part of the GardavexCli STAND-IN (see Program.cs): the operations, run in order with their carried state.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Gardavex.Sdk.Models;

namespace GardavexCli;

internal sealed class Tool(List<(int Op, string[] Args)> ops)
{
    private static readonly JsonSerializerOptions ShareSetOptions = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    private readonly Credentials _credentials = new();
    private bool _compress, _armor, _overwrite, _inGroup, _skipGroup;
    private string? _encryptLike;

    public void Run()
    {
        foreach (var (op, a) in ops)
        {
            // After a soft failure (no credential fits) the rest of the Begin/End group is skipped.
            if (_skipGroup && op != XfOpCode.End)
            {
                continue;
            }

            switch (op)
            {
                case XfOpCode.CliVersion:
                    Emit(XfOpCode.FirstSplash, message: "GardavexCli stand-in, API 6.2");
                    Program.Emit(new XfMessage { OpCode = XfOpCode.CliVersion, CliApiVersion = "6.2" });
                    break;
                case XfOpCode.Password: _credentials.Passwords.Add(a[0]); break;
                case XfOpCode.KeyPair: _credentials.KeyPairFiles.Add(a[0]); break;
                case XfOpCode.PublicKey: _credentials.PublicKeyFiles.Add(a[0]); break;
                case XfOpCode.PrivateKeys: _credentials.PrivateKeysFiles.Add(a[0]); break;
                case XfOpCode.Compress: _compress = true; break;
                case XfOpCode.NoCompress: _compress = false; break;
                case XfOpCode.AsciiArmor: _armor = true; break;
                case XfOpCode.Overwrite: _overwrite = true; break;
                case XfOpCode.Begin: _inGroup = true; break;
                case XfOpCode.End: _inGroup = _skipGroup = false; break;
                case XfOpCode.EncryptLike: _encryptLike = a[0]; break;
                case XfOpCode.EncryptTo: Encrypt(a[0], a[1]); break;
                case XfOpCode.DecryptTo when a.ElementAtOrDefault(1) == "+": DecryptStream(a[0]); break;
                case XfOpCode.DecryptTo or XfOpCode.DecryptFile: DecryptFile(a[0], a.ElementAtOrDefault(1) ?? string.Empty); break;
                case XfOpCode.WipeFile: Wipe(a[0]); break;
                case XfOpCode.UpdatePrivateKeys: UpdatePrivateKeys(); break;
                case XfOpCode.Slip39Split: Slip39Split(a[0], int.Parse(a[1]), int.Parse(a[2])); break;
                case XfOpCode.Slip39Combine: Slip39Combine(a); break;
                case XfOpCode.CreateKeyPair: CreateKeyPair(a[0], a[1]); break;
                case XfOpCode.EncryptKeyPair: EncryptKeyPair(a[0], a[1]); break;
                default: throw new ToolError(XfStatusCode.InvalidArgument, $"Operation {op} is not supported.");
            }
        }
    }

    private static void Emit(int op, int status = XfStatus.Success, string? file = null, string? result = null, string? name = null, string? message = null)
        => Program.Emit(new XfMessage { OpCode = op, Status = status, Arg1 = file, Result = result, OriginalFileName = name, Message = message });

    /// <summary>
    /// EncryptTo src target: src is "-" or "-:name" (stdin) or a path, possibly "path-:name"; target is "+" (stdout) or a file.
    /// </summary>
    private void Encrypt(string src, string target)
    {
        var (path, name) = src.StartsWith('-') ? ("-", src.Length > 2 ? src[2..] : string.Empty) : SourceAndName(src);
        var (key, slots) = KeysLike(_encryptLike) ?? Container.NewKeys(_credentials);
        _encryptLike = null;
        using var file = path == "-" ? null : File.OpenRead(path);
        var clear = new CountingStream(file ?? Program.StdIn, path);
        void Write(Stream output)
        {
            if (!_armor)
            {
                Container.Write(clear, output, name, _compress, key, slots);
                return;
            }

            var container = new MemoryStream();
            Container.Write(clear, container, name, _compress, key, slots);
            Armor.Encode(container.ToArray(), output);
        }

        if (target == "+")
        {
            Write(Program.StdOut);
            Program.StdOut.Flush();
        }
        else
        {
            target = _overwrite ? target : FreeName(target);
            WriteFile(target, Write);
        }

        Emit(XfOpCode.EncryptTo, file: path, result: target);
    }

    /// <summary>
    /// A path if that file exists, else split at the last "-:" into path and stored name.
    /// </summary>
    private static (string Path, string Name) SourceAndName(string src)
    {
        var at = src.LastIndexOf("-:", StringComparison.Ordinal);
        return File.Exists(src) || at <= 0 ? (src, Path.GetFileName(src)) : (src[..at], src[(at + 2)..]);
    }

    /// <summary>
    /// EncryptLike: the data key and slots of the file about to be overwritten, so that it keeps its recipients.
    /// </summary>
    private (byte[], JsonArray)? KeysLike(string? existing)
    {
        if (existing is null || !File.Exists(existing))
        {
            return null;
        }

        using var input = File.OpenRead(existing);
        var container = Container.Read(input, existing);
        return container.Unlock(_credentials) ? (container.DataKey!, container.Slots) : null;
    }

    private void DecryptStream(string src)
    {
        using var file = src == "-" ? null : File.OpenRead(src);
        Stream input = new CountingStream(file ?? Program.StdIn, src);
        var container = Container.Read(_armor ? Armor.Decode(input) : input, null);
        if (!container.Unlock(_credentials))
        {
            Emit(XfOpCode.PreviewDecrypt, XfStatus.UserCancelled, message: "No credential opens the input.");
            return;
        }

        Emit(XfOpCode.PreviewDecrypt, result: "+", name: container.Name);
        container.DecryptBody(Program.StdOut);
        Program.StdOut.Flush();
    }

    /// <summary>
    /// Writes folder/stored name (the source's folder if none is given) without collisions; exactly one DecryptFile line.
    /// </summary>
    private void DecryptFile(string src, string folder)
    {
        string target;
        string name;
        using (var input = File.OpenRead(src))
        {
            var container = Container.Read(new CountingStream(input, src), src);
            if (!container.Unlock(_credentials))
            {
                Emit(XfOpCode.DecryptFile, XfStatus.UserCancelled, src, message: "No credential opens the file.");
                _skipGroup = _inGroup;
                return;
            }

            folder = folder.Length > 0 ? folder : Path.GetDirectoryName(Path.GetFullPath(src))!;
            Directory.CreateDirectory(folder);
            name = container.Name;
            var fileName = Path.GetFileName(name);
            target = FreeName(Path.Combine(folder, fileName.Length > 0 ? fileName : Path.GetFileNameWithoutExtension(src)));
            WriteFile(target, container.DecryptBody);
        }

        Emit(XfOpCode.DecryptFile, file: src, result: target, name: name);
    }

    /// <summary>
    /// Overwrites the whole file with random bytes, truncates it, renames it to a random name, then deletes it.
    /// A file that is already gone counts as wiped.
    /// </summary>
    private static void Wipe(string path)
    {
        if (File.Exists(path))
        {
            File.SetAttributes(path, FileAttributes.Normal);
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                var buffer = new byte[64 * 1024];
                for (var left = stream.Length; left > 0;)
                {
                    var n = (int)Math.Min(buffer.Length, left);
                    RandomNumberGenerator.Fill(buffer.AsSpan(0, n));
                    stream.Write(buffer, 0, n);
                    left -= n;
                    Program.AddDone(n, path);
                }

                stream.Flush(true);
                stream.SetLength(0);
            }

            var renamed = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path))!, Path.GetRandomFileName());
            File.Move(path, renamed);
            File.Delete(renamed);
        }

        Emit(XfOpCode.WipeFile, file: path);
    }

    /// <summary>
    /// The private-keys JSON from stdin, every private key that a password opens re-encrypted with the first password unless
    /// that one already opens it (status Unlocked); the others unchanged (status Locked). Always the full JSON on stdout; empty in, empty out.
    /// </summary>
    private void UpdatePrivateKeys()
    {
        var json = new StreamReader(Program.StdIn).ReadToEnd();
        if (json.Trim().Length > 0)
        {
            JsonNode root;
            try
            {
                root = JsonNode.Parse(json) ?? throw new JsonException();
            }
            catch (JsonException)
            {
                throw new ToolError(XfStatusCode.FileFormatError, "The private keys JSON does not parse.", XfSubStatusCode.Corrupt);
            }

            foreach (var (key, pair) in Credentials.PrivateKeyEntries(root))
            {
                var rsa = _credentials.OpenPrivateKey((string)pair["private"]!);
                // A key the first password already opens is kept as it is, so unchanged keys read back unchanged.
                if (rsa is not null && _credentials.OpenPrivateKey((string)pair["private"]!, 1) is null)
                {
                    pair["private"] = rsa.ExportEncryptedPkcs8PrivateKeyPem(_credentials.Passwords[0], Credentials.PemEncryption);
                }

                key[Credentials.StatusName] = (int)(rsa is null ? XfEncryptedKeys.PrivateKeyPassword.Locked : XfEncryptedKeys.PrivateKeyPassword.Unlocked);
            }

            Program.StdOut.Write(Encoding.UTF8.GetBytes(root.ToJsonString()));
        }

        Emit(XfOpCode.UpdatePrivateKeys);
    }

    private static void Slip39Split(string secret, int threshold, int shares)
    {
        if (secret.Length == 0 || threshold < 2 || threshold > shares || shares > 255)
        {
            throw new ToolError(XfStatusCode.InvalidArgument, "A non-empty secret and 2 <= threshold <= shares <= 255 are needed.");
        }

        WriteJson(Shamir.Split(secret, threshold, shares));
        Emit(XfOpCode.Slip39Split);
    }

    private static void Slip39Combine(string[] shares)
    {
        var set = Shamir.Combine(shares)
            ?? throw new ToolError(XfStatusCode.Slip39Error, "The shares are invalid, from different sets or too few.");
        WriteJson(set);
        Emit(XfOpCode.Slip39Combine);
    }

    private static void WriteJson<T>(T value)
    {
        Program.StdOut.Write(JsonSerializer.SerializeToUtf8Bytes(value, ShareSetOptions));
    }

    /// <summary>
    /// A new RSA key pair for the e-mail, as the CliIdentity JSON inside a container opened by the password.
    /// </summary>
    private static void CreateKeyPair(string email, string password)
    {
        if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            throw new ToolError(XfStatusCode.InvalidEmail, $"'{email}' is not a valid e-mail address.", file: email);
        }

        using var rsa = RSA.Create(2048);
        var identity = new JsonObject
        {
            ["timestamp"] = DateTime.UtcNow,
            ["useremail"] = email,
            ["keypair"] = new JsonObject
            {
                ["publickey"] = new JsonObject { [Credentials.PemName] = rsa.ExportSubjectPublicKeyInfoPem() },
                ["privatekey"] = new JsonObject { [Credentials.PemName] = rsa.ExportPkcs8PrivateKeyPem() },
            },
        };
        SealToStdOut(Encoding.UTF8.GetBytes(identity.ToJsonString()), $"{email}.json", password);
        Emit(XfOpCode.CreateKeyPair, file: email);
    }

    private static void EncryptKeyPair(string keyName, string password)
    {
        var identity = new MemoryStream();
        Program.StdIn.CopyTo(identity);
        SealToStdOut(identity.ToArray(), $"{keyName}.json", password);
        Emit(XfOpCode.EncryptKeyPair);
    }

    private static void SealToStdOut(byte[] data, string name, string password)
    {
        if (password.Length == 0)
        {
            throw new ToolError(XfStatusCode.NoPassword, "A key pair needs a password.");
        }

        var credentials = new Credentials();
        credentials.Passwords.Add(password);
        var (key, slots) = Container.NewKeys(credentials);
        Container.Write(new MemoryStream(data), Program.StdOut, name, false, key, slots);
        Program.StdOut.Flush();
    }

    /// <summary>
    /// Writes a temp file beside the target and then moves it there, so a failure never destroys the old file.
    /// </summary>
    private void WriteFile(string target, Action<Stream> write)
    {
        var temp = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(target))!, $".{Path.GetRandomFileName()}.tmp");
        try
        {
            using (var output = new FileStream(temp, FileMode.CreateNew, FileAccess.Write))
            {
                write(output);
            }

            File.Move(temp, target, _overwrite);
        }
        finally
        {
            File.Delete(temp);
        }
    }

    /// <summary>
    /// The path itself if nothing is there, else "name (n).ext" with the first free n.
    /// </summary>
    private static string FreeName(string path)
    {
        var (folder, stem, extension) = (Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path), Path.GetExtension(path));
        for (var n = 1; File.Exists(path) || Directory.Exists(path); n++)
        {
            path = Path.Combine(folder, $"{stem} ({n}){extension}");
        }

        return path;
    }
}
