/// <summary>
/// State of InitRepositoryPaths and the revision checks: only the repository paths may be
/// initialized, nothing is downloaded, reverted or moved.
/// </summary>
public class CheckingRepository :UpdaterState 
{				
	public CheckingRepository()
	{
		Starts();
	}
	
	public CheckingRepository(string previousState)
	{
		Replaces(previousState);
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
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		ShowWorkingScreen("upd_checking_repository", false, 30);
	}
}
