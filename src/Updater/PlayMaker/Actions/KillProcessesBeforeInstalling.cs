/*
 * Asks the ProcessKiller singleton to terminate its configured processes before installation. If
 * no instance exists, it logs an error. In both cases the flow continues and the action finishes
 * immediately.
 */
using Updater;
using Updater.PlayMaker.Actions;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Kill processes declared in external file before installing anything")]
	public class KillProcessesBeforeInstalling : UpdaterAction
	{
		public KillProcessesBeforeInstalling(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
		
			Kill();
				
			KeepOnAction();
			
			FinishAction();
		}	
	
		void Kill()
		{
			ProcessKiller processKiller=ProcessKiller.Instance;
			if(ObjectUtil.IsNotNull(processKiller))
				processKiller.KillProcesses();
			else
				LogError("Process Killer error.");
		}
	}
}
