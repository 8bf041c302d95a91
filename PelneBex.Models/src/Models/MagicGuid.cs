/*
 * Provides one fixed Guid, created once as a static read-only value.
 */
using System;

namespace PelneBex.Models.Models;

internal static class MagicGuid
{
    public static readonly Guid Value =
        new( // LGTM[cs/hardcoded-guid]
            "2E07B9C0-934F-46F1-A015-792CA1D9E821");
}
