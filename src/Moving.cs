using UnityEngine;

/// <summary>
/// State of InstallFromTemp: only moving the new files from temp into place is allowed.
/// </summary>
public class Moving :UpdaterState 
{				
	public Moving()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
	}
	
	public Moving(string previousState)
	{
		RecoverState();
		if (!string.IsNullOrEmpty(previousState))
		{
			ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
			console.LogControl(previousState + " Ends.");
		}
	}
	
	public sealed override bool isRevertingAllowed()
	{
		return false;
	}
	
	public sealed override bool isMovingAllowed()
	{
		return true;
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
		return false;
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
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_installing"))) ? "upd_installing" : CLocalizationServer.Get("upd_installing").Replace("\\n", "\n");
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
