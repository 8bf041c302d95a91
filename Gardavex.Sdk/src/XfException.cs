/*
 * Reports a failure of the command line tool with its exit code, the arguments it was given and an
 * optional sub-status. An exit code of 0 means the exception has no tool exit code, which is the
 * value the message-only constructors pass.
 */
using System.Text;
using Gardavex.Sdk.Models;

namespace Gardavex.Sdk;

public class XfException : Exception
{
	public XfException(int exitCode, string message) : this(exitCode, message, Array.Empty<string>()) { }

	public string[] Args { get; } = [];

	public XfException(int exitCode, string message, IEnumerable<string> args) : base(message)
	{
		ExitCode = exitCode;
		Args = args.ToArray();
	}

	public XfException(int exitCode, XfSubStatusCode subStatusCode, string message, IEnumerable<string> args) : this(exitCode, message, args)
	{
		SubStatusCode = subStatusCode;
	}

	public XfException(int exitCode, string message, Exception innerException) : base(message, innerException)
	{
		ExitCode = exitCode;
	}

	public XfException(string message) : this(0, message) { }

	public XfException(string message, Exception innerException) : this(0, message, innerException) { }

	public int ExitCode { get; }

	public XfSubStatusCode SubStatusCode { get; }

	public override string ToString()
	{
		var s = base.ToString();
		var argsSb = new StringBuilder();
		foreach (var arg in Args)
		{
			argsSb.AppendLine($"Argument: '{arg}'");
		}
		// Only a nonzero exit code puts the code, shown as its XfStatusCode name, and one line per
		// argument before the usual text.
		if (ExitCode is not 0) s = $"Command line tool exit code: '{(XfStatusCode)ExitCode}'.\n{argsSb}\n{s}";
		return s;
	}
}
