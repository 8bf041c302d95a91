/*
 * Holds an optional scope and purpose with a protection mode, compared by value.
 */
using Gardavex.Common.Models;

namespace PelneBex.Models.StringProtection;

public record ProtectionParameters(string? Scope, string? Purpose, ProtectionMode Mode);
