namespace Gardavex.Sdk.Abstractions;

public interface IXfApiFactory
{
	IXfApi Create(bool? isLoggedIn = default, CancellationToken cancellationToken = default);
}
