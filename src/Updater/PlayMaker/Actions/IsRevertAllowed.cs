/*
 * Gates reverting on both the updater state and Cerberus's update permission. It stores the answer
 * in the bound bool and fires the configured event on refusal.
 */
using HutongGames.PlayMaker;
using Updater;
using Updater.PlayMaker.Actions;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check Revert permission.")]
	public class IsRevertAllowed : UpdaterAction
	{
		public FsmEvent NotContinueReverting;
		public FsmBool revert;
		
		public IsRevertAllowed(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			if(AllowedRevert())
			{
				if(ObjectUtil.IsNotNull(revert))
				{
					revert.Value=true;
				}
				KeepOnAction();
			}
			else
			{
			    if(ObjectUtil.IsNotNull(revert))
				{
					revert.Value=false;
				}
				
				if(ObjectUtil.IsNotNull(NotContinueReverting))
				{
                    Fsm.Event(NotContinueReverting);
				}
			}
	    
			FinishAction();
		}	
	
	
		protected bool AllowedRevert()
		{
			UpdaterStatus updaterstatus=MonoSingleton<UpdaterStatus>.Instance;

			if(updaterstatus.state.isRevertingAllowed())
			{
				if(Cerberus.IsUpdateAllowed())
					return true;
				else
				{
					LogWarning("IsRevertAllowed Action: SimFLeet does not allow to revert new contents");
				}
			}
			else
			{
				LogWarning("IsRevertAllowed Action: Current state has not reverting permissions.");
			}
			
			
			// Reached on every refusal. The working copy is cleared, and launching is re-allowed
			// unless a self-upgrade is running or the application files were flagged wrong, so a
			// refused revert leaves the application launchable.
			updaterstatus.rootPathManager.ClearWorkingCopy();
	        if(!updaterstatus.upgrading.isUpgradingUpdater() && !updaterstatus.AppErrorFiles)
	        {
	            updaterstatus.AppAllowed=true;
	        }
			return false;
		}
	}
}
