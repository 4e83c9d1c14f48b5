/*
 * A PlayMaker action that restores each repository path's working copy and moves it to the temp
 * directory, while updating a shared progress display. OnEnter starts a coroutine. Unless the
 * updater itself is being upgraded, that coroutine first sets the checksum state text and checks
 * the temp folder. It then queues one threaded action per repository path and waits for all of
 * them. Each action adds an equal share to a shared percentage under a lock. A final threaded step
 * may read the new version and create a checksum temp file, and then the progress text is shown as
 * ready, erased, and the action finishes.
 */
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;

using UnityEngine;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Start Revert Routine.")]
	public class RevertFromRepository : UpdaterThreadedAction
	{
		/// <summary>
		/// Shared progress display; it is written both by the coroutine and by the worker threads.
		/// </summary>
		CourierPercentageProgress updatercourier = CourierPercentageProgress.Instance;
		/// <summary>
		/// Accumulated progress from 0 to 100, increased once per processed path.
		/// </summary>
		private float Percentage;
		/// <summary>
		/// Progress share of one repository path; for example, 4 paths give 25 each.
		/// </summary>
		private float onepiece;

		public override void OnEnter ()
		{
			base.OnEnter ();
		
			StartCoroutine (Revert ());
		}
		
		private IEnumerator Revert ()
		{

			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater ()) {
				MonoSingleton<UpdaterStatus>.Instance.upgrading.StateText = "upd_checksum";
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.CheckTempFolder ();
			}
			console.LogWarning ("UpdaterStatus: RevertToTemp -> moving files to temp directory", false, false);
			yield return StartCoroutine (RevertToTemp (MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.rootPathManager));

		}
		
	

		protected IEnumerator RevertToTemp (SVNManager svn, RepositoryPathManager rootPaths)
		{

			int total = rootPaths.getlist ().Count;
			// With 5 paths this is 20, so five completed actions bring Percentage to 100.
			onepiece = 100.0f / total;
			Percentage = 0.0f;
			if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater ()) {
				updatercourier.DoNotShowPercentage ();
			}
			updatercourier.SetText (Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);

			List<Action> actions = new List<Action> ();

			
			foreach (RepositoryPath rootPath in rootPaths.getlist()) {
				// Since C# 5 each foreach iteration has its own rootPath, so each lambda captures
				// a different path.
				actions.Add (() => this.RevertRepository (svn, rootPath, rootPaths));
			}

			// Waits for every path action to end, so the end step below runs only after all paths
			// were processed.
			yield return StartCoroutine (LaunchThreadList(actions));



			yield return StartCoroutine (LaunchThread (() => this.EndRevertFromTemp (rootPaths)));


			updatercourier.SetText (Percentage, CLocalizationServer.Get ("upd_ready").Replace ("\\n", "\n"), true);
		
		
			updatercourier.EraseText ();
			Percentage = 0.0f;
			yield return null;
			
			KeepOnAction();
			FinishAction();
		}

		private void RevertRepository(SVNManager svn, RepositoryPath rootPath, RepositoryPathManager rootPaths)
		{

			if (rootPath.acceptMoveDirectory()) {
				Log ("Starts step 1 of 3 '" + rootPath.getpath () + "' revert to temp", false, false, "", null, "");
				RevertToTemp (svn, rootPath);
				Log ("Ends step 1 of 3 '" + rootPath.getpath () + "' revert to temp", false, false, "", null, "");
			}
			if (rootPaths.IsThereAnErrorMoving ())
				LogError ("Error in step 1 of 3 '" + rootPath.getpath () + "' revert to temp", false, null, "");
			
			// Worker threads run concurrently, and the float += is not atomic; the lock prevents
			// lost increments and out-of-order text updates.
			lock (this) {
				Percentage += onepiece;
				updatercourier.SetText (Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			}
			
		}

		private void EndRevertFromTemp(RepositoryPathManager rootPaths)
		{
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater ()) {
				rootPaths.TryToReadNewVersion ();
			}
			// A checksum temp file is created only when not upgrading, the app has launched, paths
			// must move and none exists yet, so an existing one is kept.
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater () 
			    && MonoSingleton<UpdaterStatus>.Instance.AppLaunched && rootPaths.hasToMove () && !rootPaths.existChecksum ()) {
				rootPaths.CreateCheckSumTempFile ();
			}
		}

		private void  RevertToTemp (SVNManager svn, RepositoryPath rootPath)
		{
			// step is written as 1 in the first log line and 2 in the second, out of count 2.
			int step = 1;
			int count = 2;
			string rootPathabsolute = rootPath.absoluteRepositoryPath ();

			LogSub ("upd_revert>>" + CLocalizationServer.Get ("upd_revert") + "(" + step++ + "/" + count + "): " + rootPath.getpath (), null, "");

			// Repair, revert and checksum run only when the temp copy is unusable or the updater
			// is being upgraded; otherwise the path is only moved.
			if (!rootPath.TempFolderIsValid () || MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater ()) {
				if (MonoSingleton<UpdaterStatus>.Instance.state is Reverting)
					((Reverting)MonoSingleton<UpdaterStatus>.Instance.state).setRevertingText ();
				
				if (rootPath.isSVNEmpty ()) {
					LogWarning ("Repository Path " + rootPathabsolute + " has not any directory.\n It could be because an update has failed. Initializing cleanup process in order to solve posible problems.", false, null, "");
					string revision = rootPath.getcorrectrevision ();
					// A revision of "-1" falls back to the current revision, and if that is empty,
					// to the last revision reported by SVN info.
					if (revision.Equals ("-1")) {
						revision = rootPath.getcurrentrevision ();
						if (string.IsNullOrEmpty (revision)) {
							LogSub ("Last revision is null, it must be checked -> Info", null, "");
							InfoResult info = svn.LastRepositoryInfo (rootPath.absoluteRepositoryPath ());
							revision = info.infoLastRevision;
						}
					}
					// Cleanup runs before the update so the update can work on a working copy left
					// broken by a failed update.
					SVNError[] errorsCleanUp = svn.CleanUp (rootPathabsolute);
					PrintSVNErrors ("CleanUp", rootPath.absoluteRepositoryPath (), errorsCleanUp);

					SVNError[] errorsUpdate;
					// UpdateDepth selects a full-depth update over one limited to "files" depth;
					// the revert below uses the same choice.
					if (rootPath.UpdateDepth ())
						errorsUpdate = svn.UpdateDepth (rootPath.absoluteRepositoryPath (), revision);
					else
						errorsUpdate = svn.UpdateNoDepth (rootPath.absoluteRepositoryPath (), revision, "files");
					
					PrintSVNErrors ("Update", rootPath.absoluteRepositoryPath (), errorsUpdate);

					// On a lost connection the path is deleted and marked with an error before the
					// error treatment starts, and the revert and move below are skipped.
					if (errorsUpdate.Any (p => p.ErrorKey == SVNErrorKey.BadConnection)) {
						
						LogError ("Bad Connection in " + rootPath.absoluteRepositoryPath () + ". Treatment launched.", false, null, "");
						rootPath.DeletePath ();
						rootPath.seterror ("E730060");
						TreatUpdaterError (7);
						return;
					}
						
				}
			
				SVNError[] errorsRevert;

				if (rootPath.UpdateDepth ())
					errorsRevert = svn.Revert (rootPath.absoluteRepositoryPath ());
				else
					errorsRevert = svn.RevertNoDepth (rootPath.absoluteRepositoryPath (), "files");
				
				PrintSVNErrors ("Revert", rootPath.absoluteRepositoryPath (), errorsRevert);
				
				// A path that fails the checksum is deleted, but the move at the end still runs.
				if (!rootPath.CheckSumRepository ()) {
					console.Log (rootPath.absoluteRepositoryPath () + " has not passed the checksum.", false, false, "");
					MonoSingleton<ConsoleRepositoryConfiguration>.Instance.Log (rootPath.absoluteRepositoryPath () + " has not passed the checksum.", false, false);
					rootPath.DeletePath ();
				}

			} else {
				if (rootPath.TempFolderIsValid () && MonoSingleton<UpdaterStatus>.Instance.state is Reverting)
					((Reverting)MonoSingleton<UpdaterStatus>.Instance.state).setRevertingText ();
			}




			LogSub ("upd_checking_file>>" + CLocalizationServer.Get ("upd_checking_file") + "(" + step++ + "/" + count + "): " + rootPath.getpath (), null, "");
			rootPath.moveDirectoryWithoutSVN ();
		}
		
		
	}

}
