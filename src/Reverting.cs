/// <summary>
/// State of RevertFromRepository: only reverting the working copies into temp is allowed.
/// </summary>
public class Reverting :UpdaterState 
{				
	public Reverting()
	{
		Starts();
	}
	
	public Reverting(string previousState)
	{
		Replaces(previousState);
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
			StateText = Localized(modeText);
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
		// Thirty frames per second keep the progress bar and the state text animation smooth.
		ShowWorkingScreen("upd_revert", false, 30);
	}
}
