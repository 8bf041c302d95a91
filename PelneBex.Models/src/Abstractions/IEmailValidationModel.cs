namespace PelneBex.Models.Abstractions;

/// <summary>
/// Marks models which have email validation. Both user sign-in and sign-up view models share this.
/// </summary>
internal interface IEmailValidationModel : IPasswordValidationModel
{
    /// <summary>
    /// The email entered on the sign-in or sign-up form.
    /// </summary>
    string UserEmail { get; }
}
