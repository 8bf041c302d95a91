/*
 * Holds the title shown by a progress splash dialog and needs no activation work.
 */
using System;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.ViewModels;

public partial class ProgressSplashDialogViewModel : ViewModelBase
{
    public ProgressSplashDialogViewModel(IDesign design)
    {
        // Only the designer gets a sample title, and at run time the title starts empty.
        Title = design.IsInDesignMode
            ? "Waiting for something..."
            : string.Empty;

    }

    protected override Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        return Task.FromResult(RxVoid.Default);
    }

    [Reactive]
    public partial string Title { get; set; }
}
