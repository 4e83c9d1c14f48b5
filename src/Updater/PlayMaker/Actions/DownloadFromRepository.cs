/*
 * Synchronizes every repository path that needs it with SVN. The download runs one worker per path
 * and advances a shared progress bar. OnEnter resets the temp folders and the shared download
 * memory, then starts the DownloadRepository coroutine. That coroutine waits for Download to
 * select the paths and run them through LaunchThreadList, and only then finishes the action. For
 * each path, the private Download does an optional checkout, a cleanup, a switch and relocate or a
 * rebuild, then an update and a revert. Each of these calls adds a fixed share of the progress
 * bar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Start Download Routine.")]
	public class DownloadFromRepository : UpdaterThreadedAction
	{
		/// <summary>
		/// Shared singleton whose path is pointed at the repository root on every entry, so it
		/// follows the root manager chosen for this run.
		/// </summary>
		private DownloadedMemory kbDownloaded;
		private float Percentage;
		
		public override void OnEnter ()
		{
			base.OnEnter();
			
			this.kbDownloaded = MonoSingleton<DownloadedMemory>.Instance;
			// Temp folders are invalidated and deleted only for an application download; while the
			// updater upgrades itself they are left in place.
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater())
			{
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.invalidateTempFolder();
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.deleteTempfolders();
			}
			this.kbDownloaded.setPath(MonoSingleton<UpdaterStatus>.Instance.rootPathManager.getRepositoryRootPath());
			
			// Both environment variables are deactivated before any SVN work starts.
			UpdaterStatus.latestVersion.deactivateVariable();
			UpdaterStatus.restartWhenReady.deactivateVariable();
			
			StartCoroutine(this.DownloadRepository());
		}
		
		/// <summary>
		/// KeepOnAction and FinishAction run only after the whole Download coroutine, and with it
		/// every per-path worker, has completed.
		/// </summary>
		protected IEnumerator DownloadRepository()
		{
			console.LogWarning("Download From Repositoy Starts");
			yield return StartCoroutine(Download(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.rootPathManager));
			console.LogWarning("Download From Repositoy Ends");
			
			KeepOnAction();
			FinishAction();
		}
		
		protected IEnumerator Download(SVNManager svn, RepositoryPathManager rootPaths)
		{
			// The count and the loop below test the same five conditions, so each selected path
			// gets exactly one share; a change to one test must be made in both places. The moving
			// check is global, so if it is true, every path is counted.
			int total = rootPaths.getlist().Where(p => !p.CurrentRevisionIsLastRevision() || p.isCheckRevisionError() || p.isCheckRepositoryError() || rootPaths.IsThereAFatalErrorMoving() || !p.CorrectSMKVersionFile()).ToArray().Length;
			console.LogWarning("DownloadFromRepository: repositories to download: " + total);
			
			// Each selected path's share of 100; with 4 paths, onepiece is 25. With 0 paths the
			// float division gives infinity, but no worker is queued, so nothing adds it.
			float onepiece = 100.0f / total;
			Percentage = 0.0f;
			// The root manager is marked as changed before any path is touched.
			rootPaths.setChangedRepository();
			CourierPercentageProgress updatercourier = CourierPercentageProgress.Instance;
			updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			
			List<Action> actions = new List<Action>();
			foreach(RepositoryPath rootPath in rootPaths.getlist())
			{
				if (rootPath.isCheckRevisionError() || rootPath.isCheckRepositoryError() || rootPaths.IsThereAFatalErrorMoving() || !rootPath.CurrentRevisionIsLastRevision() || !rootPath.CorrectSMKVersionFile())
				{
					// This calls the private three-argument Download overload, not this coroutine,
					// because rootPath is a RepositoryPath.
					actions.Add(() => {Download(svn, rootPath, onepiece);});
				}
			}
			
			// The coroutine waits here until the queued workers are done, then clears the progress
			// text and resets Percentage for the next action.
			yield return StartCoroutine(LaunchThreadList(actions));
			updatercourier.EraseText();
			Percentage = 0.0f;
			yield return null;
		}
		/// <summary>
		/// Per-path steps, each followed by a progress share of piece/7. Every branch adds seven
		/// sevenths in total, e.g. 1 for checkout, 1 for cleanup, 2 for switch/relocate or the
		/// skip, then 1, 1 and 1, so a path always contributes exactly piece.
		/// </summary>
		private void Download(SVNManager svn, RepositoryPath rootPath, float piece)
		{
			bool checkOutExecuted = false;
			Log("Starts '" + rootPath.getpath() + "' synchronization");
			
			CourierPercentageProgress updatercourier = CourierPercentageProgress.Instance;
			int i = 1;
			// Only the denominator of the "(i/total)" log labels; it starts at 6 and grows by one
			// for each checkout.
			int total = 6;
			
			// Conflicts are deleted before any SVN command runs, and only when Cerberus asks for
			// it.
			if (Cerberus.HasToDeleteConflicts())
				rootPath.deleteConflicts();
			
			// When a checkout is needed, the working copy is cleared first. Depth-updated paths
			// use CheckOut, and the others use CheckOutFiles.
			if (svn.IsCheckoutNeeded(rootPath.absoluteRepositoryPath()))
			{
				//limpiamos el working copy
				total++;
				LogSub("CheckOut>>" + CLocalizationServer.Get("upd_checkout") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
				rootPath.clearWorkingCopy();
				SVNError[] checkoutErrors;
				if (rootPath.UpdateDepth())
					checkoutErrors = svn.CheckOut(rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL());
				else
					checkoutErrors = svn.CheckOutFiles (rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL());
				// This flag makes the switch, relocate and rebuild logic below skip paths that
				// were just checked out.
				checkOutExecuted = true;
				PrintSVNErrors("CheckOut", rootPath.absoluteRepositoryPath(), checkoutErrors);

			}
			updatercourier.addsubPercentage(piece/7.0f);
			
			//cleanup
			LogSub("CleanUp>>" + CLocalizationServer.Get("upd_cleanUp") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
			SVNError[] cleanUpErrors = svn.CleanUp(rootPath.absoluteRepositoryPath());
			PrintSVNErrors("CleanUp", rootPath.absoluteRepositoryPath(), cleanUpErrors);
			updatercourier.addsubPercentage(piece/7.0f);
			
			// These start as empty arrays so the error tests below see no errors when the switch
			// and relocate were skipped.
			SVNError[] switchErrors = new SVNError[]{};
			SVNError[] relocateErrors = new SVNError[]{};
			if (!checkOutExecuted)
			{
				//Check URL and relocate
				if (!rootPath.getURL().Equals(rootPath.getcorrectURL()))
				{
					LogSub("Switch>>" + CLocalizationServer.Get("upd_switch") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
					switchErrors = svn.Switch(rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL(), false);
					PrintSVNErrors("Switch", rootPath.absoluteRepositoryPath(), switchErrors);
					updatercourier.addsubPercentage(piece/7.0f);
					
					LogSub("Relocate>>" + CLocalizationServer.Get("upd_relocate") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
					relocateErrors = svn.Relocate(rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL(), string.Empty);
					PrintSVNErrors("Relocate", rootPath.absoluteRepositoryPath(), relocateErrors);
					updatercourier.addsubPercentage(piece/7.0f);
				}
				else
					updatercourier.addsubPercentage(2.0f*piece/7.0f);
				// A repair check is made when a checkout is still needed, the stored URL differs
				// from the correct one, or any of cleanup, switch or relocate reported errors.
				if (svn.IsCheckoutNeeded(rootPath.absoluteRepositoryPath()) || !rootPath.getURL().Equals(rootPath.getcorrectURL()) || (ObjectUtil.IsNotNull(relocateErrors) && relocateErrors.Length > 0) || (ObjectUtil.IsNotNull(switchErrors) && switchErrors.Length > 0) || (ObjectUtil.IsNotNull(cleanUpErrors) && cleanUpErrors.Length>0))
				{
					LogSub("Current URL does not match with de correct URL. Checking if Relocate and Switch were successful...");
					InfoResult relocateInfo = svn.Info(rootPath.absoluteRepositoryPath());
					// Info is read again, and the path is rebuilt if Info shows any of these: a
					// checkout is still needed, a missing or different URL, an empty revision, an
					// error, or cleanup errors.
					if (svn.IsCheckoutNeeded(rootPath.absoluteRepositoryPath()) || string.IsNullOrEmpty(relocateInfo.infoURL) || !relocateInfo.infoURL.Equals(rootPath.getcorrectURL()) || string.IsNullOrEmpty(relocateInfo.infoRevision) || !string.IsNullOrEmpty(relocateInfo.infoError) || (ObjectUtil.IsNotNull(cleanUpErrors) && cleanUpErrors.Length > 0))
					{
						LogSub("Both, Switch and Relocate, were useless. Repository " + rootPath.absoluteRepositoryPath() + " is corrupted. Deleting directory and CheckingOut again.");
						// The directory is deleted before the checkout. For depth-updated paths
						// this recovery checkout uses CheckOutNoDepth, and for the others
						// CheckOutFiles.
						rootPath.DeletePath();
						total++;
						LogSub("CheckOut>>" + CLocalizationServer.Get("upd_checkout") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
						SVNError[] secondCheckoutErrors;
						if (rootPath.UpdateDepth())
							secondCheckoutErrors = svn.CheckOutNoDepth(rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL());
						else{
							secondCheckoutErrors = svn.CheckOutFiles (rootPath.absoluteRepositoryPath(), rootPath.getpath(), rootPath.getcorrectURL());
						}
						PrintSVNErrors("CheckOut", rootPath.absoluteRepositoryPath(), secondCheckoutErrors);
					}
				}
			}
			else{
				updatercourier.addsubPercentage(2.0f*piece/7.0f);
			}

			updatercourier.addsubPercentage(piece/7.0f);
			
			LogSub("Update>>" + CLocalizationServer.Get("upd_update") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
			// A correct revision of "-1" means none was given. The current revision is used
			// instead, and if that is empty too, the last revision reported by LastRepositoryInfo.
			// For example, with "-1" and a current revision of "120", the update goes to "120".
			string lastrevision = rootPath.getcorrectrevision();
			if (lastrevision.Equals("-1"))
			{
				lastrevision = rootPath.getcurrentrevision();
				if (string.IsNullOrEmpty(lastrevision))
				{
					//inicializamos, por lo que se ha comprobado que es la revision -1
					LogSub("Last revision is null, it must be checked -> Info");
					InfoResult lastinfo = svn.LastRepositoryInfo(rootPath.absoluteRepositoryPath());
					lastrevision = lastinfo.infoLastRevision;

				}
			}
			LogSub("Updating to revision: " + lastrevision);
			SVNError[] updateErrors;
			SVNError[] revertErrors;
			// Depth-updated paths are updated and reverted as a whole. The others go through the
			// NoDepth variants with the "files" argument. In both cases the update runs before the
			// revert.
			if (rootPath.UpdateDepth())
			{
				updateErrors = svn.UpdateDepth(rootPath.absoluteRepositoryPath(), lastrevision);
				PrintSVNErrors("Update", rootPath.absoluteRepositoryPath(), updateErrors);
				revertErrors = svn.Revert(rootPath.absoluteRepositoryPath());
				PrintSVNErrors("Revert", rootPath.absoluteRepositoryPath(), revertErrors);
			}
			else
			{
				updateErrors = svn.UpdateNoDepth(rootPath.absoluteRepositoryPath(), lastrevision, "files");
				PrintSVNErrors("Update", rootPath.absoluteRepositoryPath(), updateErrors);
				revertErrors = svn.RevertNoDepth(rootPath.absoluteRepositoryPath(), "files");
				PrintSVNErrors("Revert", rootPath.absoluteRepositoryPath(), revertErrors);
			}
			updatercourier.addsubPercentage(piece/7.0f);
			
			LogSub("ClearWorkingCopy>>" + CLocalizationServer.Get("upd_checking_file") + "(" + (i++) + "/" + total + "): " + rootPath.getpath());
			updatercourier.addsubPercentage(piece/7.0f);
			
			// A BadConnection from the update or the revert deletes the path's directory and hands
			// the error to TreatUpdaterError; other errors are only printed.
			if (updateErrors.Any(p => p.ErrorKey == SVNErrorKey.BadConnection) || revertErrors.Any(p => p.ErrorKey == SVNErrorKey.BadConnection))
			{
				LogError("Bad Connection in " + rootPath.absoluteRepositoryPath() + ". Treatment launched.");
				rootPath.DeletePath();
				TreatUpdaterError(SVNErrorKey.BadConnection);
			}
			
			Log("Ends '" + rootPath.getpath() + "' synchronization");
			// The lock keeps concurrent workers from interleaving the read and add on Percentage
			// and the text refresh that follows.
			lock(this)
			{
				Percentage += piece;
				updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			}
		}
	}
}
