// STAND-IN for the external GardavexCli command-line encryption tool, which can't be had here.
// Written from its callers (Gardavex.Sdk's XfApi/CliBuilder and the program's use of their results; contract in
// ../shared/gaps/sdk-and-tool.md §5-§6). It does the real work with .NET's own cryptography, no canned answers.
// It receives the program's licence token and ignores it; it checks no licence and bypasses none.
//
// Transport: argv "--sdk"; stdin = one JSON header line {"license","debug","workFolder","crashLog","ops":[{"op","args"}]},
// then the caller's data; stdout = data for "+" targets; stderr = one JSON XfMessage per line, the last one Exit.
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Gardavex.Sdk.Models;

namespace GardavexCli;

/// <summary>
/// A hard error: the run stops, and the exit code, sub-status, message and file go out in the last (Exit) line.
/// </summary>
internal sealed class ToolError(XfStatusCode code, string message, XfSubStatusCode sub = XfSubStatusCode.None, string? file = null)
    : Exception(message)
{
    public XfStatusCode Code => code;

    public XfSubStatusCode Sub => sub;

    public string? File => file;
}

internal static class Program
{
    public static readonly Stream StdIn = Console.OpenStandardInput();
    public static readonly Stream StdOut = Console.OpenStandardOutput();
    private static readonly StreamWriter StdErr = new(Console.OpenStandardError(), new UTF8Encoding(false)) { AutoFlush = true };
    private static readonly JsonSerializerOptions MessageOptions = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingDefault };
    private static long _done, _doneAtLastProgress, _ticksAtLastProgress;
    private static volatile bool _stopped;

    private static int Main(string[] args)
    {
        if (args is not ["--sdk"])
        {
            Console.Error.WriteLine("GardavexCli (stand-in): only run by the Gardavex SDK, as 'GardavexCli --sdk'.");
            return (int)XfStatusCode.InvalidArgument;
        }

        string workFolder = string.Empty, crashLog = string.Empty;
        var readsStdin = false;
        var exit = XfStatusCode.Success;
        var last = new XfMessage { OpCode = XfOpCode.Exit };
        // The SDK's Cancel sends SIGTERM: reading stops, and the half-written temp file is removed on the way out.
        using var stop = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => (c.Cancel, _stopped) = (true, true));
        try
        {
            var header = JsonNode.Parse(ReadHeaderLine()) ?? throw new ToolError(XfStatusCode.InvalidArgument, "No header.");
            workFolder = (string?)header["workFolder"] ?? string.Empty;
            crashLog = (string?)header["crashLog"] ?? string.Empty;
            var ops = header["ops"]!.AsArray()
                .Select(o => (Op: (int)o!["op"]!, Args: o["args"]?.AsArray().Select(a => (string)a!).ToArray() ?? []))
                .ToList();
            readsStdin = ops.Any(o => o.Op is XfOpCode.UpdatePrivateKeys or XfOpCode.EncryptKeyPair
                || (o.Op is XfOpCode.EncryptTo or XfOpCode.DecryptTo && o.Args.FirstOrDefault()?.StartsWith('-') == true));
            new Tool(ops).Run();
        }
        catch (ToolError e)
        {
            exit = e.Code;
            (last.SubStatus, last.Message, last.Arg1) = ((int)e.Sub, e.Message, e.File);
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            exit = e is FileNotFoundException or DirectoryNotFoundException ? XfStatusCode.CannotRead : XfStatusCode.CannotWrite;
            last.Message = e.Message;
        }
        catch (Exception e)
        {
            exit = XfStatusCode.InternalError;
            last.Message = e.Message;
            if (workFolder.Length > 0 && crashLog.Length > 0)
            {
                try { File.WriteAllText(Path.Combine(workFolder, crashLog), e.ToString()); } catch (IOException) { }
            }
        }

        // The caller writes its data while we run; reading it to the end keeps its writer from a broken pipe.
        if (readsStdin)
        {
            try { StdIn.CopyTo(Stream.Null); } catch (IOException) { }
        }

        StdOut.Flush();
        last.Status = (int)exit;
        last.StatusName = exit.ToString();
        Emit(last);
        return (int)exit;
    }

    /// <summary>
    /// Byte by byte up to '\n', so that none of the binary data behind the header is consumed.
    /// </summary>
    private static string ReadHeaderLine()
    {
        var line = new MemoryStream();
        for (var b = StdIn.ReadByte(); b is not -1 and not '\n'; b = StdIn.ReadByte())
        {
            line.WriteByte((byte)b);
        }

        return Encoding.UTF8.GetString(line.ToArray());
    }

    /// <summary>
    /// Writes one single-line JSON message to stderr, carrying the run's cumulative TotalDone.
    /// </summary>
    public static void Emit(XfMessage message)
    {
        message.TotalDone = _done;
        message.Utc = DateTime.UtcNow;
        StdErr.WriteLine(JsonSerializer.Serialize(message, MessageOptions));
    }

    public static void ThrowIfStopped()
    {
        if (_stopped)
        {
            throw new ToolError(XfStatusCode.Canceled, "Canceled.");
        }
    }

    /// <summary>
    /// Counts work done (bytes read or wiped) and sends a Progress line at most every 100 ms or 1 MiB.
    /// </summary>
    public static void AddDone(long bytes, string file)
    {
        _done += bytes;
        if (_done - _doneAtLastProgress >= 1 << 20 || Environment.TickCount64 - _ticksAtLastProgress >= 100)
        {
            (_doneAtLastProgress, _ticksAtLastProgress) = (_done, Environment.TickCount64);
            Emit(new XfMessage { OpCode = XfOpCode.Progress, Arg1 = file });
        }
    }
}

/// <summary>
/// Counts the bytes read from the wrapped stream as work done; it never disposes that stream.
/// </summary>
internal sealed class CountingStream(Stream inner, string file) : ReadOnlyStream
{

    public override int Read(byte[] buffer, int offset, int count)
    {
        Program.ThrowIfStopped();
        var n = inner.Read(buffer, offset, count);
        Program.AddDone(n, file);
        return n;
    }
}

/// <summary>
/// A stream that is only read from start to end.
/// </summary>
internal abstract class ReadOnlyStream : Stream
{
    public override bool CanRead => true;
    public override bool CanSeek => false;
    public override bool CanWrite => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public override void Flush() { }
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();
    public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}
