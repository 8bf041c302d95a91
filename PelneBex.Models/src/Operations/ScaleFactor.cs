using ReactiveUI;
using ReactiveUI.Primitives;

namespace PelneBex.Models.Operations;

/// <summary>
/// A command that changes the global scale factor by a fixed step, kept between 0.5 and 3.
/// </summary>
internal sealed class ScaleFactor(ObservableAppSettings settings, double delta)
{
    public ReactiveCommand<RxVoid, RxVoid> ChangeScaleFactorCommand { get; } =
        ReactiveCommand.Create(() => { settings.GlobalScaleFactor = Math.Clamp(settings.GlobalScaleFactor + delta, 0.5, 3.0); });
}
