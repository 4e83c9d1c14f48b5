using UnityEngine;

/// <summary>
/// State of InitRepositoryPaths and the revision checks: only the repository paths may be
/// initialized, nothing is downloaded, reverted or moved.
/// </summary>
public class CheckingRepository :UpdaterState 
{				
	public CheckingRepository()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
	}
	
	public CheckingRepository(string previousState)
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
		return false;
	}
	
	public sealed override bool isDownloadingAllowed()
	{
		return false;
	}
	
	public sealed override bool isInitializingAllowed()
	{
		return true;
	}
	
	public sealed override bool revertneeded()
	{
		return false;
	}
	
	public sealed override bool changeModeAllowed()
	{
		return true;
	}
	
	public sealed override bool IsThereAnError()
	{
		return false;
	}
	
	public sealed override void RecoverState()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_checking_repository"))) ? "upd_checking_repository" : CLocalizationServer.Get("upd_checking_repository").Replace("\\n", "\n");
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
