/// <summary>
/// Mode that updates the launcher's own folder: the updater repository becomes the root path
/// manager and temp folders are kept.
/// </summary>
public class UpdatingUpdater : UpdatingMode
{
	public UpdatingUpdater()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_mode_updater"))) ? "upd_mode_updater" : CLocalizationServer.Get("upd_mode_updater").Replace("\\n", "\n");
		// The mode text titles the screen and the console box.
		MonoSingleton<TitleStateAnimateText>.Instance.SetUpdateText(StateText);
		MonoSingleton<ConsoleAnimateText>.Instance.AddModeToConsole(StateText);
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
