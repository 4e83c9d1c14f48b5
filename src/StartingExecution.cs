/// <summary>
/// First state of the launcher, while the start is guarded, the configuration loaded and Cerberus
/// asked; no repository work may run yet, only the mode may change.
/// </summary>
public class StartingExecution :UpdaterState 
{				
	public StartingExecution()
	{
		Starts();
	}
	
	public StartingExecution(string previousState)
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
		return false;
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
		// Ten frames per second, as on the launch screen: nothing but the state text moves.
		ShowWorkingScreen("upd_starting", false, 10);
	}
}
