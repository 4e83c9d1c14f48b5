/// <summary>
/// Mode that updates the launcher's own folder: the updater repository becomes the root path
/// manager and temp folders are kept.
/// </summary>
public class UpdatingUpdater : UpdatingMode
{
	public UpdatingUpdater() : base("upd_mode_updater")
	{
	}

	public sealed override bool isUpgradingUpdater()
	{
		return true;
	}

	public sealed override bool isInitializating()
	{
		return false;
	}
}
