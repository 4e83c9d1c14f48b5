/// <summary>
/// Mode that updates the simulator: the application repositories become the root path manager.
/// </summary>
public class UpdatingApplication : UpdatingMode
{
	public UpdatingApplication() : base("upd_mode_application")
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
