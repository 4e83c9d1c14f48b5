/// <summary>
/// Mode of the launcher's start, before any repository is set up; it neither upgrades the updater
/// nor initializes paths.
/// </summary>
public class StartingLauncher : UpdatingMode
{
	public StartingLauncher()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_mode_starting"))) ? "upd_mode_starting" : CLocalizationServer.Get("upd_mode_starting").Replace("\\n", "\n");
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
		return false;
	}
}
