namespace PelneBex.Implementation;

using PelneBex.Models.Abstractions;

/// <summary>
/// Implementation of IDesign that uses Avalonia.
/// </summary>
internal class MyDesign : IDesign
{
    /// <inheritdoc/>
    public bool IsInDesignMode => Avalonia.Controls.Design.IsDesignMode;
}
