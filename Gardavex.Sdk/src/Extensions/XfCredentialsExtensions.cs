using Gardavex.Sdk.Models;

namespace Gardavex.Sdk.Extensions;

public static class XfCredentialsExtensions
{
	/// <summary>
	/// Lets a single password be passed; the instance method still wins for collections.
	/// </summary>
	public static void AddPasswords(this XfCredentials c, params string[] p) => c.AddPasswords((IEnumerable<string>)p);
}
