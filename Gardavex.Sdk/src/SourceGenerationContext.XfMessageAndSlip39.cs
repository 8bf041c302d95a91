/*
 * Supplies System.Text.Json with write routines and metadata for XfMessage and for the XfSlip39
 * types Group, Group arrays, Secret and Share, inside the SourceGenerationContext serializer
 * context. Each Create_ method first lets a runtime custom converter found in the options take
 * over. Otherwise it builds object or array metadata and stamps this context as the originating
 * resolver. In that metadata the property list, the constructor parameter list and the constructor
 * delegate all rely on one positional order. Reading builds each model through its parameterized
 * constructor, because the property setters throw. Writing goes through the handler methods, which
 * emit properties in a fixed order, skip null strings and arrays, and skip numbers and dates equal
 * to their default.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using Gardavex.Sdk.Cli.Models;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk;
internal partial class SourceGenerationContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
{
    /// <summary>
    /// Writes one XfMessage as a flat JSON object in a fixed property order. Reference-typed
    /// members are omitted when null. Value-typed members are omitted when they equal their
    /// default, so a consumer must treat an absent number as 0 and an absent time as the default
    /// DateTime.
    /// </summary>
    private void XfMessageSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfMessage? value)
    {
        // A null message becomes a JSON null literal rather than an empty object, so callers can
        // tell "no message" apart from "message with no fields".
        if (value == null)
        {
            writer.WriteNullValue();
            return;
        }
        
        // Every return path after this point must reach WriteEndObject, or the writer is left with
        // an unbalanced object.
        writer.WriteStartObject();
        
        // Each string is read into a local once, so the null check and the write see the same
        // value even if the getter computes it.
        string? __value_Arg1 = value.Arg1;
        if (__value_Arg1 != null)
        {
            writer.WriteString(PropName_arg1, __value_Arg1);
        }
        
        string? __value_Arg2 = value.Arg2;
        if (__value_Arg2 != null)
        {
            writer.WriteString(PropName_arg2, __value_Arg2);
        }
        
        string? __value_CliApiVersion = value.CliApiVersion;
        if (__value_CliApiVersion != null)
        {
            writer.WriteString(PropName_cliApi, __value_CliApiVersion);
        }
        
        string? __value_Id = value.Id;
        if (__value_Id != null)
        {
            writer.WriteString(PropName_id, __value_Id);
        }
        
        string? __value_Display = value.Display;
        if (__value_Display != null)
        {
            writer.WriteString(PropName_display, __value_Display);
        }
        
        string? __value_Message = value.Message;
        if (__value_Message != null)
        {
            writer.WriteString(PropName_message, __value_Message);
        }
        
{
            // A zero OpCode is indistinguishable from an unset one on the wire. For example,
            // OpCode 0 writes nothing, while OpCode 3 writes the opCode property with value 3.
            int __value_OpCode = value.OpCode;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_OpCode))
            {
                writer.WriteNumber(PropName_opCode, __value_OpCode);
            }
        }
        
        string? __value_OpCodeName = value.OpCodeName;
        if (__value_OpCodeName != null)
        {
            writer.WriteString(PropName_opCodeName, __value_OpCodeName);
        }
        
        string? __value_OriginalFileName = value.OriginalFileName;
        if (__value_OriginalFileName != null)
        {
            writer.WriteString(PropName_originalFileName, __value_OriginalFileName);
        }
        
        string? __value_Result = value.Result;
        if (__value_Result != null)
        {
            writer.WriteString(PropName_result, __value_Result);
        }
        
{
            // Percent follows the same zero-is-omitted rule, so a progress of 0 percent produces
            // no percent property at all.
            int __value_Percent = value.Percent;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_Percent))
            {
                writer.WriteNumber(PropName_percent, __value_Percent);
            }
        }
        
        string? __value_Platform = value.Platform;
        if (__value_Platform != null)
        {
            writer.WriteString(PropName_platform, __value_Platform);
        }
        
        string? __value_ProgramVersion = value.ProgramVersion;
        if (__value_ProgramVersion != null)
        {
            writer.WriteString(PropName_programVersion, __value_ProgramVersion);
        }
        
{
            // Status and SubStatus are checked independently, so a message can carry a SubStatus
            // without a Status when Status is 0.
            int __value_Status = value.Status;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_Status))
            {
                writer.WriteNumber(PropName_status, __value_Status);
            }
        }
        
{
            int __value_SubStatus = value.SubStatus;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_SubStatus))
            {
                writer.WriteNumber(PropName_subStatus, __value_SubStatus);
            }
        }
        
        string? __value_StatusName = value.StatusName;
        if (__value_StatusName != null)
        {
            writer.WriteString(PropName_statusName, __value_StatusName);
        }
        
{
            // TotalDone and TotalWork are long, so they are compared against a long default of 0
            // rather than int.
            long __value_TotalDone = value.TotalDone;
            if (!global::System.Collections.Generic.EqualityComparer<long>.Default.Equals(default, __value_TotalDone))
            {
                writer.WriteNumber(PropName_totalDone, __value_TotalDone);
            }
        }
        
{
            int __value_TotalPercent = value.TotalPercent;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_TotalPercent))
            {
                writer.WriteNumber(PropName_totalPercent, __value_TotalPercent);
            }
        }
        
{
            long __value_TotalWork = value.TotalWork;
            if (!global::System.Collections.Generic.EqualityComparer<long>.Default.Equals(default, __value_TotalWork))
            {
                writer.WriteNumber(PropName_totalWork, __value_TotalWork);
            }
        }
        
{
            // A DateTime equal to default(DateTime), the minimum value, is skipped. Any other
            // value is written as a string by Utf8JsonWriter in its round-trip ISO 8601 form.
            global::System.DateTime __value_Utc = value.Utc;
            if (!global::System.Collections.Generic.EqualityComparer<global::System.DateTime>.Default.Equals(default, __value_Utc))
            {
                writer.WriteString(PropName_utc, __value_Utc);
            }
        }
        
        // Closes the object opened before the first property; the property count written ranges
        // from zero to all of them depending on which values are set.
        writer.WriteEndObject();
    }

    /// <summary>
    /// Builds the metadata System.Text.Json uses to read and write XfSlip39.Group. The metadata
    /// ties together the constructor delegate, the property list from GroupPropInit, the parameter
    /// list from GroupCtorParamInit and GroupSerializeHandler.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Group> Create_Group(global::System.Text.Json.JsonSerializerOptions options)
    {
        // When the options carry a custom converter for Group, the library builds metadata around
        // that converter and the whole block below is skipped.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfSlip39.Group>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Group> jsonTypeInfo))
        {
            // ObjectCreator is null, so there is no parameterless path. Deserialization must
            // collect values and call the three-argument constructor, whose args slots 0, 1 and 2
            // are cast to string, int and Share[] in the same order as GroupCtorParamInit
            // positions.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfSlip39.Group> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Sdk.Models.XfSlip39.Group((string)args[0], (int)args[1], (global::Gardavex.Sdk.Models.XfSlip39.Share[])args[2]),
                PropertyMetadataInitializer = _ => GroupPropInit(options),
                ConstructorParameterMetadataInitializer = GroupCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Group).GetConstructor(bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: new global::System.Type[] { typeof(string), typeof(int), typeof(global::Gardavex.Sdk.Models.XfSlip39.Share[]) }, modifiers: null),
                SerializeHandler = GroupSerializeHandler
            };
            // CreateObjectInfo combines the options with these delegates; the property and
            // parameter initializers are invoked lazily by the library, not here.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfSlip39.Group>(options, objectInfo);
            // A null NumberHandling means the type adds no override, so number handling comes from
            // the options.
            jsonTypeInfo.NumberHandling = null;
        }
        // Set on both branches so that metadata built from a custom converter still reports this
        // context as the resolver that produced it.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Returns the three property descriptors for Group in the order Description, Threshold,
    /// Shares, matching the serialize handler and constructor parameter order.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] GroupPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[3];
        // The Setter throws because Group's properties are init-only. Any value read from JSON
        // must therefore reach the object through the constructor parameter with the matching
        // name.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Group),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Group)obj).Description,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Description",
            JsonPropertyName = "description",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Group).GetProperty("Description", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Description is registered with JSON name "description"; CreatePropertyInfo returns the
        // descriptor bound to the given options.
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string?>(options, info0);
        // Both flags mark Description as non-nullable, so nullable-annotation checks in the
        // options can reject a null value for it.
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        // Threshold is an int value type, so unlike the string and array properties it gets no
        // nullability flags.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<int> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Group),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Group)obj).Threshold,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Threshold",
            JsonPropertyName = "threshold",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Group).GetProperty("Threshold", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(int), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<int>(options, info1);
        
        // Shares is an array of Share and uses the Share metadata resolved from the same options
        // for its elements.
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<global::Gardavex.Sdk.Models.XfSlip39.Share[]> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Group),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Group)obj).Shares,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Shares",
            JsonPropertyName = "shares",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Group).GetProperty("Shares", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(global::Gardavex.Sdk.Models.XfSlip39.Share[]), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // The Shares descriptor occupies the last slot of the three-element array; a descriptor
        // left unset would leave a null entry in the returned list.
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<global::Gardavex.Sdk.Models.XfSlip39.Share[]>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes a Group as an object with description, threshold and shares. A null group becomes
    /// JSON null, which is also how null entries inside a Group array are written.
    /// </summary>
    private void GroupSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfSlip39.Group? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        
        string? __value_Description = value.Description;
        if (__value_Description != null)
        {
            writer.WriteString(PropName_description, __value_Description);
        }
        
{
            // A Threshold of 0 is omitted. For example, a Group with threshold 2 writes threshold
            // 2, while threshold 0 writes no threshold property.
            int __value_Threshold = value.Threshold;
            if (!global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(default, __value_Threshold))
            {
                writer.WriteNumber(PropName_threshold, __value_Threshold);
            }
        }
        
        // A null Shares array is omitted entirely; an empty array is still written, as [].
        global::Gardavex.Sdk.Models.XfSlip39.Share[]? __value_Shares = value.Shares;
        if (__value_Shares != null)
        {
            // The property name must be written before handing the array to
            // ShareArraySerializeHandler, which writes only the array value itself.
            writer.WritePropertyName(PropName_shares);
            ShareArraySerializeHandler(writer, __value_Shares);
        }
        
        writer.WriteEndObject();
    }

    /// <summary>
    /// Lists Group's three constructor parameters. Position must agree with the args index cast in
    /// Create_Group's constructor delegate, and Name pairs each parameter with the property of the
    /// same name.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] GroupCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // HasDefaultValue is false for each parameter, so by default a JSON object missing a
            // property passes that type's default to the constructor: null for strings and arrays,
            // 0 for Threshold.
            Name = "Description",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Threshold",
            ParameterType = typeof(int),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Shares",
            ParameterType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Share[]),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>
    /// Builds array metadata for Group[], using Create_Group's element metadata through the same
    /// options.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Group[]> Create_GroupArray(global::System.Text.Json.JsonSerializerOptions options)
    {
        // As with single objects, a custom converter for Group[] in the options replaces the
        // metadata built below.
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfSlip39.Group[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Group[]> jsonTypeInfo))
        {
            global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Gardavex.Sdk.Models.XfSlip39.Group[]> collectionInfo = new()
            {
                ObjectCreator = null,
                SerializeHandler = GroupArraySerializeHandler
            };
            // With ObjectCreator null, the library collects elements and materializes the array
            // itself when reading.
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Gardavex.Sdk.Models.XfSlip39.Group>(options, collectionInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Writes a Group array element by element, delegating each element to GroupSerializeHandler.
    /// </summary>
    private void GroupArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfSlip39.Group[]? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartArray();
        // Elements are written in index order; a two-element array with a null second entry writes
        // an object followed by null. An empty array writes [].
        for (int i = 0; i < value.Length; i++)
        {
            GroupSerializeHandler(writer, value[i]);
        }

        writer.WriteEndArray();
    }

    /// <summary>
    /// Builds metadata for XfSlip39.Secret. Reading goes through its four-string constructor, with
    /// args slots 0 to 3 holding Bip39, Hex, Base64 and Text in that order.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Secret> Create_Secret(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfSlip39.Secret>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Secret> jsonTypeInfo))
        {
            // As for Group, ObjectCreator is null, so Secret can only be materialized through the
            // parameterized constructor.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfSlip39.Secret> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Sdk.Models.XfSlip39.Secret((string)args[0], (string)args[1], (string)args[2], (string)args[3]),
                PropertyMetadataInitializer = _ => SecretPropInit(options),
                ConstructorParameterMetadataInitializer = SecretCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret).GetConstructor(bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: new global::System.Type[] { typeof(string), typeof(string), typeof(string), typeof(string) }, modifiers: null),
                SerializeHandler = SecretSerializeHandler
            };
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfSlip39.Secret>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }

    /// <summary>
    /// Returns the four Secret property descriptors: Bip39, Hex, Base64 and Text. All four are
    /// strings with throwing setters and all are flagged non-nullable for get and set.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] SecretPropInit(global::System.Text.Json.JsonSerializerOptions options)
    {
        // The array length must equal the number of descriptors filled in below, four.
        var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[4];
        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info0 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Secret)obj).Bip39,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Bip39",
            JsonPropertyName = "bip39",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret).GetProperty("Bip39", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        // Each descriptor pairs the C# name with a lower-case JSON name; here Bip39 maps to
        // "bip39".
        properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info0);
        properties[0].IsGetNullable = false;
        properties[0].IsSetNullable = false;

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info1 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Secret)obj).Hex,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Hex",
            JsonPropertyName = "hex",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret).GetProperty("Hex", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info1);
        properties[1].IsGetNullable = false;
        properties[1].IsSetNullable = false;

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info2 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Secret)obj).Base64,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Base64",
            JsonPropertyName = "base64",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret).GetProperty("Base64", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info2);
        properties[2].IsGetNullable = false;
        properties[2].IsSetNullable = false;

        global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<string> info3 = new()
        {
            IsProperty = true,
            IsPublic = true,
            IsVirtual = false,
            DeclaringType = typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret),
            Converter = null,
            Getter = static obj => ((global::Gardavex.Sdk.Models.XfSlip39.Secret)obj).Text,
            Setter = static (obj, value) => throw new global::System.InvalidOperationException("Setting init-only properties is not supported in source generation mode."),
            IgnoreCondition = null,
            HasJsonInclude = false,
            IsExtensionData = false,
            NumberHandling = null,
            PropertyName = "Text",
            JsonPropertyName = "text",
            AttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Secret).GetProperty("Text", bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, returnType: typeof(string), types: global::System.Array.Empty<global::System.Type>(), modifiers: null)
        };
        properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<string>(options, info3);
        properties[3].IsGetNullable = false;
        properties[3].IsSetNullable = false;

        return properties;
    }

    /// <summary>
    /// Writes a Secret as an object with up to four string members in a fixed order. Any member
    /// that is null is left out, and a null Secret becomes JSON null.
    /// </summary>
    private void SecretSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Gardavex.Sdk.Models.XfSlip39.Secret? value)
    {
        if (value is null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStartObject();
        
        // A null Bip39 is skipped even though the metadata marks it non-nullable; this handler
        // checks only for null.
        string? __value_Bip39 = value.Bip39;
        if (__value_Bip39 != null)
        {
            writer.WriteString(PropName_bip39, __value_Bip39);
        }
        
        string? __value_Hex = value.Hex;
        if (__value_Hex != null)
        {
            writer.WriteString(PropName_hex, __value_Hex);
        }
        
        string? __value_Base64 = value.Base64;
        if (__value_Base64 != null)
        {
            writer.WriteString(PropName_base64, __value_Base64);
        }
        
        string? __value_Text = value.Text;
        if (__value_Text != null)
        {
            writer.WriteString(PropName_text, __value_Text);
        }
        
        writer.WriteEndObject();
    }

    /// <summary>
    /// Lists Secret's four constructor parameters. Their Position values must match the args
    /// indexes cast in Create_Secret's constructor delegate.
    /// </summary>
    private static global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[] SecretCtorParamInit() => new global::System.Text.Json.Serialization.Metadata.JsonParameterInfoValues[]
    {
        new()
        {
            // The parameter names match the C# property names, which is how each JSON value read
            // for a property is routed to its constructor slot.
            Name = "Bip39",
            ParameterType = typeof(string),
            Position = 0,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Hex",
            ParameterType = typeof(string),
            Position = 1,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Base64",
            ParameterType = typeof(string),
            Position = 2,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        },
        new()
        {
            Name = "Text",
            ParameterType = typeof(string),
            Position = 3,
            HasDefaultValue = false,
            DefaultValue = null,
            IsNullable = false
        }
    };

    /// <summary>
    /// Builds metadata for XfSlip39.Share, which is also used for the elements written under a
    /// Group's shares property.
    /// </summary>
    private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Share> Create_Share(global::System.Text.Json.JsonSerializerOptions options)
    {
        if (!TryGetTypeInfoForRuntimeCustomConverter<global::Gardavex.Sdk.Models.XfSlip39.Share>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Gardavex.Sdk.Models.XfSlip39.Share> jsonTypeInfo))
        {
            // Share is read through its three-string constructor. Its property list and parameter
            // list come from SharePropInit and ShareCtorParamInit, whose order must match args
            // slots 0 to 2.
            global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Gardavex.Sdk.Models.XfSlip39.Share> objectInfo = new()
            {
                ObjectCreator = null,
                ObjectWithParameterizedConstructorCreator = static args => new global::Gardavex.Sdk.Models.XfSlip39.Share((string)args[0], (string)args[1], (string)args[2]),
                PropertyMetadataInitializer = _ => SharePropInit(options),
                ConstructorParameterMetadataInitializer = ShareCtorParamInit,
                ConstructorAttributeProviderFactory = static () => typeof(global::Gardavex.Sdk.Models.XfSlip39.Share).GetConstructor(bindingAttr: BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, binder: null, types: new global::System.Type[] { typeof(string), typeof(string), typeof(string) }, modifiers: null),
                SerializeHandler = ShareSerializeHandler
            };
            jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Gardavex.Sdk.Models.XfSlip39.Share>(options, objectInfo);
            jsonTypeInfo.NumberHandling = null;
        }
        // Marks this context as the originating resolver on both the custom-converter and the
        // built-metadata paths, as the other Create_ methods do.
        jsonTypeInfo.OriginatingResolver = this;
        return jsonTypeInfo;
    }
}
