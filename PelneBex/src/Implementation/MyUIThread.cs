/*
 * Forwards IUIThread calls to Avalonia's Dispatcher.UIThread: Post queues the action without
 * waiting, Invoke runs the function there and returns its result, and InvokeAsync yields the
 * function's task result.
 */
namespace PelneBex.Implementation;

using Models.Abstractions;
using Avalonia.Threading;

/// <summary>
/// Avalonia implementation of IUIThread.
/// </summary>
internal class MyUIThread : IUIThread
{
    /// <inheritdoc/>
    public void Post(Action action)
    {
        Dispatcher.UIThread.Post(action);
    }

    /// <inheritdoc/>
    public TResult Invoke<TResult>(Func<TResult> function)
    {
        return Dispatcher.UIThread.Invoke(function);
    }

    /// <inheritdoc/>
    public Task<TResult> InvokeAsync<TResult>(Func<Task<TResult>> function)
    {
        return Dispatcher.UIThread.InvokeAsync(function);
    }
}
