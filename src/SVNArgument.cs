using System;

/// <summary>
/// Wraps a command-line argument in double quotes and escapes any quotes inside; null becomes "".
/// </summary>
public static class SVNArgument
{
	public static string Quote (string value)
	{
		if (value == null)
			value = string.Empty;
		return "\"" + value.Replace("\"", "\\\"") + "\"";
	}
}
