/// <summary>
/// Names of the per-user environment variables the launcher shares with other programs.
/// </summary>
public static class EnvironmentVariableKeys
{
	/// <summary>
	/// Holds the updater state text; "Empty" when the launcher is not working.
	/// </summary>
	public const string UpdaterStateInformation = "UpdaterState";
}
