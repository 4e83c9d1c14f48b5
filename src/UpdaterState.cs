using UnityEngine;

/// <summary>
/// A phase of the updater. Each state says which repository work may run while it is current and
/// shows its localized text on screen through RecoverState.
/// </summary>
public abstract class UpdaterState
{
	/// <summary>
	/// Localized text of the state, set by RecoverState.
	/// </summary>
	public string StateText { get; protected set; }

	public string getStateText()
	{
		return StateText;
	}

	public abstract bool isRevertingAllowed();

	public abstract bool isMovingAllowed();

	public abstract bool isDownloadingAllowed();

	public abstract bool isInitializingAllowed();

	public abstract bool revertneeded();

	public abstract bool changeModeAllowed();

	public abstract bool IsThereAnError();

	/// <summary>
	/// Sets the state text and puts the screen in the state's layout.
	/// </summary>
	public abstract void RecoverState();

	/// <summary>
	/// The localized text of a key ("\\n" as line breaks), or the key itself when there is none.
	/// </summary>
	public static string Localized(string key)
	{
		string text = CLocalizationServer.Get(key);
		return string.IsNullOrEmpty(text) ? key : text.Replace("\\n", "\n");
	}

	/// <summary>
	/// Shows the first state of the run and logs that it starts.
	/// </summary>
	protected void Starts()
	{
		RecoverState();
		MonoSingleton<ConsoleAnimateText>.Instance.LogControl(getStateText() + " Starts: ");
	}

	/// <summary>
	/// Shows this state in place of the previous one and logs that the previous one ends.
	/// </summary>
	protected void Replaces(string previousState)
	{
		RecoverState();
		if (!string.IsNullOrEmpty(previousState))
		{
			MonoSingleton<ConsoleAnimateText>.Instance.LogControl(previousState + " Ends.");
		}
	}

	/// <summary>
	/// The screen of a working state: its text on screen and as the console title, the console on,
	/// the download rate and size shown or not, and the frame rate.
	/// </summary>
	protected void ShowWorkingScreen(string key, bool showDownload, int frameRate)
	{
		StateText = Localized(key);
		MonoSingleton<StateAnimateText>.Instance.SetUpdateText(StateText);
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		console.AddTitleToConsole(StateText);
		console.EnableConsole(true);
		MonoSingleton<DownloadWidthRate>.Instance.ShowDownloadRate(showDownload);
		MonoSingleton<DownloadedMemory>.Instance.ShowDownloadedMemory(showDownload);
		Application.targetFrameRate = frameRate;
	}
}
