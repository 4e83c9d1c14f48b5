/*
 * Terminates any running svn.exe processes through ProcessManager, then continues the flow and
 * finishes in the same frame.
 */
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Kills svns in execution in order to avoid problems")]
	public class KillPreviousSVN : UpdaterAction
	{
		
		public KillPreviousSVN(){}
		
		public override void OnEnter()
		{
			base.OnEnter();		
			KillSVN();
			
			FinishAction();
		}	
	
		protected void KillSVN()
		{
			ProcessManager.Instance.KillProcessByNameCMD("svn.exe");
			
	    	KeepOnAction();
		}
	}
	
}
