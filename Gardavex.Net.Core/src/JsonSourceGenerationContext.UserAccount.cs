/*
 * Supplies System.Text.Json metadata for a partial serializer context, so the listed types can be
 * read and written without the serializer discovering their shape through reflection at run time.
 * Each Create_ method builds the JsonTypeInfo for one type from the given options. It first checks
 * whether the options carry a custom converter for that type, and only if none is found does it
 * build default metadata. The enum SubscriptionLevel gets value metadata backed by an enum
 * converter. UserAccount gets object metadata that defers to UserAccountPropInit and
 * UserAccountSerializeHandler.
 */
#pragma warning disable 0162, 0219, 0414, CS1591, CS1573, CS0078, CS8600, CS8601, CS8602, CS8603, CS8604, CS8618, CS8619, CS8620, CS8621, CS8622, CS8632, CS8765, SYSLIB1104
namespace Gardavex.Net.Core
{
    // The JsonSerializable attributes name the root types this context must cover, mixing
    // interfaces, concrete models and a string-to-string dictionary.
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.Asymmetric.UserPublicKey))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Service.UserKeyPair))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.UI.EmailAddress))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.Salt))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.KnownPublicKeys))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.ActiveFile))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.ActiveFileProperties))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.ActiveFileStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Crypto.SymmetricKeyThumbprint))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Header.Recipients))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.UserAccounts))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.UserAccount))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.Offers))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.AccountStatus))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.KeyPair))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Ipc.CommandServiceEventArgs))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.FileSystemState))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.WatchedFolder))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Core.Session.IdentityPublicTag))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.CyveZoVersion))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.Dictionary<string, string>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::CyveZo.Api.Model.Notification.NotificationApiModel))]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.14.42308")]
    public partial class JsonSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        // Typed metadata for SubscriptionLevel, for serializer calls that take a JsonTypeInfo
        // directly.
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.SubscriptionLevel> SubscriptionLevel { get; }
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.SubscriptionLevel> Create_SubscriptionLevel(global::System.Text.Json.JsonSerializerOptions options)
        {
            // When the options hold a converter for SubscriptionLevel, this returns type info
            // wrapped around that converter, so a converter registered at run time takes
            // precedence over the default enum handling below.
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.SubscriptionLevel>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.SubscriptionLevel> jsonTypeInfo))
            {
                // The enum converter comes from the options, so the enum's JSON form follows those
                // options rather than being fixed here.
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::CyveZo.Api.Model.SubscriptionLevel>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::CyveZo.Api.Model.SubscriptionLevel>(options));
            }

            // Set on both paths so the returned info is tied to this resolver even when a runtime
            // converter supplied it.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.UserAccount> Create_UserAccount(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.UserAccount>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.UserAccount> jsonTypeInfo))
            {
                // Describes how to create, populate and write UserAccount for the default path.
                var objectInfo = new global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Api.Model.UserAccount>
                {
                    // Reading calls the parameterless constructor and then assigns properties;
                    // with the parameterized creator null, no constructor parameters are bound
                    // from JSON.
                    ObjectCreator = static () => new global::CyveZo.Api.Model.UserAccount(),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => UserAccountPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.UserAccount).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, binder: null, global::System.Type.EmptyTypes, modifiers: null),
                    SerializeHandler = UserAccountSerializeHandler,
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::CyveZo.Api.Model.UserAccount>(options, objectInfo);
                // Null means UserAccount sets no number-handling override of its own, so the
                // handling from the options applies.
                jsonTypeInfo.NumberHandling = null;
            }

            // Applies to both the converter path and the default path, matching
            // Create_SubscriptionLevel.
            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }
    }
}
#pragma warning restore 0162, 0219, 0414, CS1591, CS1573, CS0078, CS8600, CS8601, CS8602, CS8603, CS8604, CS8618, CS8619, CS8620, CS8621, CS8622, CS8632, CS8765, SYSLIB1104
