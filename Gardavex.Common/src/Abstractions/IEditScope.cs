namespace Gardavex.Common.Abstractions;

/// <summary>
/// An edit of a persistent value; disposing it saves the value if it changed.
/// </summary>
public interface IEditScope<T> : IAsyncDisposable
{
    T Value { get; }

    /// <summary>
    /// Saves the value now if it changed, or always when <paramref name="force"/> is true.
    /// </summary>
    Task SaveAsync(bool force = false);
}
