/*
 * Reports a finished update the older way when installation did not need the user's go-ahead and
 * the application is running outside a self-upgrade. In that case it creates updateComplete.info,
 * shows the localized update title, sets the bound bool and fires the configured event. The bool
 * is reset to false first, so it stays false whenever that path is not taken.
 */
using System.IO;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check if user can update or if user must reboot in order to install.")]
	public class OldNotifyUpdate : UpdaterAction
	{
		public FsmBool isOldUpdate;
		public FsmEvent OldUpdate;
		
		public OldNotifyUpdate(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			if(ObjectUtil.IsNotNull(isOldUpdate))
			{
				isOldUpdate.Value=false;
			}
			// This condition is the negation of the one checked in InstallButtonRequired.
			if(!UpdaterStatus.InstallButtonImplemented.isActive() || !Cerberus.RequiresUserAuthorization())
			{
				if(!UpdaterStatus.Instance.upgrading.isUpgradingUpdater()  && UpdaterStatus.Instance.AppLaunched)
				{
					Log("Is application launched? "+UpdaterStatus.Instance.AppLaunched);
					OldNotify();
					
					if(ObjectUtil.IsNotNull(isOldUpdate))
					{
						isOldUpdate.Value=true;
					}
				
					if(ObjectUtil.IsNotNull(OldUpdate))
					{
						Fsm.Event(OldUpdate);
					}
					
				}
			}
			KeepOnAction();
			
			FinishAction();
			
		}
		
		
		protected void OldNotify()
		{
			LogControl("Update complete", true);	
			
			// Inform by filesystem	
		    FileStream fs = File.Create("updateComplete.info");
		    fs.Close();
		    
		    CourierPercentageProgress updatercourier=CourierPercentageProgress.Instance;
		    updatercourier.SetText(-1f, CLocalizationServer.Get("updatepopuptitle"));
		}
			
		
	}
}
