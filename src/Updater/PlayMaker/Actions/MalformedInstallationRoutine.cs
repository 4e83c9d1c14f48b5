/*
 * Cleans up after a revision that failed validation. It shows a localized message when Cerberus
 * allows updates, clears the branch working copy, and, outside a self-upgrade, removes the temp
 * folders and re-allows launching. It then logs each repository with a wrong revision, a wrong URL
 * or, when no required version ID is set, a wrong SMK version, to both the repository console and
 * the log. Finally the flow continues and the action finishes.
 */
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("It Runs Malformed Repository Routine.")]
	public class MalformedInstallationRoutine : UpdaterAction
	{
		
		public MalformedInstallationRoutine(){
			
		}
		
		
		public override void OnEnter()
		{
			base.OnEnter();	         	
            UpdaterStatus updaterstatus=MonoSingleton<UpdaterStatus>.Instance;
            ConsoleRepositoryConfiguration consolerepos=MonoSingleton<ConsoleRepositoryConfiguration>.Instance;

			// The error text appears only when updates are allowed; the cleanup below runs either
			// way.
			if(Cerberus.IsUpdateAllowed())
			{
				LogError(">>>> ERROR: There is an error with the revision to be installed. The revision is not going to be installed.");	           
                updaterstatus.AdditionalText.text = CLocalizationServer.Get("upd_malformed_installation");
			}
            

			
			//remove branch repositories
			updaterstatus.rootPathManager.ClearWorkingCopy();
			
			// During a self-upgrade the temp folders are kept. AppAllowed is restored only when
			// the application files were not flagged wrong.
			if(!updaterstatus.upgrading.isUpgradingUpdater())
			{
				updaterstatus.rootPathManager.invalidateTempFolder();
				updaterstatus.rootPathManager.deleteTempfolders();
				if(!updaterstatus.AppErrorFiles)
				{
					updaterstatus.AppAllowed=true;
				}
			}
            
			// Each list is used only when it is non-null and non-empty. The console line adds the
			// revision or URL, while the log gets only the path.
			if(ObjectUtil.IsNotNull(updaterstatus.rootPathManager.GetPathsWithWrongRevision()) && updaterstatus.rootPathManager.GetPathsWithWrongRevision().Length>0)
			{
				consolerepos.Log("Repos with bad revision:");
				Log("Repos with bad revision:");
				foreach (RepositoryPath p in updaterstatus.rootPathManager.GetPathsWithWrongRevision())
				{
					consolerepos.Log(p.getpath()+"  "+p.getrevision());
					Log(p.getpath());
				} 
			}
			
			if(ObjectUtil.IsNotNull(updaterstatus.rootPathManager.GetPathsWithWrongURL()) && updaterstatus.rootPathManager.GetPathsWithWrongURL().Length>0)
			{
				consolerepos.Log("Repos with bad URL:");
				Log("Repos with bad URL:");
				foreach (RepositoryPath p in updaterstatus.rootPathManager.GetPathsWithWrongURL())
				{
					consolerepos.Log(p.getpath()+"  "+p.getURL());
					Log(p.getpath());
				}
			}
			// SMK version mismatches are listed only when Cerberus returns no required version ID.
			if(string.IsNullOrEmpty(Cerberus.GetRequiredVersionID()) && ObjectUtil.IsNotNull(updaterstatus.rootPathManager.GetPathsWithWrongSMKVersion()) && updaterstatus.rootPathManager.GetPathsWithWrongSMKVersion().Length>0)
			{
				consolerepos.Log("Repos with bad SMKVersion:");
				Log("Repos with bad SMKVersion:");
				foreach (RepositoryPath p in updaterstatus.rootPathManager.GetPathsWithWrongSMKVersion())
				{
					consolerepos.Log(p.getpath());
					Log(p.getpath());
				}
			}
			KeepOnAction();
			
			FinishAction();
		}
	}
}
