/*
 * Runs an optional batch command supplied by Cerberus in the repository root, then waits for its
 * process to end before continuing. When Cerberus reports no batch, the coroutine continues and
 * finishes at once.
 */
using System.Collections;
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Launch OS commands. Cerberus brings those commands.")]
	public class LaunchBatch : UpdaterAction
	{
        RepositoryStructure repositoryStructure;
        ProcessManager processmanager;
        
		public LaunchBatch(){}
		
		
		public override void OnEnter()
		{
			base.OnEnter();			
            repositoryStructure=RepositoryStructure.Instance;
            processmanager=ProcessManager.Instance;
			StartCoroutine(LaunchCommands());
		}
		
		
		protected IEnumerator LaunchCommands()
		{
			Log("LaunchBatch: Loading batch",true);
			
			if(Cerberus.isBatch())
			{
				string command=Cerberus.getBatch();
				LogWarning("LaunchBatch: Batch command: "+command);
				
					processmanager.ExecuteBatch(command, repositoryStructure.GetRootPath());
				
				ProcessLauncher p=processmanager.ObtainProcess(command);
				// The process handle is looked up by the same command string used to start it. The
				// action finishes only after waitProcess completes.
				yield return StartCoroutine(p.waitProcess());
			}
			KeepOnAction();
    		FinishAction();
		}
	}	
}
