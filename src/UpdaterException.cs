using System;

/// <summary>
/// Raised when the configuration cannot be loaded or an error text cannot be localized.
/// </summary>
public class UpdaterException : Exception
{
	/// <summary>
	/// Updater error codes of the configuration load, looked up as "8.&lt;code&gt;".
	/// </summary>
	public enum Error
	{
		configFailed = 14,
		applicationincorrectfiles = 15
	}

	public UpdaterException()
	{
	}
}
