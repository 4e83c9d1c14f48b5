/*
 * Puts the updater into its error state: every permission query answers false and IsThereAnError
 * answers true. Both constructors run RecoverState first. RecoverState hides the title, state,
 * download-rate and downloaded-memory displays, disables the console, drops the frame rate to 1
 * and loads the localized error text into StateText. The constructors then log that text.
 */
using UnityEngine;

public class ErrorState :UpdaterState 
{				
	public ErrorState()
	{
        ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
        RecoverState();
        console.LogControl(getStateText() + " Starts: ");
	}
	
	/// <summary>
	/// Used when a previous state existed. It logs an error whose title is the current mode's
	/// StateText followed by the previous state's text.
	/// </summary>
	public ErrorState(string previousState)
	{
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		RecoverState();		
		console.LogError(getStateText() + " Starts: ", true, MonoSingleton<UpdaterStatus>.Instance.upgrading.StateText + " " + previousState);		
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
		StateAnimateText stateText = MonoSingleton<StateAnimateText>.Instance;
		DownloadWidthRate downloadWidth = MonoSingleton<DownloadWidthRate>.Instance;
		DownloadedMemory downloadedMemory = MonoSingleton<DownloadedMemory>.Instance;
		ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
		MonoSingleton<TitleStateAnimateText>.Instance.ActivateText(false);
        stateText.ActivateText(false);
		downloadWidth.ShowDownloadRate(false);
		downloadedMemory.ShowDownloadedMemory(false);
		console.EnableConsole(false);
		console.LogControl(StateText);
		Application.targetFrameRate = 1;
        // Falls back to the key itself when the lookup is empty. Literal backslash-n sequences
        // become real line breaks.
        StateText = (string.IsNullOrEmpty(CLocalizationServer.Get("upd_error"))) ? "upd_error" : CLocalizationServer.Get("upd_error").Replace("\\n", "\n");
	}
}
