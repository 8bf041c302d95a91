namespace PelneBex.Models.Abstractions;

/// <summary>
/// A minimal error validation context.
/// </summary>
public interface IValidationContext
{
    /// <summary>
    /// Gets any validation errors for a property.
    /// </summary>
    /// <param name="propertyName">Property name to get errors for.</param>
    /// <returns>Error messages.</returns>
    IEnumerable<string> GetErrors(string propertyName);

    /// <summary>
    /// Adds validation error message for a property name.
    /// </summary>
    /// <param name="propertyName">Property name to set an error message for.</param>
    /// <param name="error">Error message</param>
    void SetError(string propertyName, string error);

    /// <summary>
    /// Clears a specified error message for a property name.
    /// </summary>
    /// <param name="propertyName">Property name to clear error message for.</param>
    /// <param name="error">Error message</param>
    void ClearError(string propertyName, string error);

    /// <summary>
    /// Notifies that the validation errors have changed for a property.
    /// </summary>
    event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
}
