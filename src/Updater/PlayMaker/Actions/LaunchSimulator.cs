/*
 * Starts the application if nothing blocks it, logging the cause taken from the bound string. The
 * checks run in this order: already launched, wrong application files, launch not allowed, a
 * running instance under either executable name, then Cerberus's execution permission. A launch is
 * attempted only when all of them pass, and the updater state is restored afterwards whatever
 * happened.
 */
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;


namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("It launchs Simescar.")]
	public class LaunchSimulator : UpdaterAction
	{
		public FsmString cause;
        ProcessManager processmanager;
        UpdaterConfiguration updaterConfig;
		public LaunchSimulator(){}
		
		public override void OnEnter()
		{
			processmanager=ProcessManager.Instance;
			updaterConfig=UpdaterConfiguration.Instance;

			base.OnEnter();
			
			LaunchApplication((ObjectUtil.IsNotNull(cause)?cause.Value:string.Empty));
			KeepOnAction();
			FinishAction();
		}
		
		
		protected void LaunchApplication(string causeStr)
		{	
			Log("Launching application ("+causeStr+")...");
			// Records the branch taken for the final log: '1' for a blocked launch, '2' for an
			// attempt, '4' for an instance that is already running. It stays empty when
			// AppLaunched was already set.
			string debug = "";
			
			UpdaterState oldState=UpdaterStatus.Instance.state;

			if(UpdaterStatus.Instance.AppLaunched)
			{
				LogWarning("The simulator is already running.", true);
			}
			else if(UpdaterStatus.Instance.AppErrorFiles)
			{
				debug +="1";
				LogError("Error LaunchApplication: there is no simulator config file or branch -1");
			}
			else if(!UpdaterStatus.Instance.AppAllowed)
			{
				debug +="1";
				LogError("Error LaunchApplication: Launch app is not allowed" );
			}
			else if(processmanager.CheckInstanceNumberCMD("Simescar.exe")== 0 
					&& processmanager.CheckInstanceNumberCMD(updaterConfig.sim_name)==0)
			{
					if(Cerberus.IsExecutionAllowed())
					{
						// The state becomes LaunchingApplication only for the attempt; the saved
						// state is put back below.
						UpdaterStatus.Instance.state=new LaunchingApplication();
						debug +="2";
						if(processmanager.LaunchApplication())
						{
							QualitySettings.vSyncCount = 0;
							UpdaterStatus.Instance.AppLaunched=true;
							console.Log("App Launched");
						}
						else
						{
							// A failed start reports updater error 1 and leaves AppLaunched false.
							TreatUpdaterError(1);
						}
					}
					else
					{
						LogError("Error LaunchApplication: SimFleetManager does not allow to launch the application.");
					}
			}
			else
			{
				LogWarning("The simulator is already running.", true);
				debug +="4";
			}
			
			// Reverting the state to a stable state
			UpdaterStatus.Instance.state=new FreePermission(UpdaterStatus.Instance.state.getStateText(), false);
			UpdaterStatus.Instance.state=oldState;
			UpdaterStatus.Instance.state.RecoverState();
			
			Log("Application launched with result "+debug);
			
		}
		
		
		
		
	}	
}
