/// <summary>
/// Mode that updates the simulator: the application repositories become the root path manager.
/// </summary>
public class UpdatingApplication : UpdatingMode
{
	public UpdatingApplication()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_mode_application"))) ? "upd_mode_application" : CLocalizationServer.Get("upd_mode_application").Replace("\\n", "\n");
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
