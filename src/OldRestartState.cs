/*
 * Restart state: every permission query answers false, but IsThereAnError answers true.
 * RecoverState repeats the launch state's display setup with the localized restart text and a
 * frame rate of 1. The parameterless constructor also blanks the title display after logging the
 * start.
 */
using UnityEngine;

public class OldRestartState :UpdaterState 
{				
	public OldRestartState()
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();
		console.LogControl(getStateText() + " Starts: ");
		TitleStateAnimateText stateTitle = MonoSingleton<TitleStateAnimateText>.Instance;
		stateTitle.SetUpdateText(string.Empty);
	}
	
	/// <summary>
	/// StateText already holds the restart text here, because RecoverState ran first. A previous
	/// state with the same text logs without a title even when title is true.
	/// </summary>
	public OldRestartState(string previousState, bool title = false)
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
		return true;
	}
	
	public sealed override void RecoverState()
	{
		StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_restart"))) ? "upd_restart" : CLocalizationServer.Get("upd_restart").Replace("\\n", "\n");			
		StateAnimateText stateText = MonoSingleton<StateAnimateText>.Instance;
		stateText.SetUpdateText(StateText);
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;		
		console.ClearConsole();
		console.EnableConsole(false);
		DownloadWidthRate downloadWidth = MonoSingleton<DownloadWidthRate>.Instance;
		downloadWidth.ShowDownloadRate(false);
		DownloadedMemory downloadedMemory = MonoSingleton<DownloadedMemory>.Instance;
		downloadedMemory.ShowDownloadedMemory(false);
		// The lowest rate among these states; the launch state uses 10.
		Application.targetFrameRate = 1;
	}			
}
