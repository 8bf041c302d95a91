/*
 * Lets System.Text.Json serialize the listed key, session, header, account and notification types
 * using metadata generated at compile time instead of runtime reflection. The class body is left
 * empty because the source generator fills in the other half of this partial class. The generated
 * context can then be passed to JsonSerializer calls.
 */
using CyveZo.Api.Model;
using System.Text.Json.Serialization;

namespace Gardavex.Net.Core;

// Each attribute makes the generator emit metadata for that type and the types reachable through
// its properties. A closed generic such as Dictionary<string, string> needs its own entry at the
// root.
[JsonSerializable(typeof(CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair))]
[JsonSerializable(typeof(CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey))]
[JsonSerializable(typeof(CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey))]
[JsonSerializable(typeof(CyveZo.Core.Crypto.Asymmetric.UserPublicKey))]
[JsonSerializable(typeof(CyveZo.Core.Service.UserKeyPair))]
[JsonSerializable(typeof(CyveZo.Core.UI.EmailAddress))]
[JsonSerializable(typeof(CyveZo.Core.Crypto.Salt))]
[JsonSerializable(typeof(CyveZo.Core.Session.KnownPublicKeys))]
[JsonSerializable(typeof(CyveZo.Core.Session.ActiveFile))]
[JsonSerializable(typeof(CyveZo.Core.Session.ActiveFileProperties))]
[JsonSerializable(typeof(CyveZo.Core.Session.ActiveFileStatus))]
[JsonSerializable(typeof(CyveZo.Core.Crypto.SymmetricKeyThumbprint))]
[JsonSerializable(typeof(CyveZo.Core.Header.Recipients))]
[JsonSerializable(typeof(UserAccounts))]
[JsonSerializable(typeof(UserAccount))]
[JsonSerializable(typeof(Offers))]
[JsonSerializable(typeof(AccountStatus))]
[JsonSerializable(typeof(KeyPair))]
[JsonSerializable(typeof(CyveZo.Core.Ipc.CommandServiceEventArgs))]
[JsonSerializable(typeof(CyveZo.Core.Session.FileSystemState))]
[JsonSerializable(typeof(CyveZo.Core.Session.WatchedFolder))]
[JsonSerializable(typeof(CyveZo.Core.Session.IdentityPublicTag))]
[JsonSerializable(typeof(CyveZoVersion))]
[JsonSerializable(typeof(Dictionary<string, string>))]
[JsonSerializable(typeof(CyveZo.Api.Model.Notification.NotificationApiModel))]
public partial class JsonSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext
{
}
