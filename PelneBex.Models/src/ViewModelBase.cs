/*
 * Base for view models that combines ReactiveUI activation, a Busy flag, and INotifyDataErrorInfo
 * forwarded from its own ValidationContext. The constructor subscribes to the context's
 * ErrorsChanged and, outside design mode, registers an activation that stores the derived
 * WhenActivatedAsync task in ActivationTask. Disposal disposes the registered AsyncDisposables in
 * order and then unsubscribes from the context.
 */
using System.Collections;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models;

public abstract partial class ViewModelBase :
    ReactiveObject,
    IActivatableViewModel,
    IAsyncDisposable,
    IValidatableViewModel,
    INotifyDataErrorInfo
{
    public Task ActivationTask => _activationTask;


    /// <summary>
    /// Starts as a completed task so ActivationTask can be awaited before activation, or when
    /// activation is never registered in design mode.
    /// </summary>
    private Task<RxVoid> _activationTask = Task.FromResult(RxVoid.Default);


    public ViewModelActivator Activator { get; } = new();


    [AllowNull]
    public IModelClipboard Clipboard { get; set; }


    [AllowNull]
    public Func<string, IMenuHelper> CreateMenuHelper { get; set; }


    [Reactive]
    public partial bool? Busy { get; set; }


    public IValidationContext ValidationContext { get; } = new ValidationContext();


    public bool IsOpened { get; set; }


    protected IList<IAsyncDisposable> AsyncDisposables { get; } = new List<IAsyncDisposable>();


    /// <summary>
    /// Busy stays true while the delegate runs and returns to false even if it throws; calls are
    /// not counted, so an inner call finishing sets false while an outer one still runs.
    /// </summary>
    protected async Task BeBusyAsync(Func<Task> beingBusy)
    {
        try
        {
            Busy = true;
            await beingBusy();
        }
        finally
        {
            Busy = false;
        }
    }


    protected async Task<T> BeBusyAsync<T>(Func<Task<T>> beingBusy)
    {
        try
        {
            Busy = true;
            return await beingBusy();
        }
        finally
        {
            Busy = false;
        }
    }


    public Gardavex.Texts.Texts Texts { get; } = new();


    protected ViewModelBase()
    {
        ValidationContext.ErrorsChanged += OnValidationErrorsChanged;

        if (!IsInDesignMode)
        {
            // Each activation replaces the stored task, so ActivationTask reflects the most recent
            // activation.
            this.WhenActivated(d => _activationTask = WhenActivatedAsync(d));
        }
    }


    protected abstract Task<RxVoid> WhenActivatedAsync(Action<IDisposable> d);


    public static bool IsInDesignMode => ModelServices.New<IDesign>().IsInDesignMode;


    public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;


    /// <summary>
    /// The pattern reads HasErrors from the concrete context and yields false for any other
    /// implementation.
    /// </summary>
    public bool HasErrors => ValidationContext is ValidationContext { HasErrors: true };


    public IEnumerable GetErrors(string? propertyName)
    {
        // A null name is turned into an empty string because the concurrent dictionary cannot take
        // a null key.
        return ValidationContext.GetErrors(propertyName ?? string.Empty);
    }


    private void OnValidationErrorsChanged(object? sender, DataErrorsChangedEventArgs e)
    {
        ErrorsChanged?.Invoke(this, e);
        // HasErrors is recomputed from the context, so bindings are told to re-read it after each
        // change.
        this.RaisePropertyChanged(nameof(INotifyDataErrorInfo.HasErrors));
    }


    public async ValueTask DisposeAsync()
    {
        await DisposeAsyncCore().ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }


    protected virtual async ValueTask DisposeAsyncCore()
    {
        // Disposal runs sequentially in registration order; an exception stops the loop before
        // Clear and the unsubscribe.
        foreach (var ad in AsyncDisposables)
        {
            await ad.DisposeAsync().ConfigureAwait(false);
        }

        AsyncDisposables.Clear();

        ValidationContext.ErrorsChanged -= OnValidationErrorsChanged;
    }
}
