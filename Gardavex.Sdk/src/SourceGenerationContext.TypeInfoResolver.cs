/*
 * Supplies System.Text.Json contracts for the SDK's models by hand. The explicit resolver maps
 * each exact model, collection and primitive type to a Create_ method; Value, Object and
 * Create_ShareArray first hand the type to a converter registered in the options, and otherwise
 * build value, object or array metadata from property lists, constructor-argument lists and
 * reflection-based attribute providers. Init-only and constructor-bound models are built from
 * positional argument arrays, so a creator's indexes, its parameter list and the model must change
 * together. Custom is the instance that CliBuilder.Parse and XfEncryptedKeys.Deserialize hand to
 * JsonSerializer.
 */
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Implementation;
using Gardavex.Sdk.Models;
using Gardavex.Sdk.Models.XfSlip39;

#nullable disable warnings

namespace Gardavex.Sdk;

// The members of the committed context that the generator would add (it is off for this assembly, see the csproj):
// written by hand in metadata mode, in the shapes the generator gives for these models.
internal partial class SourceGenerationContext
{
    /// <summary>
    /// Instance members of any visibility, so the constructor and property lookups below find
    /// private and protected members as well as public ones.
    /// </summary>
    private const BindingFlags InstanceMemberBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Built once by CreateCustomContext on first use of the class, then shared by every caller.
    /// </summary>
    public static SourceGenerationContext Custom { get; } = CreateCustomContext();

    /// <summary>
    /// Private, so instances come from inside this class, as Custom does; the options go to the
    /// base context.
    /// </summary>
    private SourceGenerationContext(JsonSerializerOptions options) : base(options)
    {
    }

    // Metadata mode only: no fast-path options, so the *SerializeHandler members never run.
    protected override JsonSerializerOptions? GeneratedSerializerOptions => null;

    /// <summary>
    /// Answers through Options rather than calling the explicit resolver below directly, so it sees
    /// whatever resolver and cached contracts the options hold; a type with no contract yields null
    /// instead of an exception.
    /// </summary>
    public override JsonTypeInfo? GetTypeInfo(Type type)
    {
        Options.TryGetTypeInfo(type, out JsonTypeInfo? typeInfo);
        return typeInfo;
    }

    /// <summary>
    /// Dispatch is by exact declared type, so each type meets one branch and their order does not
    /// matter. Collections match as the models declare them: the accounts property asks for
    /// IList&lt;EncryptedUserKeys&gt;, not List&lt;&gt;, and gets the IList branch. A new model or
    /// member type needs its own branch here; any other type returns null, telling the caller this
    /// resolver has no contract for it.
    /// </summary>
    JsonTypeInfo? IJsonTypeInfoResolver.GetTypeInfo(Type type, JsonSerializerOptions options)
    {
        if (type == typeof(CliIdentity)) return Create_CliIdentity(options);
        if (type == typeof(CliIdentity.KeyPair)) return Create_KeyPair(options);
        if (type == typeof(CliIdentity.KeyPair.Key)) return Create_Key(options);
        if (type == typeof(CliIdentity.UserEmail)) return Create_UserEmail(options);
        if (type == typeof(XfEncryptedKeys)) return Create_XfEncryptedKeys(options);
        if (type == typeof(XfEncryptedKeys.EncryptedKey)) return Create_EncryptedKey(options);
        if (type == typeof(XfEncryptedKeys.EncryptedKeyPair)) return Create_EncryptedKeyPair(options);
        if (type == typeof(XfEncryptedKeys.EncryptedUserKeys)) return Create_EncryptedUserKeys(options);
        if (type == typeof(XfEncryptedKeys.PrivateKeyPassword)) return Create_PrivateKeyPassword(options);
        if (type == typeof(XfMessage)) return Create_XfMessage(options);
        if (type == typeof(Group)) return Create_Group(options);
        if (type == typeof(Group[])) return Create_GroupArray(options);
        if (type == typeof(Secret)) return Create_Secret(options);
        if (type == typeof(Share)) return Create_Share(options);
        if (type == typeof(Share[])) return Create_ShareArray(options);
        if (type == typeof(ShareSet)) return Create_ShareSet(options);
        if (type == typeof(IList<XfEncryptedKeys.EncryptedKey>)) return Create_IListEncryptedKey(options);
        if (type == typeof(IList<XfEncryptedKeys.EncryptedUserKeys>)) return Create_IListEncryptedUserKeys(options);
        if (type == typeof(DateTime)) return Create_DateTime(options);
        if (type == typeof(int)) return Create_Int32(options);
        if (type == typeof(long)) return Create_Int64(options);
        if (type == typeof(string)) return Create_String(options);
        return null;
    }

    /// <summary>
    /// Scans options.Converters in registration order and lets the first one whose CanConvert
    /// accepts the type replace the hand-written contract; for example, a converter registered for
    /// XfMessage would take over that whole object contract. Returns false with a null info when
    /// none matches.
    /// </summary>
    private static bool TryGetTypeInfoForRuntimeCustomConverter<TJsonMetadataType>(JsonSerializerOptions options, out JsonTypeInfo<TJsonMetadataType> jsonTypeInfo)
    {
        foreach (var converter in options.Converters)
        {
            if (converter.CanConvert(typeof(TJsonMetadataType)))
            {
                // A factory, such as JsonStringEnumConverter, is asked for the concrete converter
                // for this type before it is wrapped.
                var expanded = converter is JsonConverterFactory factory ? factory.CreateConverter(typeof(TJsonMetadataType), options)! : converter;
                jsonTypeInfo = JsonMetadataServices.CreateValueInfo<TJsonMetadataType>(options, expanded);
                return true;
            }
        }
        jsonTypeInfo = null!;
        return false;
    }

    /// <summary>
    /// Contract for a type serialized as a single value: a registered converter wins, otherwise the
    /// converter passed in is used.
    /// </summary>
    private JsonTypeInfo<T> Value<T>(JsonSerializerOptions options, JsonConverter<T> converter)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<T>(options, out var jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateValueInfo<T>(options, converter);
        }
        // Records this context as the source of the info, also when a registered converter
        // supplied it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Primitive members of the models, such as strings, int Version, Threshold and Percent, and
    /// the long totals, resolve here through the library's built-in converters.
    /// </summary>
    private JsonTypeInfo<string> Create_String(JsonSerializerOptions options) => Value(options, JsonMetadataServices.StringConverter);

    private JsonTypeInfo<int> Create_Int32(JsonSerializerOptions options) => Value(options, JsonMetadataServices.Int32Converter);

    private JsonTypeInfo<long> Create_Int64(JsonSerializerOptions options) => Value(options, JsonMetadataServices.Int64Converter);

    // UserEmail is a JSON string through UserEmailJsonConverter (in Custom's options, and the fallback).
    private JsonTypeInfo<CliIdentity.UserEmail> Create_UserEmail(JsonSerializerOptions options) => Value(options, new UserEmailJsonConverter());

    /// <summary>
    /// Contract for a model read and written member by member; as with Value, a registered
    /// converter for the model replaces it.
    /// </summary>
    private JsonTypeInfo<T> Object<T>(JsonSerializerOptions options, JsonObjectInfoValues<T> objectInfo)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<T>(options, out var jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateObjectInfo(options, objectInfo);
            // Null leaves number handling to the options, since no per-type number-handling
            // setting is applied to these models.
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// The two instance properties of XfEncryptedKeys are init-only, so their values are collected
    /// as arguments while reading and placed with an object initializer: args[0] is version,
    /// args[1] is accounts. The constructor lookup targets the parameterless one for attribute
    /// discovery.
    /// </summary>
    private JsonTypeInfo<XfEncryptedKeys> Create_XfEncryptedKeys(JsonSerializerOptions options) => Object(options, new JsonObjectInfoValues<XfEncryptedKeys>
    {
        ObjectWithParameterizedConstructorCreator = static args => new XfEncryptedKeys { Version = (int)args[0], UserKeys = (IList<XfEncryptedKeys.EncryptedUserKeys>)args[1] },
        PropertyMetadataInitializer = _ => XfEncryptedKeysPropInit(options),
        ConstructorParameterMetadataInitializer = XfEncryptedKeysCtorParamInit,
        ConstructorAttributeProviderFactory = static () => typeof(XfEncryptedKeys).GetConstructor(InstanceMemberBindingFlags, null, Type.EmptyTypes, null),
    });

    /// <summary>
    /// These names are the ones the serializer uses; they repeat the [JsonPropertyName] values on
    /// the model, so a rename there must be repeated here. The list order sets the output order.
    /// </summary>
    private static JsonPropertyInfo[] XfEncryptedKeysPropInit(JsonSerializerOptions options) =>
    [
        Prop<XfEncryptedKeys, int>(options, "Version", "version", o => o.Version),
        Prop<XfEncryptedKeys, IList<XfEncryptedKeys.EncryptedUserKeys>>(options, "UserKeys", "accounts", o => o.UserKeys),
    ];

    /// <summary>
    /// IsMemberInitializer marks these as init properties rather than constructor parameters; each
    /// is paired with its property by name and Position is its slot in args, for example "accounts"
    /// to UserKeys to Position 1 to args[1].
    /// </summary>
    private static JsonParameterInfoValues[] XfEncryptedKeysCtorParamInit() =>
    [
        new() { Name = "Version", ParameterType = typeof(int), Position = 0, IsMemberInitializer = true },
        new() { Name = "UserKeys", ParameterType = typeof(IList<XfEncryptedKeys.EncryptedUserKeys>), Position = 1, IsMemberInitializer = true },
    ];

    /// <summary>
    /// Same pattern for one key entry: the five init-only values arrive as args 0 to 4 in the order
    /// email, timestamp, thumbprint, keypair, status, and the creator's casts fail if that order
    /// and the parameter list drift apart.
    /// </summary>
    private JsonTypeInfo<XfEncryptedKeys.EncryptedKey> Create_EncryptedKey(JsonSerializerOptions options) => Object(options, new JsonObjectInfoValues<XfEncryptedKeys.EncryptedKey>
    {
        ObjectWithParameterizedConstructorCreator = static args => new XfEncryptedKeys.EncryptedKey
        {
            Email = (string)args[0],
            Timestamp = (DateTime)args[1],
            Thumbprint = (string)args[2],
            EncryptedKeyPair = (XfEncryptedKeys.EncryptedKeyPair)args[3],
            PrivateKeyStatus = (XfEncryptedKeys.PrivateKeyPassword)args[4],
        },
        PropertyMetadataInitializer = _ => EncryptedKeyPropInit(options),
        ConstructorParameterMetadataInitializer = EncryptedKeyCtorParamInit,
        ConstructorAttributeProviderFactory = static () => typeof(XfEncryptedKeys.EncryptedKey).GetConstructor(InstanceMemberBindingFlags, null, Type.EmptyTypes, null),
    });

    /// <summary>
    /// The key pair and the status enum resolve through their own branches of the dispatch above.
    /// </summary>
    private static JsonPropertyInfo[] EncryptedKeyPropInit(JsonSerializerOptions options) =>
    [
        Prop<XfEncryptedKeys.EncryptedKey, string>(options, "Email", "email", o => o.Email),
        Prop<XfEncryptedKeys.EncryptedKey, DateTime>(options, "Timestamp", "timestamp", o => o.Timestamp),
        Prop<XfEncryptedKeys.EncryptedKey, string>(options, "Thumbprint", "thumbprint", o => o.Thumbprint),
        Prop<XfEncryptedKeys.EncryptedKey, XfEncryptedKeys.EncryptedKeyPair>(options, "EncryptedKeyPair", "keypair", o => o.EncryptedKeyPair),
        Prop<XfEncryptedKeys.EncryptedKey, XfEncryptedKeys.PrivateKeyPassword>(options, "PrivateKeyStatus", "status", o => o.PrivateKeyStatus),
    ];

    /// <summary>
    /// ShareSet is a positional record, so the creator calls its real constructor, and the
    /// attribute lookup finds that constructor by its four parameter types; Secret? and Secret are
    /// the same runtime type.
    /// </summary>
    private JsonTypeInfo<ShareSet> Create_ShareSet(JsonSerializerOptions options) => Object(options, new JsonObjectInfoValues<ShareSet>
    {
        ObjectWithParameterizedConstructorCreator = static args => new ShareSet((string)args[0], (int)args[1], (Group[])args[2], (Secret?)args[3]),
        PropertyMetadataInitializer = _ => ShareSetPropInit(options),
        ConstructorParameterMetadataInitializer = ShareSetCtorParamInit,
        ConstructorAttributeProviderFactory = static () => typeof(ShareSet).GetConstructor(InstanceMemberBindingFlags, null, [typeof(string), typeof(int), typeof(Group[]), typeof(Secret)], null),
    });

    /// <summary>
    /// Value is written under "secret", as the model's attribute names it.
    /// </summary>
    private static JsonPropertyInfo[] ShareSetPropInit(JsonSerializerOptions options) =>
    [
        Prop<ShareSet, string>(options, "Description", "description", o => o.Description),
        Prop<ShareSet, int>(options, "Threshold", "threshold", o => o.Threshold),
        Prop<ShareSet, Group[]>(options, "Groups", "groups", o => o.Groups),
        Prop<ShareSet, Secret?>(options, "Value", "secret", o => o.Value),
    ];

    /// <summary>
    /// Real constructor parameters, not member initializers, paired with the JSON members by name;
    /// only Value is marked nullable, matching Secret? in the record.
    /// </summary>
    private static JsonParameterInfoValues[] ShareSetCtorParamInit() =>
    [
        new() { Name = "Description", ParameterType = typeof(string), Position = 0 },
        new() { Name = "Threshold", ParameterType = typeof(int), Position = 1 },
        new() { Name = "Groups", ParameterType = typeof(Group[]), Position = 2 },
        new() { Name = "Value", ParameterType = typeof(Secret), Position = 3, IsNullable = true },
    ];

    /// <summary>
    /// Share follows the ShareSet pattern: three string properties with getters only, bound to
    /// constructor positions 0 to 2.
    /// </summary>
    private static JsonPropertyInfo[] SharePropInit(JsonSerializerOptions options) =>
    [
        Prop<Share, string>(options, "Slip39", "slip39", o => o.Slip39),
        Prop<Share, string>(options, "Hex", "hex", o => o.Hex),
        Prop<Share, string>(options, "Base64", "base64", o => o.Base64),
    ];

    /// <summary>
    /// Positions follow the record's parameter order; Share's creator must read args in this same
    /// order.
    /// </summary>
    private static JsonParameterInfoValues[] ShareCtorParamInit() =>
    [
        new() { Name = "Slip39", ParameterType = typeof(string), Position = 0 },
        new() { Name = "Hex", ParameterType = typeof(string), Position = 1 },
        new() { Name = "Base64", ParameterType = typeof(string), Position = 2 },
    ];

    /// <summary>
    /// Array contract for Share[]; each element's contract comes from the Share branch, and a
    /// registered converter for Share[] still takes precedence.
    /// </summary>
    private JsonTypeInfo<Share[]> Create_ShareArray(JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<Share[]>(options, out var jsonTypeInfo))
        {
            jsonTypeInfo = JsonMetadataServices.CreateArrayInfo<Share>(options, new JsonCollectionInfoValues<Share[]> { SerializeHandler = ShareArraySerializeHandler });
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Pem has a real setter, so the setter passed here is used rather than the throwing one.
    /// </summary>
    private static JsonPropertyInfo[] KeyPropInit(JsonSerializerOptions options) =>
    [
        Prop<CliIdentity.KeyPair.Key, string>(options, "Pem", "pem", o => o.Pem, (o, v) => o.Pem = v),
    ];

    /// <summary>
    /// Every XfMessage property is settable, so each gets a real setter rather than the throwing
    /// one; the list follows the model's order, which is the order fields are written.
    /// </summary>
    private static JsonPropertyInfo[] XfMessagePropInit(JsonSerializerOptions options) =>
    [
        Prop<XfMessage, string?>(options, "Arg1", "arg1", o => o.Arg1, (o, v) => o.Arg1 = v),
        Prop<XfMessage, string?>(options, "Arg2", "arg2", o => o.Arg2, (o, v) => o.Arg2 = v),
        Prop<XfMessage, string?>(options, "CliApiVersion", "cliApi", o => o.CliApiVersion, (o, v) => o.CliApiVersion = v),
        Prop<XfMessage, string?>(options, "Id", "id", o => o.Id, (o, v) => o.Id = v),
        Prop<XfMessage, string?>(options, "Display", "display", o => o.Display, (o, v) => o.Display = v),
        Prop<XfMessage, string?>(options, "Message", "message", o => o.Message, (o, v) => o.Message = v),
        Prop<XfMessage, int>(options, "OpCode", "opCode", o => o.OpCode, (o, v) => o.OpCode = v),
        Prop<XfMessage, string?>(options, "OpCodeName", "opCodeName", o => o.OpCodeName, (o, v) => o.OpCodeName = v),
        Prop<XfMessage, string?>(options, "OriginalFileName", "originalFileName", o => o.OriginalFileName, (o, v) => o.OriginalFileName = v),
        Prop<XfMessage, string?>(options, "Result", "result", o => o.Result, (o, v) => o.Result = v),
        Prop<XfMessage, int>(options, "Percent", "percent", o => o.Percent, (o, v) => o.Percent = v),
        Prop<XfMessage, string?>(options, "Platform", "platform", o => o.Platform, (o, v) => o.Platform = v),
        Prop<XfMessage, string?>(options, "ProgramVersion", "programVersion", o => o.ProgramVersion, (o, v) => o.ProgramVersion = v),
        Prop<XfMessage, int>(options, "Status", "status", o => o.Status, (o, v) => o.Status = v),
        Prop<XfMessage, int>(options, "SubStatus", "subStatus", o => o.SubStatus, (o, v) => o.SubStatus = v),
        Prop<XfMessage, string?>(options, "StatusName", "statusName", o => o.StatusName, (o, v) => o.StatusName = v),
        Prop<XfMessage, long>(options, "TotalDone", "totalDone", o => o.TotalDone, (o, v) => o.TotalDone = v),
        Prop<XfMessage, int>(options, "TotalPercent", "totalPercent", o => o.TotalPercent, (o, v) => o.TotalPercent = v),
        Prop<XfMessage, long>(options, "TotalWork", "totalWork", o => o.TotalWork, (o, v) => o.TotalWork = v),
        Prop<XfMessage, DateTime>(options, "Utc", "utc", o => o.Utc, (o, v) => o.Utc = v),
    ];

    /// <summary>
    /// One property in the generator's shape. Without a setter it is init-only or constructor-bound and gets a throwing
    /// Setter: with IgnoreReadOnlyProperties a null Setter would drop it from the output.
    /// </summary>
    private static JsonPropertyInfo Prop<TOwner, T>(JsonSerializerOptions options, string name, string jsonName, Func<TOwner, T> get, Action<TOwner, T>? set = null)
        => JsonMetadataServices.CreatePropertyInfo(options, new JsonPropertyInfoValues<T>
        {
            IsProperty = true,
            IsPublic = true,
            DeclaringType = typeof(TOwner),
            Getter = obj => get((TOwner)obj),
            Setter = set is null
                ? static (_, _) => throw new InvalidOperationException("Setting init-only properties is not supported in source generation mode.")
                : (obj, value) => set((TOwner)obj, value!),
            PropertyName = name,
            JsonPropertyName = jsonName,
            AttributeProviderFactory = () => typeof(TOwner).GetProperty(name, InstanceMemberBindingFlags, null, typeof(T), Type.EmptyTypes, null),
        });

    /// <summary>
    /// Writes an entry in the same field order as EncryptedKeyPropInit: the timestamp through
    /// WriteString, which gives an ISO 8601 string, the key pair through its own handler, and the
    /// status enum as its integer value, for example Locked as 2.
    /// </summary>
    private void EncryptedKeySerializeHandler(Utf8JsonWriter writer, XfEncryptedKeys.EncryptedKey? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteString(PropName_email, value.Email);
        writer.WriteString(PropName_timestamp, value.Timestamp);
        writer.WriteString(PropName_thumbprint, value.Thumbprint);
        writer.WritePropertyName(PropName_keypair);
        EncryptedKeyPairSerializeHandler(writer, value.EncryptedKeyPair);
        writer.WriteNumber(PropName_status, (int)value.PrivateKeyStatus);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Same output as UserEmailJsonConverter.Write: the bare string, or null for a null wrapper.
    /// </summary>
    private void UserEmailSerializeHandler(Utf8JsonWriter writer, CliIdentity.UserEmail? value)
    {
        if (value == null) writer.WriteNullValue();
        else writer.WriteStringValue(value.Value);
    }

    /// <summary>
    /// Writes {"pem": ...} for a key, or null.
    /// </summary>
    private void KeySerializeHandler(Utf8JsonWriter writer, CliIdentity.KeyPair.Key? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteString(PropName_pem, value.Pem);
        writer.WriteEndObject();
    }

    /// <summary>
    /// Writes slip39, hex and base64 in that order.
    /// </summary>
    private void ShareSerializeHandler(Utf8JsonWriter writer, Share? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartObject();
        writer.WriteString(PropName_slip39, value.Slip39);
        writer.WriteString(PropName_hex, value.Hex);
        writer.WriteString(PropName_base64, value.Base64);
        writer.WriteEndObject();
    }

    /// <summary>
    /// A null array writes null; each element goes through the share handler, so a null element
    /// writes null too.
    /// </summary>
    private void ShareArraySerializeHandler(Utf8JsonWriter writer, Share[]? value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        writer.WriteStartArray();
        foreach (var share in value)
        {
            ShareSerializeHandler(writer, share);
        }
        writer.WriteEndArray();
    }

    /// <summary>
    /// Property names encoded once at type initialization for the handlers; some, such as keypair
    /// and email, appear in more than one model.
    /// </summary>
    private static readonly JsonEncodedText PropName_timestamp = JsonEncodedText.Encode("timestamp");
    private static readonly JsonEncodedText PropName_useremail = JsonEncodedText.Encode("useremail");
    private static readonly JsonEncodedText PropName_keypair = JsonEncodedText.Encode("keypair");
    private static readonly JsonEncodedText PropName_publickey = JsonEncodedText.Encode("publickey");
    private static readonly JsonEncodedText PropName_privatekey = JsonEncodedText.Encode("privatekey");
    private static readonly JsonEncodedText PropName_pem = JsonEncodedText.Encode("pem");
    private static readonly JsonEncodedText PropName_public = JsonEncodedText.Encode("public");
    private static readonly JsonEncodedText PropName_private = JsonEncodedText.Encode("private");
    private static readonly JsonEncodedText PropName_keys = JsonEncodedText.Encode("keys");
    private static readonly JsonEncodedText PropName_user = JsonEncodedText.Encode("user");
    private static readonly JsonEncodedText PropName_email = JsonEncodedText.Encode("email");
    private static readonly JsonEncodedText PropName_thumbprint = JsonEncodedText.Encode("thumbprint");
    private static readonly JsonEncodedText PropName_arg1 = JsonEncodedText.Encode("arg1");
    private static readonly JsonEncodedText PropName_arg2 = JsonEncodedText.Encode("arg2");
    private static readonly JsonEncodedText PropName_cliApi = JsonEncodedText.Encode("cliApi");
    private static readonly JsonEncodedText PropName_id = JsonEncodedText.Encode("id");
    private static readonly JsonEncodedText PropName_display = JsonEncodedText.Encode("display");
    private static readonly JsonEncodedText PropName_message = JsonEncodedText.Encode("message");
    private static readonly JsonEncodedText PropName_opCode = JsonEncodedText.Encode("opCode");
    private static readonly JsonEncodedText PropName_opCodeName = JsonEncodedText.Encode("opCodeName");
    private static readonly JsonEncodedText PropName_originalFileName = JsonEncodedText.Encode("originalFileName");
    private static readonly JsonEncodedText PropName_result = JsonEncodedText.Encode("result");
    private static readonly JsonEncodedText PropName_percent = JsonEncodedText.Encode("percent");
    private static readonly JsonEncodedText PropName_platform = JsonEncodedText.Encode("platform");
    private static readonly JsonEncodedText PropName_programVersion = JsonEncodedText.Encode("programVersion");
    private static readonly JsonEncodedText PropName_status = JsonEncodedText.Encode("status");
    private static readonly JsonEncodedText PropName_subStatus = JsonEncodedText.Encode("subStatus");
    private static readonly JsonEncodedText PropName_statusName = JsonEncodedText.Encode("statusName");
    private static readonly JsonEncodedText PropName_totalDone = JsonEncodedText.Encode("totalDone");
    private static readonly JsonEncodedText PropName_totalPercent = JsonEncodedText.Encode("totalPercent");
    private static readonly JsonEncodedText PropName_totalWork = JsonEncodedText.Encode("totalWork");
    private static readonly JsonEncodedText PropName_utc = JsonEncodedText.Encode("utc");
    private static readonly JsonEncodedText PropName_description = JsonEncodedText.Encode("description");
    private static readonly JsonEncodedText PropName_threshold = JsonEncodedText.Encode("threshold");
    private static readonly JsonEncodedText PropName_shares = JsonEncodedText.Encode("shares");
    private static readonly JsonEncodedText PropName_slip39 = JsonEncodedText.Encode("slip39");
    private static readonly JsonEncodedText PropName_bip39 = JsonEncodedText.Encode("bip39");
    private static readonly JsonEncodedText PropName_hex = JsonEncodedText.Encode("hex");
    private static readonly JsonEncodedText PropName_base64 = JsonEncodedText.Encode("base64");
    private static readonly JsonEncodedText PropName_text = JsonEncodedText.Encode("text");
}
