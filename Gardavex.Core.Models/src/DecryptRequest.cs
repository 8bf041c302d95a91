/*
 * Bundles a list of identities with a progress sink for a decrypt operation, storing both
 * references unchecked.
 */
namespace Gardavex.Core.Models;

public sealed record DecryptRequest
{
    public DecryptRequest(IReadOnlyList<Identity> identities, IProgress<Progress> progress)
    {
        Identities = identities;
        Progress = progress;
    }

    public IReadOnlyList<Identity> Identities { get; }
    public IProgress<Progress> Progress { get; }
}
