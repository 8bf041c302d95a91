/*
 * Wraps another IBuildUtc and passes through its build time text and beta and debug flags, but
 * always reports a non-GPL build.
 */
using Gardavex.Licensing.Abstractions;

namespace PelneBex.Models.Models;

/// <summary>
/// Decorator around <see cref="IBuildUtc"/>.
/// </summary>
internal class EzBuildUtc : IBuildUtc
{
    private readonly IBuildUtc _buildUtc;

    public EzBuildUtc(IBuildUtc buildUtc)
    {
        _buildUtc = buildUtc;
    }

    /// <summary>
    /// Fixed to false here rather than read from the wrapped instance.
    /// </summary>
    public bool IsGplBuild => false;

    public string BuildUtcText => _buildUtc.BuildUtcText;

    public bool IsBetaBuild => _buildUtc.IsBetaBuild;

    public bool IsDebugBuild => _buildUtc.IsDebugBuild;
}
