namespace PelneBex.Implementation;

using Avalonia.Controls;
using Avalonia.Threading;

/// <summary>
/// Flashes the specified control's opacity to draw user attention.
/// </summary>
internal static class ControlFlasher
{
    /// <summary>
    /// Flashes a control a specified number of times by toggling its opacity.
    /// </summary>
    /// <param name="control">The control to flash.</param>
    /// <param name="count">The number of times to flash (full opacity to low and back).</param>
    /// <param name="interval">Time between opacity toggles.</param>
    public static void Flash(Control? control, int count, TimeSpan interval)
    {
        // A control that is already flashing is marked by holding the timer in Tag, so another
        // request during a flash is ignored.
        ArgumentNullException.ThrowIfNull(control);

        // Is not in a busy flash cycle?
        if (control.Tag is not DispatcherTimer)
        {
            var flashCount = 0;
            var halfCycles = count * 2;
            var originalOpacity = control.Opacity;
            var timer = new DispatcherTimer { Interval = interval };
            timer.Tick += (_, _) =>
            {
                // The opacity toggles between 1.0 and 0.2; a count of 3 gives 6 ticks. Count zero
                // or less still stops after the first tick.
                control.Opacity = control.Opacity == 1.0 ? 0.2 : 1.0;
                flashCount++;
                if (flashCount >= halfCycles)
                {
                    // Tag is cleared only if it still holds this timer, so a value set elsewhere
                    // is kept.
                    if (control.Tag == timer)
                    {
                        control.Tag = default;
                    }

                    timer.Stop();
                    control.Opacity = originalOpacity;
                }
            };

            // If Tag already holds another object, it is not overwritten, and the flash cannot be
            // detected as busy.
            control.Tag ??= timer;

            timer.Start();
        }
    }
}
