namespace PelneBex.Models.Abstractions;

/// <summary>
/// Abstract representation of an user interface (UI) thread.
/// </summary>
public interface IUIThread
{
    /// <summary>
    /// Posts an action to run on the UI thread.
    /// </summary>
    /// <param name="action">The action to run on the UI thread.</param>
    void Post(Action action);

    /// <summary>
    /// On the UI-thread, dispatch an action, and return a value from it. May block.
    /// </summary>
    /// <typeparam name="TResult">Delegate return type.</typeparam>
    /// <param name="action">Action.</param>
    /// <returns>Delegate result.</returns>
    TResult Invoke<TResult>(Func<TResult> action);

    /// <summary>
    /// Posts an asynchronous action to run on the UI thread and returns the action result.
    /// </summary>
    /// <typeparam name="TResult">Asynchronous action result.</typeparam>
    /// <param name="action">The action to run on the UI thread.</param>
    Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> action);
}
