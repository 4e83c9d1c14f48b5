/*
 * Fires GoInstall when the root manager has files to move and Cerberus allows updates. Install is
 * reset to false after the branch, so it is false again whenever OnEnter returns.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Check if installation is needed.")]
	public class HasToInstall : UpdaterAction
	{
		public FsmBool Install;
		public FsmEvent GoInstall;
		
		public override void OnEnter ()
		{
			base.OnEnter();
			if (DoesItHasToInstall())
			{
				if (ObjectUtil.IsNotNull(Install))
					Install.Value = true;
				if (ObjectUtil.IsNotNull(GoInstall))
					Fsm.Event(GoInstall);
			}
			if (ObjectUtil.IsNotNull(Install))
				Install.Value = false;
			
			KeepOnAction();
			FinishAction();
		}
		
		/// <summary>
		/// Both conditions are required; either one alone returns false.
		/// </summary>
		public bool DoesItHasToInstall()
		{
			if (MonoSingleton<UpdaterStatus>.Instance.rootPathManager.hasToMove() && Cerberus.IsUpdateAllowed())
				return true;
			
			return false;
		}
	}
}
