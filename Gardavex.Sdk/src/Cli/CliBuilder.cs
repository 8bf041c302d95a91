using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Text.Json;
using ReactiveUI.Primitives;
using ReactiveUI.Primitives.Concurrency;
using ReactiveUI.Primitives.Disposables;
using ReactiveUI.Primitives.Signals;
using Gardavex.Sdk.Implementation;
using Gardavex.Sdk.Implementation.Json;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk.Cli;

/// <summary>
/// Collects the ops of one tool run and runs the tool beside the program: argv "--sdk", stdin = a JSON header line and
/// then the caller's bytes, stdout = output for "+" targets, stderr = one JSON <see cref="XfMessage"/> per line.
/// </summary>
internal sealed class CliBuilder(
	string license,
	bool debug,
	string workFolder,
	string crashLogName,
	ISequencer taskpool,
	ISequencer mainThread,
	CancellationToken cancellationToken,
	string toolName = "GardavexCli")
{
	private readonly List<(int Op, string[] Args)> _ops = [];
	private readonly string[] _startArgs = new Start().StartArgs(toolName);
	private Action<XfMessage>? _onVersion;

	/// <summary>
	/// The resolved tool path (the last start argument), also when the tool is missing.
	/// </summary>
	public string CliToolFullName => _startArgs[^1];

	public CliBuilder Add(int opCode, params string[] args)
	{
		_ops.Add((opCode, args));
		return this;
	}

	public CliBuilder CliVersion(Action<XfMessage> onVersion)
	{
		_onVersion = onVersion;
		return Add(XfOpCode.CliVersion);
	}

	public CliBuilder Credentials(XfCredentials credentials)
	{
		SetPasswords(credentials.Passwords).SetKeyPairFullNames(credentials.KeyPairFullNames);
		AddEach(XfOpCode.PublicKey, credentials.PublicKeyFullNames);
		AddEach(XfOpCode.PrivateKeys, credentials.PrivateKeyFullNames);
		return AddEach(XfOpCode.PublicKeyEmail, credentials.PublicKeyEmails);
	}

	public CliBuilder SetPasswords(IEnumerable<string> passwords) => AddEach(XfOpCode.Password, passwords);

	public CliBuilder SetKeyPairFullNames(IEnumerable<string> keyPairFullNames) => AddEach(XfOpCode.KeyPair, keyPairFullNames);

	public CliBuilder SetCompression(bool compress) => Add(compress ? XfOpCode.Compress : XfOpCode.NoCompress);

	public CliBuilder Overwrite() => Add(XfOpCode.Overwrite);

	public CliBuilder EncryptLike(string existing) => Add(XfOpCode.EncryptLike, existing);

	public CliBuilder EncryptFile(string source, string target) => Add(XfOpCode.EncryptTo, source, target);

	public CliBuilder WipeFile(string fullName) => Add(XfOpCode.WipeFile, fullName);

	public CliBuilder Begin() => Add(XfOpCode.Begin);

	public CliBuilder End() => Add(XfOpCode.End);

	public CliBuilder DecryptFileToFolder(string encrypted, string folder = "") => Add(XfOpCode.DecryptFile, encrypted, folder);

	public CliBuilder UpdatePrivateKeys() => Add(XfOpCode.UpdatePrivateKeys);

	public CliBuilder Slip39Split(string secret, int threshold, int shares)
		=> Add(XfOpCode.Slip39Split, secret, threshold.ToString(CultureInfo.InvariantCulture), shares.ToString(CultureInfo.InvariantCulture));

	public CliBuilder Slip39Combine(IEnumerable<string> shares) => Add(XfOpCode.Slip39Combine, shares.ToArray());

	public CliBuilder CreateKeyPair(string email, string password) => Add(XfOpCode.CreateKeyPair, email, password);

	public CliBuilder EncryptKeyPair(string keyName, string password)
		=> Add(XfOpCode.EncryptKeyPair, keyName, password);

	public IObservable<XfMessage> Execute(Action<XfMessage> progress) => Execute(Stream.Null, Stream.Null).Do(progress);

	/// <summary>
	/// Cold: each subscription runs the tool once on the task pool; messages, the version callback and the end of the run
	/// arrive in order on the main-thread sequencer. A non-zero exit fails with XfException(exit code), cancelling kills
	/// the tool and fails with code 12, a missing tool fails with CliToolNotFound.
	/// </summary>
	public IObservable<XfMessage> Execute(Stream stdin, Stream stdout)
	{
		return Signal.Create<XfMessage>(observer =>
			{
				var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
				taskpool.Schedule(() => _ = RunAsync(observer, stdin, stdout, cts.Token));
				return new CancellationDisposable(cts);
			})
			.ObserveOn(mainThread)
			.Do(m =>
			{
				if (m.OpCode == XfOpCode.CliVersion)
				{
					_onVersion?.Invoke(m);
				}
			});
	}

	private CliBuilder AddEach(int opCode, IEnumerable<string> values)
	{
		foreach (var value in values)
		{
			Add(opCode, value);
		}
		return this;
	}

	private async Task RunAsync(IObserver<XfMessage> observer, Stream stdin, Stream stdout, CancellationToken ct)
	{
		try
		{
			await RunToolAsync(observer, stdin, stdout, ct);
			observer.OnCompleted();
		}
		catch (Exception ex)
		{
			observer.OnError(ct.IsCancellationRequested ? new XfException(XfStatus.OperationCanceled, "Canceled") : ex);
		}
	}

	private async Task RunToolAsync(IObserver<XfMessage> observer, Stream stdin, Stream stdout, CancellationToken ct)
	{
		ct.ThrowIfCancellationRequested();
		if (!File.Exists(CliToolFullName))
		{
			throw new XfException((int)XfStatusCode.CliToolNotFound, $"GardavexCli not found at {CliToolFullName}");
		}

		var startInfo = new ProcessStartInfo(_startArgs[0])
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			StandardErrorEncoding = Encoding.UTF8,
			UseShellExecute = false,
		};
		foreach (var arg in _startArgs.Skip(1).Append("--sdk"))
		{
			startInfo.ArgumentList.Add(arg);
		}

		using var process = new Process { StartInfo = startInfo };
		try
		{
			process.Start();
		}
		catch (Win32Exception ex)
		{
			throw new XfException((int)XfStatusCode.CliToolNotFound, $"GardavexCli not found at {CliToolFullName}", ex);
		}

		using var kill = ct.Register(() => Stop(process));

		var header = CliHeader.ToJsonLine(license, debug, workFolder, crashLogName, _ops);
		var input = Task.Run(() => WriteInputAsync(process.StandardInput.BaseStream, header, stdin));
		var output = process.StandardOutput.BaseStream.CopyToAsync(stdout);

		var text = new StringBuilder();
		XfMessage? failure = null;
		while (await process.StandardError.ReadLineAsync() is { } line)
		{
			var message = Parse(line);
			if (message == null)
			{
				text.AppendLine(line);
				continue;
			}
			if (message.Status is not (XfStatus.Success or XfStatus.UserCancelled))
			{
				failure = message;
			}
			observer.OnNext(message);
		}

		await output;
		await input;
		await process.WaitForExitAsync(CancellationToken.None);
		ct.ThrowIfCancellationRequested();

		var exitCode = process.ExitCode;
		if (exitCode != 0)
		{
			var message = failure?.Message ?? (text.Length > 0 ? text.ToString().Trim() : $"GardavexCli exited with {exitCode}");
			string[] args = [.. new[] { failure?.Arg1, failure?.Arg2 }.Where(a => !string.IsNullOrEmpty(a)).Select(a => a!)];
			throw new XfException(exitCode, (XfSubStatusCode)(failure?.SubStatus ?? 0), message, args);
		}
	}

	/// <summary>
	/// Asks the tool to stop (SIGTERM outside Windows, so it removes what it has half written) and kills it when it is
	/// still running two seconds later.
	/// </summary>
	private static void Stop(Process process)
	{
		try
		{
			if (OperatingSystem.IsWindows() || kill(process.Id, 15) != 0 || !process.WaitForExit(2000))
			{
				process.Kill(entireProcessTree: true);
			}
		}
		catch (InvalidOperationException)
		{
		}
	}

	[System.Runtime.InteropServices.DllImport("libc", SetLastError = true)]
	private static extern int kill(int pid, int signal);

	/// <summary>
	/// The header line, then the caller's bytes; a tool that exits without reading them closes the pipe, which is fine.
	/// </summary>
	private static async Task WriteInputAsync(Stream toolInput, byte[] header, Stream stdin)
	{
		try
		{
			await toolInput.WriteAsync(header);
			await stdin.CopyToAsync(toolInput);
			toolInput.Close();
		}
		catch (IOException)
		{
		}
	}

	private static XfMessage? Parse(string line)
	{
		try
		{
			return JsonSerializer.Deserialize(line, typeof(XfMessage), SourceGenerationContext.Custom) as XfMessage;
		}
		catch (JsonException)
		{
			return null;
		}
	}
}
