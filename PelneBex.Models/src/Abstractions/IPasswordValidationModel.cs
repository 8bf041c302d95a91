namespace PelneBex.Models.Abstractions;

/// <summary>
/// Marks models which have password validation. Both user sign-in and sign-up view models share this.
/// </summary>
internal interface IPasswordValidationModel : IValidatableViewModel, IReactiveObject, IEnableLogger
{
    /// <summary>
    /// Password and Confirmation are the raw form values checked by validation.
    /// </summary>
    string Password { get; }

    string Confirmation { get; }

    /// <summary>
    /// While false, validation errors are not expected to be shown.
    /// </summary>
    bool ValidationEnabled { get; }
}
