/*
 * JSON records for SLIP-39 results: shares in three text forms, groups of shares with a threshold,
 * the secret in bip39, hex, base64 and text forms, and the set that holds them.
 */
using System.Text.Json.Serialization;

namespace Gardavex.Sdk.Models.XfSlip39;

public sealed record Share(
	[property: JsonPropertyName("slip39")] string Slip39,
	[property: JsonPropertyName("hex")] string Hex,
	[property: JsonPropertyName("base64")] string Base64);

/// <summary>
/// A ShareSet lists groups, each with its own description, threshold and shares.
/// </summary>
public sealed record Group(
	[property: JsonPropertyName("description")] string Description,
	[property: JsonPropertyName("threshold")] int Threshold,
	[property: JsonPropertyName("shares")] Share[] Shares);

public sealed record Secret(
	[property: JsonPropertyName("bip39")] string Bip39,
	[property: JsonPropertyName("hex")] string Hex,
	[property: JsonPropertyName("base64")] string Base64,
	[property: JsonPropertyName("text")] string Text);

/// <summary>
/// A split secret (Groups filled) or a combined one (Value filled, written as "secret").
/// </summary>
public sealed record ShareSet(
	[property: JsonPropertyName("description")] string Description,
	[property: JsonPropertyName("threshold")] int Threshold,
	[property: JsonPropertyName("groups")] Group[] Groups,
	[property: JsonPropertyName("secret")] Secret? Value);
