/*
 * Exposes the self-upgrade status. The bound bool is set to the current value, and when no
 * self-upgrade is in progress the configured event fires so the flow can leave the upgrade path.
 * Otherwise the flow continues.
 */
using HutongGames.PlayMaker;
using Updater;
using Updater.PlayMaker.Actions;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Return true if updater is upgrading itself")]
	public class IsUpgradingUpdater : UpdaterAction
	{
		public FsmBool isUpdatingUpdater;
		public FsmEvent NotUpdatingUpdater;
		
		public IsUpgradingUpdater(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			if(!UpdaterStatus.Instance.upgrading.isUpgradingUpdater())
			{
				if(ObjectUtil.IsNotNull(isUpdatingUpdater))
				{
					isUpdatingUpdater.Value=false;
				}
				
				if(ObjectUtil.IsNotNull(NotUpdatingUpdater))
				{
					Fsm.Event(NotUpdatingUpdater);
				}
			}
			else
			{
				if(ObjectUtil.IsNotNull(isUpdatingUpdater))
				{
					isUpdatingUpdater.Value=true;
				}
				
				KeepOnAction();
			}
			FinishAction();
		}
	}
}
