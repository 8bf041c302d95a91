using ReactiveUI.Primitives.Concurrency;
using Gardavex.Sdk.Abstractions;

namespace Gardavex.Sdk;

[CLSCompliant(false)]
public class XfApiFactory : IXfApiFactory
{
	/// <summary>
	/// Stores the values for the tool's header line, the debug callback and the two sequencers so that every client
	/// created by this factory shares them.
	/// </summary>
	public XfApiFactory(string xfPath, Func<bool> debugEnabledCallback, string workFolder, string crashLogName, ISequencer taskpoolSequencer, ISequencer mainThreadSequencer)
	{
		_xfPath = xfPath;
		_debugEnabledCallback = debugEnabledCallback;
		_workFolder = workFolder;
		_crashLogName = crashLogName;
		_taskpoolSequencer = taskpoolSequencer;
		_mainThreadSequencer = mainThreadSequencer;
	}

	/// <summary>
	/// An explicit debug takes precedence; the callback runs only when it is null, so the
	/// debug setting is read at creation time, not later.
	/// </summary>
	public IXfApi Create(bool? debug = default, CancellationToken cancellationToken = default)
		=> new XfApi(_xfPath, debug ?? _debugEnabledCallback(), _workFolder, _crashLogName, _taskpoolSequencer, _mainThreadSequencer, cancellationToken);

	/// <summary>
	/// Static entry point that needs none of the factory's state.
	/// </summary>
	public static IXfStart Start() => new Implementation.Start();

	private readonly string _xfPath;
	private readonly Func<bool> _debugEnabledCallback;
	private readonly string _workFolder;
	private readonly string _crashLogName;
	private readonly ISequencer _taskpoolSequencer;
	private readonly ISequencer _mainThreadSequencer;
}
