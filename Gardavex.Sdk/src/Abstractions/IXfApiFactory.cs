/*
 * Creates IXfApi instances; debug and the cancellation token are optional.
 */
namespace Gardavex.Sdk.Abstractions;

public interface IXfApiFactory
{
	IXfApi Create(bool? debug = default, CancellationToken cancellationToken = default);
}
