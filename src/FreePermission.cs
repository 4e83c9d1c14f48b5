/// <summary>
/// Stable state between phases and after the simulator is launched: every repository operation may
/// run from here and the mode may change.
/// </summary>
public class FreePermission :UpdaterState 
{				
	public FreePermission()
	{
		Starts();
	}
	
	public FreePermission(string previousState, bool title = false)
	{
		RecoverState();
		if (!string.IsNullOrEmpty(previousState))
		{
			ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
			// The same title rule as LaunchingApplication: a title only when the previous state
			// differs from this one.
			if (!title || previousState.Equals(StateText))
			{
				console.LogControl(previousState + " Ends.");
			}
			else
			{
				console.LogControl(previousState + " Ends.", true, MonoSingleton<UpdaterStatus>.Instance.upgrading.StateText + " " + previousState);
			}
		}
	}
	
	public sealed override bool isRevertingAllowed()
	{
		return true;
	}
	
	public sealed override bool isMovingAllowed()
	{
		return true;
	}
	
	public sealed override bool isDownloadingAllowed()
	{
		return true;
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
		// Ten frames per second, as on the launch screen: the launcher stays light while idle.
		ShowWorkingScreen("upd_ready", false, 10);
	}
}
