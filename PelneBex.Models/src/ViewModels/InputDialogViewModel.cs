/*
 * Asks for one line of text, accepts it only when the caller's Validate check passes, and shows a
 * validation error that clears itself after three seconds.
 */
using ReactiveUI.Primitives.Signals;
using ReactiveUI.SourceGenerators;

namespace PelneBex.Models.ViewModels;

public partial class InputDialogViewModel : ViewModelBase
{
    [Reactive] public partial string Error { get; set; }
    [Reactive] public partial string Title { get; set; }
    [Reactive] public partial string InputText { get; set; }
    /// <summary>
    /// Must be assigned before Input runs, because Input calls it with no null check.
    /// </summary>
    public Func<string, bool> Validate { get; set; }
    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> d)
    {
        d(ErrorMessageDisplay());
        return Task.FromResult(RxVoid.Default);
    }
    [ReactiveCommand]
    private string Cancel() => string.Empty;
    [ReactiveCommand]
    private string Input() => Validate(InputText)
        ? InputText
        : (Error = Texts.DialogInputValidationError, string.Empty).Item2;
    /// <summary>
    /// Each Error value is shown and then replaced by an empty string after three seconds.
    /// DistinctUntilChanged stops the write-back from setting the same value again.
    /// </summary>
    private IDisposable ErrorMessageDisplay() => this.ObserveAny(v => v.Error)
        .Select(_ => Error)
        .SelectMany(e => new[] { Signal.Return(e), Signal.Timer(TimeSpan.FromSeconds(3)).Select(_ => string.Empty) })
        .SwitchTo()
        .DistinctUntilChanged()
        .Subscribe(e => Error = e);
}
