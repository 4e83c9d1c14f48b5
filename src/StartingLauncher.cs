/// <summary>
/// Mode of the launcher's start, before any repository is set up; it neither upgrades the updater
/// nor initializes paths.
/// </summary>
public class StartingLauncher : UpdatingMode
{
	public StartingLauncher() : base("upd_mode_starting")
	{
	}

	public sealed override bool isUpgradingUpdater()
	{
		return false;
	}

	public sealed override bool isInitializating()
	{
		return false;
	}
}
