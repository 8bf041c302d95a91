/*
 * Provides a static Startup hook whose body performs no work.
 */
using PelneBex.Models.Abstractions;

namespace PelneBex.Models.Operations;

public static class OsDependentSetup
{
    public static void Startup()
    {
    }
}
