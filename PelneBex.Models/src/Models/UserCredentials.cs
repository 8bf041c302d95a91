/*
 * Holds the current password and key pair as reactive properties, both starting empty, so
 * observers see changes.
 */
using Gardavex.Sdk.Models;

namespace PelneBex.Models.Models;

public partial class UserCredentials : ReactiveUI.ReactiveObject
{
    [ReactiveUI.SourceGenerators.Reactive]
    public partial string Password { get; set; } = string.Empty;

    [ReactiveUI.SourceGenerators.Reactive]
    public partial XfKeyPair KeyPair { get; set; } = XfKeyPair.Empty;
}
