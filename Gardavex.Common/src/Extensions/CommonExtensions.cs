namespace Gardavex.Common.Extensions;

/// <summary>
/// Extension methods of Gardavex.Common. Callers import this namespace; none of its methods are in use yet.
/// </summary>
public static class CommonExtensions
{
}
