/// <summary>
/// What the updater is working on: starting, its own update, the application's update, or the
/// repository paths reported to Cerberus. The mode text titles the console and the screen.
/// </summary>
public abstract class UpdatingMode
{
	/// <summary>
	/// Localized text of the mode; actions may replace it with another localization key.
	/// </summary>
	public string StateText { get; set; }

	/// <summary>
	/// Takes the mode's localized text, which titles the screen and the console box.
	/// </summary>
	protected UpdatingMode(string key)
	{
		StateText = UpdaterState.Localized(key);
		MonoSingleton<TitleStateAnimateText>.Instance.SetUpdateText(StateText);
		MonoSingleton<ConsoleAnimateText>.Instance.AddModeToConsole(StateText);
	}

	/// <summary>
	/// True while the launcher's own folder is the one being updated.
	/// </summary>
	public abstract bool isUpgradingUpdater();

	/// <summary>
	/// True while the repository paths are built from scratch and handed to Cerberus.
	/// </summary>
	public abstract bool isInitializating();
}
