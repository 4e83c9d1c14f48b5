/*
 * Passes the configured string to LogControl when the field is set, then finishes; a null field
 * logs nothing.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Updater Log.")]
	public class FSMConsoleLog : UpdaterAction
	{
		public FsmString log;
		
		public override void OnEnter ()
		{
			base.OnEnter();
			
			if (ObjectUtil.IsNotNull(this.log))
				LogControl(this.log.Value);
			
			KeepOnAction();
			FinishAction();
		}
		
		
	}
}
