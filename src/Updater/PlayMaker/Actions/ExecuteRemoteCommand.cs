/*
 * Asks the ProcessManager singleton to execute its remote command, then keeps the action on and
 * finishes it.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Executes Remote Command")]
	public class ExecuteRemoteCommand : UpdaterAction
	{
		public override void OnEnter ()
		{
			base.OnEnter();
			StartRemoteCommand();
			FinishAction();
		}
		
		protected void StartRemoteCommand()
		{
			ProcessManager.Instance.ExecuteRemoteCommand();
			
			KeepOnAction();
		}
		
	}
}
