/*
 * Base window for dialogs that resolves a view model of type T from its own dependency-injection
 * scope and exposes the dialog's outcome as an awaitable task. The constructor creates the scope,
 * makes the scoped view model the DataContext and hands it a clipboard and menu-helper factory
 * from the platform service. Complete closes the window at most once and sets CompletedTask at
 * most once, so callers await the result. Closing the window another way, or pressing Escape,
 * yields DefaultResult. DisposeAsync releases the scope first, then every registered async
 * disposable.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Avalonia;
using ReactiveUI.Primitives;
using Avalonia;
using Avalonia.Input;
using Avalonia.Controls;
using Avalonia.Media;
using PelneBex;
using PelneBex.Models;
using PelneBex.Abstractions;


namespace PelneBex;

public abstract class DialogBase<T, TResult> : ReactiveWindow<T>, IAsyncDisposable where T : ViewModelBase
{
    /// <summary>
    /// Subclasses add items here; DisposeAsyncCore disposes them in order after the scope and then
    /// clears the list.
    /// </summary>
    protected IList<IAsyncDisposable> AsyncDisposables { get; } = [];

    private AsyncServiceScope? _scope;
    private readonly TaskCompletionSource<TResult> _taskCompletionSource = new();

    public class StaticIconIndexer
    {
        /// <summary>
        /// Throws ArgumentException when the key is missing; a resource of another type fails the
        /// cast with InvalidCastException instead.
        /// </summary>
        public StreamGeometry this[string key] => Application.Current!.Styles.TryGetResource(key, null, out var obj)
            ? (StreamGeometry)obj!
            : throw new ArgumentException($"Resource '{key}' not found.", nameof(key));
    }
    public StaticIconIndexer StaticIcon { get; } = new();

    private DialogBase(AsyncServiceScope scope)
    {
        _scope = scope;
        // Setting DataContext is what makes base.ViewModel non-null, which the ViewModel accesses
        // on the next lines rely on.
        DataContext = ModelServices.Scoped<T>(scope);

        var avaloniaPlatform = ModelServices.Scoped<IAvaloniaPlatform>(scope);
        ViewModel.Clipboard = avaloniaPlatform.CreateClipboard(this);
        ViewModel.CreateMenuHelper = avaloniaPlatform.CreateMenuHelper;
    }

    /// <summary>
    /// Each dialog instance gets a fresh scope, so scoped services are not shared between dialogs
    /// and are released in DisposeAsyncCore.
    /// </summary>
    protected DialogBase() : this(ModelServices.Scope())
    {
    }

    public new T ViewModel => base.ViewModel ?? throw new InvalidOperationException("ViewModel should never be null here, it's set indirectly via DataContext in the constructor.");

    protected virtual bool AllowEscape => true;
    /// <summary>
    /// A string result defaults to an empty string instead of null; other types get default, for
    /// example 0 for int or null for a class.
    /// </summary>
    protected virtual TResult DefaultResult => typeof(TResult) == typeof(string) ? (TResult)(object)string.Empty : default!;

    protected virtual void WhenOpened(Action<IDisposable> d)
    {
        // Watch busy state and switch cursor to signal the window is busy
        d(ViewModel.ObserveAny(nameof(ViewModelBase.Busy)).Subscribe(_ => Cursor = ViewModel.Busy == true ? new(StandardCursorType.Wait) : Cursor.Default));

        // Clean-up on close
        Closing += (_, _) =>
        {
            // When Complete started the close, IsClosed is already true, so only closes begun
            // elsewhere, such as the title bar, complete with DefaultResult here.
            if (!IsClosed)
            {
                Complete(DefaultResult);
            }
        };

        // Close on Escape, if allowed
        KeyUp += (_, e) =>
        {
            if (!AllowEscape || e.Key != Key.Escape)
            {
                return;
            }

            // Marking the key handled stops the Escape press from reaching other handlers.
            e.Handled = true;
            Complete();
        };
    }

    public Task<TResult> CompletedTask => _taskCompletionSource.Task;

    protected bool IsClosed { get; set; }

    protected void Complete()
    {
        Complete(DefaultResult);
    }

    protected void Complete(TResult result)
    {
        // IsClosed guards against closing twice; the task check below is separate, so the result
        // is still set when IsClosed was already true.
        if (!IsClosed)
        {
            IsClosed = true;
            Close(result);
        }

        if (!_taskCompletionSource.Task.IsCompleted)
        {
            _taskCompletionSource!.SetResult(result);
        }
    }

    public async ValueTask DisposeAsync()
    {
        // Perform async cleanup
        await DisposeAsyncCore().ConfigureAwait(false);

        // Suppress finalization
        GC.SuppressFinalize(this);
    }

    protected virtual async ValueTask DisposeAsyncCore()
    {
        if (_scope is not null)
        {
            // Nulling the scope makes a second DisposeAsync skip it.
            await _scope.Value.DisposeAsync();
            _scope = null;
        }

        foreach (var disposable in AsyncDisposables)
        {
            await disposable.DisposeAsync().ConfigureAwait(false);
        }
        AsyncDisposables.Clear();
    }
}
