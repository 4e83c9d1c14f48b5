/*
 * Gates installation moves on the current updater state alone. The bound bool gets the answer, and
 * a refusal fires the configured event instead of continuing.
 */
using HutongGames.PlayMaker;
using Updater;
using Updater.PlayMaker.Actions;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check installation permission.")]
	public class IsMovingAllowed : UpdaterAction
	{
		public FsmEvent NotContinueMoving;
		public FsmBool move;
		
		public IsMovingAllowed(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			if(AllowedMove())
			{
				if(ObjectUtil.IsNotNull(move))
				{
					move.Value=true;
				}
				KeepOnAction();
			}
			else
			{
				if(ObjectUtil.IsNotNull(move))
				{
					move.Value=false;
				}
				if(ObjectUtil.IsNotNull(NotContinueMoving))
				{
                    Fsm.Event(NotContinueMoving);
				}
			}
			
			FinishAction();
		}
	
		/// <summary>
		/// Unlike the download check, Cerberus is not consulted here.
		/// </summary>
		protected bool AllowedMove()
		{
			return UpdaterStatus.Instance.state.isMovingAllowed();
		}
	
	}
}
