namespace Gardavex.Common.Abstractions;

/// <summary>
/// A live value together with the means to save it.
/// </summary>
public interface IPersistentData<T>
{
    T Value { get; }

    /// <summary>
    /// Opens a scope that saves the value when disposed, if it changed since it was last loaded or saved.
    /// </summary>
    IEditScope<T> BeginEdit();
}
