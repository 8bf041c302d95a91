using Gardavex.Sdk.Models;

namespace Gardavex.Sdk.Extensions;

public static class XfCredentialsExtensions
{
	/// <summary>
	/// Lets a single password be passed; the instance method still wins for collections.
	/// </summary>
	public static void AddPasswords(this XfCredentials credentials, params string[] passwords) => credentials.AddPasswords((IEnumerable<string>)passwords);
}
