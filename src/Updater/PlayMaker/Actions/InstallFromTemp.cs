/*
 * Installs downloaded content by moving each repository flagged as moving out of its temp
 * directory, then deleting the old copies, while reporting progress. OnEnter starts the Install
 * coroutine, which checks that the application is not running, runs Move, marks the repositories
 * as changed and, on a clean run outside a self-upgrade, resets the launch flags and the version
 * label. Move works in two threaded phases, each gated on the error flag shared through the
 * RepositoryPathManager. Any flagged error leads to ErrorRoutine, which recovers the old
 * directories and reports updater error 26.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;


namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Start Installation Routine.")]
	
	public class InstallFromTemp : UpdaterThreadedAction
	{
		/// <summary>
		/// Progress from 0 to 100, shared by the move delegates and guarded by lock(this). It is
		/// reset to 0 at the start and end of Move.
		/// </summary>
		float Percentage;
		
		
		public InstallFromTemp(){
			
		}
		
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			StartCoroutine(Install());
			
		}
		
		
		IEnumerator Install()
		{
				ProcessManager processmanager=ProcessManager.Instance;
				UpdaterConfiguration updaterConfig=UpdaterConfiguration.Instance;
				
				// A running instance under either executable name blocks installation. Outside an
				// updater self-upgrade this raises the move error flag, so Move skips both phases
				// and goes straight to ErrorRoutine.
				if (processmanager.CheckInstanceNumberCMD("Simescar.exe")!=0 || processmanager.CheckInstanceNumberCMD(updaterConfig.sim_name)!=0)
				{
    				if(!UpdaterStatus.Instance.upgrading.isUpgradingUpdater())
    				{
    					LogError("Error Moving: Application is not supposed to be running.");
    					UpdaterStatus.Instance.rootPathManager.thereIsAnErrorMoving();
    				}
				}
				
				console.LogWarning("AbstractUpdater: Move -> moving files from temp directory starts");
				// Only repositories whose isMoving() is true are installed. The same array feeds
				// both phases and the recovery.
				RepositoryPath[] repositoriesToInstall=UpdaterStatus.Instance.rootPathManager.getlist().Where(p => p.isMoving()).ToArray();
				yield return StartCoroutine(Move(UpdaterStatus.Instance.rootPathManager,repositoriesToInstall));
				console.LogWarning("AbstractUpdater: Move -> moving files from temp directory ends");
				UpdaterStatus.Instance.rootPathManager.setChangedRepository();
				
				// During an updater self-upgrade, launch flags and the version label stay
				// untouched, because the new updater instance finishes the job; after a move
				// error they stay too, as the old directories were recovered.
				if(!UpdaterStatus.Instance.upgrading.isUpgradingUpdater() && !UpdaterStatus.Instance.rootPathManager.IsThereAnErrorMoving())
				{
    			    UpdaterStatus.InstallButtonImplemented.destroyVariable(); 
    			    UpdaterStatus.UserAuthorization.deactivateVariable();       
    				UpdaterStatus.latestVersion.deactivateVariable();
    				UpdaterStatus.restartWhenReady.deactivateVariable();
    				
    			UpdaterStatus.Instance.AppAllowed=true;
    			UpdaterStatus.Instance.AppLaunched=false;
				UpdaterStatus.Instance.AppErrorFiles=false;
				Cerberus.SetuserAuthorizationError(false);
                if(!string.IsNullOrEmpty(UpdaterStatus.Instance.new_version))
                {
    			    UpdaterStatus.Instance.VersionLabel.text="Version: "+UpdaterStatus.Instance.new_version + "\n" + UpdaterStatus.Instance.UpdaterVersion;
    			    UpdaterStatus.Instance.SimulatorCurrentVersion=UpdaterStatus.Instance.new_version;

                }
                
				}
				KeepOnAction();
				
				FinishAction();
				
		}
	
		
		///<summary>
		///Moves repositories
		///</summary>
		protected IEnumerator Move(RepositoryPathManager rootPaths,RepositoryPath[] repositoriesToInstall)
		{
			int total=repositoriesToInstall.Length;
			Log("Total directories to install: "+total);
		
			
			// Each finished repository adds an equal share: for example, 4 repositories give 25
			// each and reach 100 after the last one. With no repositories this is infinite, but no
			// delegate ever adds it, so progress stays at 0.
			float onepiece=100.0f/total;
			Percentage=0.0f;
			
			UpdaterStatus updaterStatus = UpdaterStatus.Instance;			
			CourierPercentageProgress updatercourier=CourierPercentageProgress.Instance;
			updatercourier.SetText(Percentage,updaterStatus.state.StateText);
			
			
			Log("Starts step 2 of 3");
			// Phase 2 runs only if no earlier error has been flagged, such as the
			// running-application check in Install.
			if (!rootPaths.IsThereAnErrorMoving())
			{
				
				List<System.Action> actions = new List<System.Action>();
				foreach (RepositoryPath rootPath in repositoriesToInstall)
			    {
			    	actions.Add(delegate
					{
			    		rootPath.moveDirectoryTemp();
			    		// Delegates can finish in any order, so the shared Percentage and the
			    		// progress text are updated under the lock.
			    		lock(this)
			    		{
							Percentage+=onepiece;
			    			updatercourier.SetText(Percentage,updaterStatus.state.StateText);
			    		}
					});
			    }
			
				// Waits until every move delegate has ended before checking the error flag they
				// may have raised.
				yield return StartCoroutine(LaunchThreadList(actions));
				
				if(rootPaths.IsThereAnErrorMoving())
				{
					LogError("Error in step 2 of 3 move");
				}
			
			}
			Log("Ends step 2 of 3");
				
						
			
			Log("Starts step 3 of 3");
			// Old directories are deleted only after every move succeeded, so a failed move still
			// has the old copies available for recovery.
			if (!rootPaths.IsThereAnErrorMoving())
			{
				
				System.Collections.Generic.List<System.Action> actions = new System.Collections.Generic.List<System.Action>();
				foreach (RepositoryPath rootPath in repositoriesToInstall)
			    {
			    	actions.Add(delegate()
					{
			    		rootPath.deleteOld();
					});
			    }
			    
				yield return StartCoroutine(LaunchThreadList(actions));
				
				if(rootPaths.IsThereAnErrorMoving())
				{
					LogError("Error in step 3 of 3 copy");
				}
					
				// Runs whether or not deletion flagged an error.
				rootPaths.invalidateTempFolder();
				
				
				
				// During a self-upgrade, the temp folders, the obsolete directories and the
				// keyboard-forced installation setting are all left in place.
				if(!updaterStatus.upgrading.isUpgradingUpdater())
				{
					rootPaths.deleteTempfolders();
					rootPaths.deleteObsoleteDirectories();
					
					Cerberus.ForceInstallationByKeyBoard(false);
				}
			}
			
			// An error from the running check, phase 2 or phase 3 ends here. Recovery runs on a
			// thread and is awaited before the progress text is erased.
			if(rootPaths.IsThereAnErrorMoving())
			{
				yield return StartCoroutine(LaunchThread(delegate
                {
                    ErrorRoutine(repositoriesToInstall, rootPaths);
                }));
			}
			
			Log("Ends step 3 of 3");	
			updatercourier.EraseText();
			Percentage=0.0f;
	    }
	    
	    ///<summary>
	    /// Tries to put directories in a safe state if any error ocurrs
	    /// </summary>
		private void ErrorRoutine(RepositoryPath[] repositoriesToInstall,RepositoryPathManager rootPaths)
		{
			// Recovery covers every repository in the install set, including any whose move never
			// ran.
			foreach (RepositoryPath rootPath in repositoriesToInstall)
		    {
				LogWarning("Starts '"+rootPath.getpath()+"' recovery");
				rootPath.recoverOldDirectories();
				LogWarning("Ends '"+rootPath.getpath()+"' recovery");
		    }
			
			rootPaths.deleteTempfolders();
			// Updater error 26 is reported only after recovery and temp cleanup are done.
			TreatUpdaterError(26);
		}
		
		
	}
}
