namespace PelneBex.Models.Abstractions;

/// <summary>
/// Indicates that the implementing type is a view model that supports validation.
/// </summary>
public interface IValidatableViewModel
{
    /// <summary>
    /// Holds per-property errors that the view reads and shows.
    /// </summary>
    IValidationContext ValidationContext { get; }
}
