/// <summary>
/// Modes ChangeUpdaterState can set; NoChange leaves the current one.
/// </summary>
public enum UpdaterModes
{
	NoChange = 0,
	StartingLauncher,
	UpdatingUpdater,
	UpdatingApplication,
	RepositoryPathForCerberus
}
