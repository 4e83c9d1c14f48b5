using UnityEngine;

/// <summary>
/// State of RevertFromRepository: only reverting the working copies into temp is allowed.
/// </summary>
public class Reverting :UpdaterState 
{				
	public Reverting()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
	}
	
	public Reverting(string previousState)
	{
		RecoverState();
		if (!string.IsNullOrEmpty(previousState))
		{
			ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
			console.LogControl(previousState + " Ends.");
		}
	}
	
	/// <summary>
	/// Shows the current mode's text while the working copies are reverted: RevertFromRepository
	/// sets it to the key "upd_checksum" when the application is checked, so a key is localized.
	/// Called from worker threads.
	/// </summary>
	public void setRevertingText()
	{
		lock (this)
		{
			string modeText = MonoSingleton<UpdaterStatus>.Instance.upgrading.StateText;
			StateText = (string.IsNullOrEmpty(CLocalizationServer.Get(modeText))) ? modeText : CLocalizationServer.Get(modeText).Replace("\\n", "\n");
			MonoSingleton<StateAnimateText>.Instance.SetUpdateText(StateText);
		}
	}
	
	public sealed override bool isRevertingAllowed()
	{
		return true;
	}
	
	public sealed override bool isMovingAllowed()
	{
		return false;
	}
	
	public sealed override bool isDownloadingAllowed()
	{
		return false;
	}
	
	public sealed override bool isInitializingAllowed()
	{
		return false;
	}
	
	public sealed override bool revertneeded()
	{
		return true;
	}
	
	public sealed override bool changeModeAllowed()
	{
		return false;
	}
	
	public sealed override bool IsThereAnError()
	{
		return false;
	}
	
	public sealed override void RecoverState()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_revert"))) ? "upd_revert" : CLocalizationServer.Get("upd_revert").Replace("\\n", "\n");
		StateAnimateText stateText = MonoSingleton<StateAnimateText>.Instance;
		stateText.SetUpdateText(StateText);
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		console.AddTitleToConsole(StateText);
		console.EnableConsole(true);
		DownloadWidthRate downloadWidth = MonoSingleton<DownloadWidthRate>.Instance;
		downloadWidth.ShowDownloadRate(false);
		DownloadedMemory downloadedMemory = MonoSingleton<DownloadedMemory>.Instance;
		downloadedMemory.ShowDownloadedMemory(false);
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		Application.targetFrameRate = 30;
	}
}
