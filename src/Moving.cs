/// <summary>
/// State of InstallFromTemp: only moving the new files from temp into place is allowed.
/// </summary>
public class Moving :UpdaterState 
{				
	public Moving()
	{
		Starts();
	}
	
	public Moving(string previousState)
	{
		Replaces(previousState);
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
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		ShowWorkingScreen("upd_installing", false, 30);
	}
}
