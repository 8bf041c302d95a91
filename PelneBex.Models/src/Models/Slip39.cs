/*
 * Mirrors an SDK SLIP-39 share set as a JSON-serializable tree: the set holds groups, each group
 * holds shares, and each share carries three string forms. FromXfSlip39 builds the tree by copying
 * the description and threshold at each level, in the SDK's order. It turns any null share string
 * into an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace PelneBex.Models.Models;

public sealed record Slip39
{
    public static Slip39 FromXfSlip39(Sdk.Models.XfSlip39.ShareSet xfShareSet)
    {
        // The nested lists are built from the Select results with collection expressions, so the
        // result holds its own List instances. Group and share order matches the SDK collections.
        Slip39 result = new()
                        {
                            Description = xfShareSet.Description,
                            Threshold   = xfShareSet.Threshold,
                            Groups = [..xfShareSet.Groups.Select(xfGroup => new Slip39.Group
                                                                            {
                                                                                Description = xfGroup.Description,
                                                                                Threshold   = xfGroup.Threshold,
                                                                                Shares = [..xfGroup.Shares.Select(xfShare => new Slip39.Group.Share
                                                                                                                             {
                                                                                                                                 Slip39 = xfShare.Slip39 ?? string.Empty,
                                                                                                                                 Hex    = xfShare.Hex ?? string.Empty,
                                                                                                                                 Base64 = xfShare.Base64 ?? string.Empty
                                                                                                                             })]
                                                                            })]
                        };

        return result;
    }

    /// <summary>
    /// The lower-case JSON names fix the serialized shape. Because these members are required,
    /// every object initializer must set all three, as FromXfSlip39 does.
    /// </summary>
    [JsonPropertyName("description")]
    public required string Description { get; init; }

    [JsonPropertyName("threshold")]
    public required int Threshold { get; init; }

    [JsonPropertyName("groups")]
    public required List<Group> Groups { get; init; }

    /// <summary>
    /// A group has the same description, threshold and list shape as the outer set, but holds
    /// shares instead of groups.
    /// </summary>
    public sealed record Group
    {
        [JsonPropertyName("description")]
        public required string Description { get; init; } // Description of a group

        [JsonPropertyName("threshold")]
        public required int Threshold { get; init; }

        [JsonPropertyName("shares")]
        public required List<Share> Shares { get; init; }

        /// <summary>
        /// FromXfSlip39 replaces a null SDK value with an empty string, so a missing form
        /// serializes as "" rather than null.
        /// </summary>
        public sealed record Share
        {
            [JsonPropertyName("slip39")]
            public required string Slip39 { get; init; }

            [JsonPropertyName("hex")]
            public required string Hex { get; init; }

            [JsonPropertyName("base64")]
            public required string Base64 { get; init; }
        }
    }
}
