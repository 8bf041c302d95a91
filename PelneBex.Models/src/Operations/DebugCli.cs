/*
 * Holds one settable Enabled flag, which is false until something sets it.
 */
using System.Collections.Immutable;

namespace PelneBex.Models.Operations;

public class DebugCli
{
    public bool Enabled { get; set; }
}
