/*
 * Reports through one flag whether the app is in design mode.
 */
namespace PelneBex.Models.Abstractions;

public interface IDesign
{
    bool IsInDesignMode { get; }
}
