/*
 * Hands control to the updater launcher when the updater itself must be replaced. If a
 * self-upgrade is in progress, or the repository manager reports that a launcher installation is
 * needed, it kills the remote command, launches the updater and quits the application. Otherwise
 * it does nothing and the action finishes.
 */
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Start ScnUpdater Installation Routine.")]
	
	
	public class InstallUpdater : UpdaterAction
	{
		
		
		public InstallUpdater(){
			
		}
		
		
		
		public override void OnEnter()
		{
			base.OnEnter();
			UpdateScnUpdater();
			FinishAction();
		}
		
		/// <summary>
		/// If in this installation has been updated the launcher, updates it
		/// </summary>
		void UpdateScnUpdater()
		{
		    UpdaterStatus updaterstatus = MonoSingleton<UpdaterStatus>.Instance;	
		    ProcessManager processmanager=ProcessManager.Instance;
		    
			if(updaterstatus.upgrading.isUpgradingUpdater() || updaterstatus.rootPathManager.IsLauncherInstallationNeeded())
			{
				processmanager.KillRemoteCommand();
				processmanager.LaunchScnUpdater();
				LogControl("RevertingFromRepository: Launcher is exiting -- Updating updater");			
				Application.Quit();
			}	
		}	
	}
}
