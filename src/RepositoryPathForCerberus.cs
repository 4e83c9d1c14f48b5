/// <summary>
/// Initializing mode: both path managers are built and checked, joined into one root list and
/// handed to Cerberus.SetRepositoryPathManager.
/// </summary>
public class RepositoryPathForCerberus : UpdatingMode
{
	public RepositoryPathForCerberus()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_mode_cerberus"))) ? "upd_mode_cerberus" : CLocalizationServer.Get("upd_mode_cerberus").Replace("\\n", "\n");
		// The mode text titles the screen and the console box.
		MonoSingleton<TitleStateAnimateText>.Instance.SetUpdateText(StateText);
		MonoSingleton<ConsoleAnimateText>.Instance.AddModeToConsole(StateText);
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
