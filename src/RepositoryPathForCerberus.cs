/// <summary>
/// Initializing mode: both path managers are built and checked, joined into one root list and
/// handed to Cerberus.SetRepositoryPathManager.
/// </summary>
public class RepositoryPathForCerberus : UpdatingMode
{
	public RepositoryPathForCerberus() : base("upd_mode_cerberus")
	{
	}

	public sealed override bool isUpgradingUpdater()
	{
		return false;
	}

	public sealed override bool isInitializating()
	{
		return true;
	}
}
