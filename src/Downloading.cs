using UnityEngine;

/// <summary>
/// State of the download: downloading is allowed, and reverting too, since every download ends with
/// the revert of the working copies into temp.
/// </summary>
public class Downloading :UpdaterState 
{				
	public Downloading()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
	}
	
	public Downloading(string previousState)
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
		return true;
	}
	
	public sealed override bool isMovingAllowed()
	{
		return false;
	}
	
	public sealed override bool isDownloadingAllowed()
	{
		return true;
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
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_downloading"))) ? "upd_downloading" : CLocalizationServer.Get("upd_downloading").Replace("\\n", "\n");
		StateAnimateText stateText = MonoSingleton<StateAnimateText>.Instance;
		stateText.SetUpdateText(StateText);
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		console.AddTitleToConsole(StateText);
		console.EnableConsole(true);
		// The download rate and the downloaded size are shown only in this state.
		DownloadWidthRate downloadWidth = MonoSingleton<DownloadWidthRate>.Instance;
		downloadWidth.ShowDownloadRate(true);
		DownloadedMemory downloadedMemory = MonoSingleton<DownloadedMemory>.Instance;
		downloadedMemory.ShowDownloadedMemory(true);
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		Application.targetFrameRate = 30;
	}
}
