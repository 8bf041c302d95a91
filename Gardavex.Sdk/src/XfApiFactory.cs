using ReactiveUI.Primitives.Concurrency;
using Gardavex.Sdk.Abstractions;

namespace Gardavex.Sdk;

[CLSCompliant(false)]
public class XfApiFactory : IXfApiFactory
{
	/// <summary>
	/// Stores the tool path, endpoint name, token file and the two sequencers so that every client
	/// created by this factory shares them.
	/// </summary>
	public XfApiFactory(string xfPath, Func<bool> isLoggedInCallback, string xfSocketOrPipeName, string authTokenFilePath, ISequencer stdioActionsSequencer, ISequencer commandLineSequencer)
	{
		_xfPath = xfPath;
		_isLoggedInCallback = isLoggedInCallback;
		_xfSocketOrPipeName = xfSocketOrPipeName;
		_authTokenFilePath = authTokenFilePath;
		_stdioActionsSequencer = stdioActionsSequencer;
		_commandLineSequencer = commandLineSequencer;
	}

	/// <summary>
	/// An explicit isLoggedIn takes precedence; the callback runs only when it is null, so the
	/// login state is read at creation time, not later.
	/// </summary>
	public IXfApi Create(bool? isLoggedIn = default, CancellationToken cancellationToken = default)
		=> new XfApi(_xfPath, isLoggedIn ?? _isLoggedInCallback(), _xfSocketOrPipeName, _authTokenFilePath, _stdioActionsSequencer, _commandLineSequencer, cancellationToken);

	/// <summary>
	/// Static entry point that needs none of the factory's state.
	/// </summary>
	public static IXfStart Start() => new Implementation.Start();

	private readonly string _xfPath;
	private readonly Func<bool> _isLoggedInCallback;
	private readonly string _xfSocketOrPipeName;
	private readonly string _authTokenFilePath;
	private readonly ISequencer _stdioActionsSequencer;
	private readonly ISequencer _commandLineSequencer;
}
