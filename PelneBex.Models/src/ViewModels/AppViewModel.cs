/*
 * Mirrors the main window view model's state into this model's own reactive properties and
 * forwards several commands to it, so a separate app-level view can bind to them. On activation,
 * it subscribes to the main window model's property changes and hands each subscription to the
 * disposal callback so it ends when the model deactivates. It then loads the users once to set
 * FirstTimeStartup. The About and Show commands go through interactions, so the view must register
 * handlers for them.
 */
using Microsoft.Extensions.DependencyInjection;
using ReactiveUI;
using ReactiveUI.Primitives;
using ReactiveUI.SourceGenerators;
using PelneBex.Models.Abstractions;
using Gardavex.Texts;

namespace PelneBex.Models.ViewModels;

public partial class AppViewModel : ViewModelBase
{
    MainWindowViewModel mainWindowViewModel;
    IUsers users;

    /// <summary>
    /// Both interactions are created here rather than in activation, so the view can register
    /// handlers before the model activates.
    /// </summary>
    public AppViewModel(MainWindowViewModel mainWindowViewModel, IUsers users)
    {
        this.mainWindowViewModel = mainWindowViewModel;
        this.users = users;
        AboutWindowInteraction = new Interaction<RxVoid, RxVoid>();
        ShowInteraction = new Interaction<RxVoid, RxVoid>();
    }

    protected override async Task<RxVoid> WhenActivatedAsync(Action<IDisposable> c)
    {
        // nameof resolves to this class's own property, and the name is the same on the main
        // window model. A null MainWindowActive there is stored here as false.
        c.Invoke(mainWindowViewModel.ObserveAny(nameof(MainWindowActive))
            .Subscribe(_ => MainWindowActive = mainWindowViewModel.MainWindowActive ?? false));

        c.Invoke(mainWindowViewModel.ObserveAny(nameof(IsLicensed))
            .Subscribe(_ => IsLicensed = mainWindowViewModel.IsLicensed));

        c.Invoke(mainWindowViewModel.ObserveAny(nameof(mainWindowViewModel.HidePremium))
            .Subscribe(_ => HidePremium = mainWindowViewModel.HidePremium));

        c.Invoke(mainWindowViewModel.ObserveAny(nameof(mainWindowViewModel.Busy))
            .Subscribe(_ => MainBusy = mainWindowViewModel.Busy));

        // FirstTimeStartup is a plain property with no change notification. It is true only when
        // the user list is empty, for example zero stored users.
        var users = await this.users.AllAsync();
        FirstTimeStartup = users.Any() == false;
        return RxVoid.Default;
    }

    public IMenuHelper AboutMenu => CreateMenuHelper(Gardavex.Texts.Texts.MenuAbout);

    [Reactive] public partial bool? MainWindowActive { get; private set; }

    [ReactiveCommand]
    IObservable<RxVoid> AboutWindow()
    {
        return AboutWindowInteraction.WhenHandled(RxVoid.Default);
    }

    [ReactiveCommand]
    IObservable<RxVoid> SuggestPassword()
    {
        // Each forwarding command returns the main window command's observable, so it completes
        // and fails along with that command.
        return mainWindowViewModel.SuggestPasswordCommand.Execute();
    }

    public bool FirstTimeStartup { get; private set; }

    public Interaction<RxVoid, RxVoid> AboutWindowInteraction { get; }

    [ReactiveCommand]
    IObservable<RxVoid> FileCloseAll()
    {
        return mainWindowViewModel.FileCloseAllCommand.Execute();
    }

    [ReactiveCommand]
    IObservable<RxVoid> OpenEncryptedFile()
    {
        return mainWindowViewModel.OpenEncryptedFileCommand.Execute();
    }

    public IObservable<bool> AnyOpenObservable => mainWindowViewModel.AnyOpenObservable;

    [Reactive]
    public partial bool? IsLicensed { get; private set; }

    [Reactive]
    public partial bool? HidePremium { get; private set; }

    [Reactive]
    public partial bool? MainBusy { get; private set; }

    [ReactiveCommand]
    IObservable<RxVoid> Show()
    {
        return ShowInteraction.WhenHandled(RxVoid.Default);
    }

    public Interaction<RxVoid, RxVoid> ShowInteraction { get; }
}
