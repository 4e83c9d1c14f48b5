using System;
using System.Text.RegularExpressions;

/// <summary>
/// Wraps a command-line argument in double quotes and escapes any quotes inside; null becomes "".
/// Backslashes before a quote or at the end are doubled so they do not escape it: C:\dir\ becomes
/// "C:\dir\\".
/// </summary>
public static class SVNArgument
{
	public static string Quote (string value)
	{
		if (value == null)
			value = string.Empty;
		return "\"" + Regex.Replace(Regex.Replace(value, @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
	}
}
