/*
 * State shown while the application is being launched: every permission query answers false and it
 * reports no error. RecoverState puts the localized launch text on the state display, clears and
 * disables the console, hides the download-rate and memory displays, and sets the frame rate to
 * 10.
 */
using UnityEngine;

public class LaunchingApplication :UpdaterState 
{				
	public LaunchingApplication()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
	}
	
	/// <summary>
	/// With title left false, as ChangeUpdaterState calls it, the previous state's end is always
	/// logged plainly. With title true the log gets a mode-based title, unless the previous text
	/// equals this state's own text. An empty or null previousState logs nothing.
	/// </summary>
	public LaunchingApplication(string previousState, bool title = false)
	{
		RecoverState();
		if (!string.IsNullOrEmpty(previousState))
		{
			ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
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
		return false;
	}
	
	public sealed override bool IsThereAnError()
	{
		return false;
	}
		
	public sealed override void RecoverState()
	{
		// Missing translations fall back to the key itself, and escaped newlines become real line
		// breaks.
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_launch_app"))) ? "upd_launch_app" : CLocalizationServer.Get("upd_launch_app").Replace("\\n", "\n");			
		StateAnimateText stateText = MonoSingleton<StateAnimateText>.Instance;
		stateText.SetUpdateText(StateText);
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;		
		console.ClearConsole();
		console.EnableConsole(false);
		DownloadWidthRate downloadWidth = MonoSingleton<DownloadWidthRate>.Instance;
		downloadWidth.ShowDownloadRate(false);
		DownloadedMemory downloadedMemory = MonoSingleton<DownloadedMemory>.Instance;
		downloadedMemory.ShowDownloadedMemory(false);
		Application.targetFrameRate = 10;
	}
}
