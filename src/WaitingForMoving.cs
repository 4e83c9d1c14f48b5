/// <summary>
/// State that waits for the installation (the install button or the simulator to close): only
/// moving from temp may run.
/// </summary>
public class WaitingForMoving :UpdaterState 
{				
	public WaitingForMoving()
	{
		Starts();
	}
	
	public WaitingForMoving(string previousState)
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
		// Ten frames per second while waiting, as on the launch screen.
		ShowWorkingScreen("upd_waiting_install", false, 10);
	}
}
