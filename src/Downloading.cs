/// <summary>
/// State of the download: downloading is allowed, and reverting too, since every download ends with
/// the revert of the working copies into temp.
/// </summary>
public class Downloading :UpdaterState 
{				
	public Downloading()
	{
		Starts();
	}
	
	public Downloading(string previousState)
	{
		Replaces(previousState);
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
		// The download rate and the downloaded size are shown only in this state.
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		ShowWorkingScreen("upd_downloading", true, 30);
	}
}
