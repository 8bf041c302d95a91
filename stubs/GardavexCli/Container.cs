// Part of the GardavexCli STAND-IN (see Program.cs): the encrypted container, the credentials and ASCII armor.
//
// Container: MagicGuid bytes (16) | version 1 (1) | header length (4, LE) | header JSON | body chunks.
// Header: {"slots":[{"kind":"pw","salt","iter","key"} | {"kind":"rsa","thumb","key"}],"iv","meta"}; every slot wraps the
// same random 32-byte data key (pw: AES-GCM under PBKDF2-SHA256(password, salt, iter); rsa: RSA-OAEP-SHA256, thumb =
// hex SHA-256 of the SubjectPublicKeyInfo). meta = AES-GCM(data key, {"name","deflate"}), so the stored name is known
// only once a credential fits. Body: the plaintext (deflated if "deflate") in AES-256-GCM chunks of up to 64 KiB under
// HMAC-SHA256(data key, iv), each framed as flag (1 = last, also the associated data) | length (4, LE) | ciphertext | tag,
// with the chunk index as nonce.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Gardavex.Sdk.Models;

namespace GardavexCli;

internal sealed class Container
{
    /// <summary>
    /// MagicGuid.Value of PelneBex.Models: the program knows an encrypted file by these first 16 bytes.
    /// </summary>
    private static readonly byte[] Magic = new Guid("2E07B9C0-934F-46F1-A015-792CA1D9E821").ToByteArray();
    private const int ChunkSize = 64 * 1024, TagSize = 16, Iterations = 100_000;

    private readonly Stream _body;
    private readonly JsonNode _header;

    private Container(Stream body, JsonNode header) => (_body, _header) = (body, header);

    public JsonArray Slots => _header["slots"]!.AsArray();

    public byte[]? DataKey { get; private set; }

    public string Name { get; private set; } = string.Empty;

    private bool Deflate { get; set; }

    private static ToolError Corrupt(string? file) => new(XfStatusCode.FileFormatError, "The encrypted data is damaged.", XfSubStatusCode.Corrupt, file);

    /// <summary>
    /// Reads the header; input that is empty, not encrypted or damaged ends the run with exit 6.
    /// </summary>
    public static Container Read(Stream input, string? file)
    {
        var magic = new byte[Magic.Length];
        var read = input.ReadAtLeast(magic, magic.Length, false);
        if (read == 0)
        {
            throw new ToolError(XfStatusCode.FileFormatError, "The input is empty.", XfSubStatusCode.ZeroLength, file);
        }

        if (read < magic.Length || !magic.AsSpan().SequenceEqual(Magic))
        {
            throw new ToolError(XfStatusCode.FileFormatError, "The input is not encrypted.", XfSubStatusCode.NotEncrypted, file);
        }

        var prefix = new byte[5];
        if (input.ReadAtLeast(prefix, 5, false) < 5 || prefix[0] != 1 || BitConverter.ToInt32(prefix, 1) is <= 0 or > 1 << 24)
        {
            throw Corrupt(file);
        }

        var header = new byte[BitConverter.ToInt32(prefix, 1)];
        try
        {
            input.ReadExactly(header);
            var node = JsonNode.Parse(header);
            return node?["slots"] is JsonArray && node["iv"] is not null && node["meta"] is not null ? new Container(input, node) : throw Corrupt(file);
        }
        catch (Exception e) when (e is EndOfStreamException or JsonException)
        {
            throw Corrupt(file);
        }
    }

    /// <summary>
    /// Tries the passwords against the password slots and the private keys against the RSA slots with their thumbprint.
    /// A failing tag means "does not fit"; on a fit the data key, the stored name and the deflate flag are set.
    /// </summary>
    public bool Unlock(Credentials credentials, bool passwordsOnly = false)
    {
        foreach (var slot in Slots)
        {
            var wrapped = Convert.FromBase64String((string)slot!["key"]!);
            if ((string?)slot["kind"] == "pw")
            {
                var salt = Convert.FromBase64String((string)slot["salt"]!);
                foreach (var password in credentials.Passwords)
                {
                    if (Open(credentials.Kek(password, salt, (int)slot["iter"]!), wrapped) is { } key)
                    {
                        return Accept(key);
                    }
                }
            }
            else if ((string?)slot["kind"] == "rsa" && !passwordsOnly)
            {
                foreach (var rsa in credentials.PrivateKeys().Where(r => Thumbprint(r) == (string?)slot["thumb"]))
                {
                    try
                    {
                        return Accept(rsa.Decrypt(wrapped, RSAEncryptionPadding.OaepSHA256));
                    }
                    catch (CryptographicException)
                    {
                    }
                }
            }
        }

        return false;
    }

    private bool Accept(byte[] key)
    {
        var meta = Open(key, Convert.FromBase64String((string)_header["meta"]!)) ?? throw Corrupt(null);
        var node = JsonNode.Parse(meta)!;
        (DataKey, Name, Deflate) = (key, (string?)node["name"] ?? string.Empty, (bool?)node["deflate"] ?? false);
        return true;
    }

    /// <summary>
    /// Decrypts (and inflates) the body into the output; a failing tag or a missing last chunk is exit 6 Corrupt.
    /// </summary>
    public void DecryptBody(Stream output)
    {
        var reader = new ChunkReader(_body, HMACSHA256.HashData(DataKey!, Convert.FromBase64String((string)_header["iv"]!)));
        try
        {
            if (Deflate)
            {
                using var inflate = new DeflateStream(reader, CompressionMode.Decompress);
                inflate.CopyTo(output);
            }
            else
            {
                reader.CopyTo(output);
            }
        }
        catch (Exception e) when (e is AuthenticationTagMismatchException or InvalidDataException or EndOfStreamException)
        {
            throw Corrupt(null);
        }
    }

    /// <summary>
    /// A new random data key with one slot per password and one per public key; none at all is exit 90.
    /// </summary>
    public static (byte[] Key, JsonArray Slots) NewKeys(Credentials credentials)
    {
        var key = RandomNumberGenerator.GetBytes(32);
        var slots = new JsonArray();
        foreach (var password in credentials.Passwords)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            var wrapped = Seal(credentials.Kek(password, salt, Iterations), key);
            slots.Add(new JsonObject { ["kind"] = "pw", ["salt"] = Convert.ToBase64String(salt), ["iter"] = Iterations, ["key"] = Convert.ToBase64String(wrapped) });
        }

        foreach (var rsa in credentials.PublicKeys().DistinctBy(Thumbprint))
        {
            var wrapped = rsa.Encrypt(key, RSAEncryptionPadding.OaepSHA256);
            slots.Add(new JsonObject { ["kind"] = "rsa", ["thumb"] = Thumbprint(rsa), ["key"] = Convert.ToBase64String(wrapped) });
        }

        return slots.Count > 0 ? (key, slots) : throw new ToolError(XfStatusCode.NoPassword, "No password or public key to encrypt with.");
    }

    public static void Write(Stream clear, Stream output, string name, bool deflate, byte[] key, JsonArray slots)
    {
        var iv = RandomNumberGenerator.GetBytes(16);
        var meta = Seal(key, JsonSerializer.SerializeToUtf8Bytes(new JsonObject { ["name"] = name, ["deflate"] = deflate }));
        var header = Encoding.UTF8.GetBytes(new JsonObject
        {
            ["slots"] = slots.DeepClone(),
            ["iv"] = Convert.ToBase64String(iv),
            ["meta"] = Convert.ToBase64String(meta),
        }.ToJsonString());
        output.Write(Magic);
        output.WriteByte(1);
        output.Write(BitConverter.GetBytes(header.Length));
        output.Write(header);

        var writer = new ChunkWriter(output, HMACSHA256.HashData(key, iv));
        if (deflate)
        {
            using var compress = new DeflateStream(writer, CompressionLevel.Optimal, leaveOpen: true);
            clear.CopyTo(compress);
        }
        else
        {
            clear.CopyTo(writer);
        }

        writer.Finish();
    }

    public static string Thumbprint(RSA rsa) => Convert.ToHexStringLower(SHA256.HashData(rsa.ExportSubjectPublicKeyInfo()));

    /// <summary>
    /// AES-GCM with a random nonce: nonce (12) | ciphertext | tag (16).
    /// </summary>
    private static byte[] Seal(byte[] key, byte[] plain)
    {
        var sealedData = new byte[12 + plain.Length + TagSize];
        RandomNumberGenerator.Fill(sealedData.AsSpan(0, 12));
        using var aes = new AesGcm(key, TagSize);
        aes.Encrypt(sealedData.AsSpan(0, 12), plain, sealedData.AsSpan(12, plain.Length), sealedData.AsSpan(12 + plain.Length));
        return sealedData;
    }

    private static byte[]? Open(byte[] key, byte[] sealedData)
    {
        if (sealedData.Length < 12 + TagSize)
        {
            return null;
        }

        var plain = new byte[sealedData.Length - 12 - TagSize];
        using var aes = new AesGcm(key, TagSize);
        try
        {
            aes.Decrypt(sealedData.AsSpan(0, 12), sealedData.AsSpan(12, plain.Length), sealedData.AsSpan(12 + plain.Length), plain);
            return plain;
        }
        catch (AuthenticationTagMismatchException)
        {
            return null;
        }
    }

    private static byte[] Nonce(long index)
    {
        var nonce = new byte[12];
        BitConverter.TryWriteBytes(nonce, index);
        return nonce;
    }

    /// <summary>
    /// Buffers the plaintext into 64 KiB chunks; a full chunk goes out only when more data follows, so the last one is flagged.
    /// </summary>
    private sealed class ChunkWriter(Stream output, byte[] key) : Stream
    {
        private readonly AesGcm _aes = new(key, TagSize);
        private readonly byte[] _buffer = new byte[ChunkSize];
        private int _count;
        private long _index;

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                if (_count == ChunkSize)
                {
                    WriteChunk(last: false);
                }

                var n = Math.Min(count, ChunkSize - _count);
                Buffer.BlockCopy(buffer, offset, _buffer, _count, n);
                (_count, offset, count) = (_count + n, offset + n, count - n);
            }
        }

        public void Finish() => WriteChunk(last: true);

        private void WriteChunk(bool last)
        {
            var frame = new byte[5 + _count + TagSize];
            frame[0] = last ? (byte)1 : (byte)0;
            BitConverter.TryWriteBytes(frame.AsSpan(1), _count);
            _aes.Encrypt(Nonce(_index++), _buffer.AsSpan(0, _count), frame.AsSpan(5, _count), frame.AsSpan(5 + _count), frame.AsSpan(0, 1));
            output.Write(frame);
            _count = 0;
        }
    }

    private sealed class ChunkReader(Stream input, byte[] key) : ReadOnlyStream
    {
        private readonly AesGcm _aes = new(key, TagSize);
        private byte[] _plain = [];
        private int _position;
        private long _index;
        private bool _last;

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (_position == _plain.Length && !_last)
            {
                ReadChunk();
            }

            var n = Math.Min(count, _plain.Length - _position);
            Buffer.BlockCopy(_plain, _position, buffer, offset, n);
            _position += n;
            return n;
        }

        private void ReadChunk()
        {
            var prefix = new byte[5];
            input.ReadExactly(prefix);
            var length = BitConverter.ToInt32(prefix, 1);
            if (prefix[0] > 1 || length is < 0 or > ChunkSize)
            {
                throw new InvalidDataException();
            }

            var cipher = new byte[length + TagSize];
            input.ReadExactly(cipher);
            _plain = new byte[length];
            _position = 0;
            _aes.Decrypt(Nonce(_index++), cipher.AsSpan(0, length), cipher.AsSpan(length), _plain, prefix.AsSpan(0, 1));
            _last = prefix[0] == 1;
        }
    }
}

/// <summary>
/// The credentials from the Password, KeyPair, PublicKey and PrivateKeys ops; the first password is the primary one.
/// </summary>
internal sealed class Credentials
{
    /// <summary>Name of the PEM text inside CliIdentity's publickey/privatekey objects.</summary>
    public const string PemName = "pem";

    /// <summary>Name of an EncryptedKey's numeric PrivateKeyPassword status in the private-keys JSON.</summary>
    public const string StatusName = "status";

    public static readonly PbeParameters PemEncryption = new(PbeEncryptionAlgorithm.Aes256Cbc, HashAlgorithmName.SHA256, 100_000);

    private readonly Dictionary<string, byte[]> _keks = [];
    private List<(string Public, string Private)>? _keyPairs;
    private List<RSA>? _privateKeys;

    public List<string> Passwords { get; } = [];

    public List<string> KeyPairFiles { get; } = [];

    public List<string> PublicKeyFiles { get; } = [];

    public List<string> PrivateKeysFiles { get; } = [];

    public byte[] Kek(string password, byte[] salt, int iterations)
    {
        var id = $"{iterations}:{Convert.ToBase64String(salt)}:{password}";
        if (!_keks.TryGetValue(id, out var kek))
        {
            _keks[id] = kek = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, 32);
        }

        return kek;
    }

    /// <summary>
    /// From the key-pair blobs (opened with the passwords) and from the PEM files.
    /// </summary>
    public IEnumerable<RSA> PublicKeys()
    {
        return KeyPairs().Select(k => k.Public).Concat(PublicKeyFiles.Select(File.ReadAllText)).Select(FromPem);
    }

    /// <summary>
    /// From the key-pair blobs, and from the private-keys JSON files (each private key opened with a password).
    /// </summary>
    public List<RSA> PrivateKeys()
    {
        return _privateKeys ??= KeyPairs().Select(k => FromPem(k.Private))
            .Concat(PrivateKeysFiles
                .Select(f => JsonNode.Parse(File.ReadAllText(f)))
                .SelectMany(root => root is null ? [] : PrivateKeyEntries(root))
                .Select(e => OpenPrivateKey((string?)e.Pair["private"] ?? string.Empty))
                .OfType<RSA>())
            .ToList();
    }

    /// <summary>
    /// An encrypted PKCS#8 PEM opened with the first password that fits, or null.
    /// </summary>
    public RSA? OpenPrivateKey(string pem, int passwords = int.MaxValue)
    {
        foreach (var password in Passwords.Take(passwords))
        {
            var rsa = RSA.Create();
            try
            {
                rsa.ImportFromEncryptedPem(pem, password);
                return rsa;
            }
            catch (Exception e) when (e is CryptographicException or ArgumentException)
            {
                rsa.Dispose();
            }
        }

        return null;
    }

    /// <summary>
    /// Every key of every account: {"accounts":[{"user","keys":[{…,"keypair":{"public","private"},"status"}]}]}.
    /// The key-pair object is found as the key's member that holds "private".
    /// </summary>
    public static IEnumerable<(JsonObject Key, JsonObject Pair)> PrivateKeyEntries(JsonNode root)
    {
        return from account in (root["accounts"] as JsonArray ?? []).OfType<JsonObject>()
            from key in (account["keys"] as JsonArray ?? []).OfType<JsonObject>()
            let pair = key.Select(p => p.Value).OfType<JsonObject>().FirstOrDefault(o => o["private"] is JsonValue)
            where pair is not null
            select (key, pair);
    }

    private static RSA FromPem(string pem)
    {
        var rsa = RSA.Create();
        rsa.ImportFromPem(pem);
        return rsa;
    }

    /// <summary>
    /// The key-pair blobs that a password opens, as (public PEM, private PEM) from their CliIdentity JSON.
    /// </summary>
    private List<(string Public, string Private)> KeyPairs()
    {
        if (_keyPairs is not null)
        {
            return _keyPairs;
        }

        _keyPairs = [];
        foreach (var file in KeyPairFiles)
        {
            using var input = File.OpenRead(file);
            var container = Container.Read(input, file);
            if (!container.Unlock(this, passwordsOnly: true))
            {
                continue;
            }

            var json = new MemoryStream();
            container.DecryptBody(json);
            var keys = JsonNode.Parse(json.ToArray())?["keypair"];
            _keyPairs.Add((Pem(keys?["publickey"]), Pem(keys?["privatekey"])));
        }

        return _keyPairs;

        static string Pem(JsonNode? key) => key is JsonObject o ? (string?)o[PemName] ?? string.Empty : (string?)key ?? string.Empty;
    }
}

/// <summary>
/// Base64 of the container in 64-character lines between BEGIN/END markers; text around them is ignored.
/// </summary>
internal static class Armor
{
    private const string Begin = "-----BEGIN GARDAVEX MESSAGE-----", End = "-----END GARDAVEX MESSAGE-----";

    public static void Encode(byte[] container, Stream output)
    {
        var text = new StringBuilder(Begin).Append('\n');
        foreach (var line in Convert.ToBase64String(container).Chunk(64))
        {
            text.Append(line).Append('\n');
        }

        output.Write(Encoding.UTF8.GetBytes(text.Append(End).Append('\n').ToString()));
    }

    public static Stream Decode(Stream input)
    {
        var text = new StreamReader(input).ReadToEnd();
        var begin = text.IndexOf(Begin, StringComparison.Ordinal);
        var end = begin < 0 ? -1 : text.IndexOf(End, begin, StringComparison.Ordinal);
        if (end < 0)
        {
            throw text.Trim().Length == 0
                ? new ToolError(XfStatusCode.FileFormatError, "The input is empty.", XfSubStatusCode.ZeroLength)
                : new ToolError(XfStatusCode.FileFormatError, "The input holds no encrypted message.", XfSubStatusCode.NotEncrypted);
        }

        var base64 = string.Concat(text[(begin + Begin.Length)..end].Where(c => !char.IsWhiteSpace(c)));
        try
        {
            return new MemoryStream(Convert.FromBase64String(base64));
        }
        catch (FormatException)
        {
            throw new ToolError(XfStatusCode.FileFormatError, "The encrypted message is damaged.", XfSubStatusCode.Corrupt);
        }
    }
}
