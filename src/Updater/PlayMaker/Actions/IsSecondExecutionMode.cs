/*
 * Reports through the bound bool whether the process was started with the -complete or -c
 * argument. The arguments are only scanned when a bool is bound.
 */
using System;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check if updater is executing in second mode. If it is true, updater have just updated itself.")]
	public class IsSecondExecutionMode : UpdaterAction
	{
		public FsmBool secondExecution;
		
		public IsSecondExecutionMode(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			if(ObjectUtil.IsNotNull(secondExecution))
			{
				secondExecution.Value=SecondExecutionMode();
			}					
			FinishAction();
		}		
		
		protected bool SecondExecutionMode()
		{	
			// Each argument is logged until a match. The scan stops at the first of the two flags,
			// and the comparison is case-sensitive.
			foreach(string s in System.Environment.GetCommandLineArgs())
			{
				Log(">> argument: " + s);
				if(s=="-complete" || s=="-c")
					return true;
			}
			return false;
		}
	}
}
