namespace Gardavex.Net.Core;

#if TRACE
#pragma warning disable IDE0161
#endif

#nullable disable

public partial class JsonSourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    private void UserAccountSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Api.Model.UserAccount value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName(PropName_keys);
        IListAccountKeySerializeHandler(writer, value.AccountKeys);
        writer.WriteString(PropName_user, value.UserName);
        writer.WritePropertyName(PropName_level);
        global::System.Text.Json.JsonSerializer.Serialize<global::CyveZo.Api.Model.SubscriptionLevel>(writer, value.SubscriptionLevel, this.SubscriptionLevel);
        writer.WriteString(PropName_expiration, value.LevelExpiration);
        writer.WritePropertyName(PropName_offers);
        global::System.Text.Json.JsonSerializer.Serialize<global::CyveZo.Api.Model.Offers>(writer, value.Offers, this.Offers);
        writer.WritePropertyName(PropName_status);
        global::System.Text.Json.JsonSerializer.Serialize<global::CyveZo.Api.Model.AccountStatus>(writer, value.AccountStatus, this.AccountStatus);
        writer.WriteString(PropName_tag, value.Tag);
        writer.WriteString(PropName_signature, value.Signature);
        writer.WriteBoolean(PropName_canTryAppStorePremiumTrial, value.CanTryAppStorePremiumTrial);
        writer.WriteBoolean(PropName_activeSubscriptionFromAppStore, value.ActiveSubscriptionFromAppStore);
        writer.WriteBoolean(PropName_isMasterKeyEnabled, value.IsMasterKeyEnabled);
        writer.WritePropertyName(PropName_masterKey);
        MasterKeyPairInfoSerializeHandler(writer, value.MasterKeyPair);
        writer.WritePropertyName(PropName_groupMasterKeys);
        IEnumerableMasterKeyPairInfoSerializeHandler(writer, value.GroupMasterKeyPairs);
        writer.WriteBoolean(PropName_businessAdmin, value.BusinessAdmin);
        writer.WriteBoolean(PropName_hadAnyPaidSubscription, value.HadAnyPaidSubscription);

        writer.WriteEndObject();
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.UserAccounts> Create_UserAccounts(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Api.Model.UserAccounts>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Api.Model.UserAccounts> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Api.Model.UserAccounts> objectInfo = new()
            {
                ObjectCreator = static () => new global::CyveZo.Api.Model.UserAccounts(),
                PropertyMetadataInitializer = _ => UserAccountsPropInit(options),
                ConstructorAttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.UserAccounts).GetConstructor(global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, global::System.Array.Empty<global::System.Type>(), null),
                SerializeHandler = UserAccountsSerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] UserAccountsPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[1];

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::System.Collections.Generic.IList<global::CyveZo.Api.Model.UserAccount>> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::CyveZo.Api.Model.UserAccounts),
            Converter = null,
            Getter = static (obj) => ((global::CyveZo.Api.Model.UserAccounts)obj).Accounts,
            Setter = static (obj, value) => ((global::CyveZo.Api.Model.UserAccounts)obj).Accounts = value!,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Accounts",
            JsonPropertyName = "accounts",
            AttributeProviderFactory = static () => typeof(global::CyveZo.Api.Model.UserAccounts).GetProperty("Accounts", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::System.Collections.Generic.IList<global::CyveZo.Api.Model.UserAccount>), global::System.Array.Empty<global::System.Type>(), null),
        };
        props[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        props[0].IsGetNullable = false;
        props[0].IsSetNullable = false;

        return props;
    }

    private void UserAccountsSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Api.Model.UserAccounts value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName(PropName_accounts);
        IListUserAccountSerializeHandler(writer, value.Accounts);

        writer.WriteEndObject();
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair> Create_IAsymmetricKeyPair(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair> objectInfo = new()
            {
                ObjectCreator = null,
                PropertyMetadataInitializer = _ => IAsymmetricKeyPairPropInit(options),
                SerializeHandler = IAsymmetricKeyPairSerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] IAsymmetricKeyPairPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair),
            Converter = null,
            Getter = static (obj) => ((global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair)obj).PublicKey,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PublicKey",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair).GetProperty("PublicKey", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey), global::System.Array.Empty<global::System.Type>(), null),
        };
        props[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        props[0].IsGetNullable = false;

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair),
            Converter = null,
            Getter = static (obj) => ((global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair)obj).PrivateKey,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "PrivateKey",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair).GetProperty("PrivateKey", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey), global::System.Array.Empty<global::System.Type>(), null),
        };
        props[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);

        return props;
    }

    private void IAsymmetricKeyPairSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricKeyPair value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WritePropertyName(PropName_PublicKey);
        IAsymmetricPublicKeySerializeHandler(writer, value.PublicKey);
        writer.WritePropertyName(PropName_PrivateKey);
        IAsymmetricPrivateKeySerializeHandler(writer, value.PrivateKey);

        writer.WriteEndObject();
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey> Create_IAsymmetricPrivateKey(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey> objectInfo = new()
            {
                ObjectCreator = null,
                PropertyMetadataInitializer = _ => IAsymmetricPrivateKeyPropInit(options),
                SerializeHandler = IAsymmetricPrivateKeySerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] IAsymmetricPrivateKeyPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[0];

        return props;
    }

    private void IAsymmetricPrivateKeySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPrivateKey value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteEndObject();
    }

    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey> Create_IAsymmetricPublicKey(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey> objectInfo = new()
            {
                ObjectCreator = null,
                PropertyMetadataInitializer = _ => IAsymmetricPublicKeyPropInit(options),
                SerializeHandler = IAsymmetricPublicKeySerializeHandler,
            };

            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }

        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] IAsymmetricPublicKeyPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] props = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[2];

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey),
            Converter = null,
            Getter = static (obj) => ((global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey)obj).Tag,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Tag",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey).GetProperty("Tag", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(string), global::System.Array.Empty<global::System.Type>(), null),
        };
        props[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info0);
        props[0].IsGetNullable = false;

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = true,
            DeclaringType = typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey),
            Converter = null,
            Getter = static (obj) => ((global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey)obj).Thumbprint,
            Setter = null,
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Thumbprint",
            JsonPropertyName = null,
            AttributeProviderFactory = static () => typeof(global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey).GetProperty("Thumbprint", global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.Instance, null, typeof(global::CyveZo.Core.Crypto.Asymmetric.PublicKeyThumbprint), global::System.Array.Empty<global::System.Type>(), null),
        };
        props[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo(options, info1);
        props[1].IsGetNullable = false;

        return props;
    }

    private void IAsymmetricPublicKeySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::CyveZo.Core.Crypto.Asymmetric.IAsymmetricPublicKey value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();

        writer.WriteString(PropName_Tag, value.Tag);
        writer.WritePropertyName(PropName_Thumbprint);
        PublicKeyThumbprintSerializeHandler(writer, value.Thumbprint);

        writer.WriteEndObject();
    }
}
