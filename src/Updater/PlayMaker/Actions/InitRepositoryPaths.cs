/*
 * Builds the app and updater repository path managers and chooses the root manager, then reads
 * each path's SVN URL, revision and error. OnEnter starts InitRepositoryPath, which first runs
 * InitRepositorySVN on a worker. InitRepositorySVN takes the URLs and revisions either from local
 * configuration or from the Cerberus launcher data. During initialization the .svn folder at the
 * root is removed and both managers are checked. Both are then joined into the fresh root manager,
 * which is marked as checked. Otherwise the root manager is checked only if it has not been
 * checked yet. Outside the editor, the checks run as threaded actions under a lock. In the editor
 * they use InfoAsync callbacks counted down in InfoCount.
 */
using System;
using System.Collections;

using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Checks paths that are going to be installed in the simulator")]
	public class InitRepositoryPaths : UpdaterThreadedAction
	{
		protected RepositoryStructure repositoryStructure;
		protected CourierPercentageProgress updatercourier;
		protected float Percentage;
		/// <summary>
		/// Number of editor InfoAsync callbacks still pending; the async check waits frame by frame
		/// until it reaches zero.
		/// </summary>
		private int InfoCount = 0;
		/// <summary>
		/// Progress share per path, set by whichever check started last and read by each per-path
		/// check and callback.
		/// </summary>
		private float onepiece;
		
		/// <summary>
		/// When true, both stored managers are cleared, so InitRepositorySVN builds them anew.
		/// </summary>
		public FsmBool RestartPath;
		
		public override void OnEnter()
		{
			base.OnEnter();
			this.updatercourier = CourierPercentageProgress.Instance;
			this.updaterConfig = UpdaterConfiguration.Instance;
			this.repositoryStructure = RepositoryStructure.Instance;
			
			if (ObjectUtil.IsNotNull(RestartPath) && RestartPath.Value)
			{
				LogWarning("InitRepositoryPaths ---> Parameters from Cerberus have changed. RepositoryPathManagers are going to be restarted.");
				MonoSingleton<UpdaterStatus>.Instance.AppPathManager = null;
				MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager = null;
			}
			// The Cerberus flag is read once here; if Cerberus is not ready, the local
			// configuration branch is used.
			this.StartCoroutine(this.InitRepositoryPath(!Cerberus.isReady));
		}
		
		protected IEnumerator InitRepositoryPath(bool noCerberus = false)
		{
			if (ObjectUtil.IsNotNull(MonoSingleton<UpdaterStatus>.Instance.AdditionalText))
				MonoSingleton<UpdaterStatus>.Instance.AdditionalText.text = string.Empty;
			
			// This only reports OutOfScope through TreatUpdaterError; the code below still runs
			// after the call.
			if (!MonoSingleton<UpdaterStatus>.Instance.state.isInitializingAllowed())
				TreatUpdaterError(SVNErrorKey.OutOfScope);
			
			console.LogWarning("UpdaterStatus: InitRepositorySVN");
			// InitRepositorySVN runs on a worker, and the coroutine resumes only after it returns,
			// so the managers exist before any check.
			yield return StartCoroutine(LaunchThread(() => InitRepositorySVN(noCerberus)));
			
			
			if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
			{
				InitRepository(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.rootPathManager.getRepositoryRootPath());
				
				// Outside the editor, the checks run as a threaded action list. In the editor they
				// use InfoAsync callbacks that finish on the main loop. Either way, the app
				// manager is fully checked before the updater manager starts.
				if (!UnityEngine.Application.isEditor)
				{
					yield return StartCoroutine(CheckRevisionByThread(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.AppPathManager));
					yield return StartCoroutine(CheckRevisionByThread(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager));
				}
				else
				{
					yield return StartCoroutine(CheckRevisionAsync(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.AppPathManager));
					yield return StartCoroutine(CheckRevisionAsync(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager));
				}
				Percentage = 0;
				// In initializing mode, the root manager is the fresh one built in
				// InitRepositorySVN, and these joins fill it with both managers' paths. Marking it
				// checked afterwards makes the next block skip it.
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.JoinPaths(MonoSingleton<UpdaterStatus>.Instance.AppPathManager.getlist(), MonoSingleton<UpdaterStatus>.Instance.AppPathManager.getPaths());
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.JoinPaths(MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.getlist(), MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.getPaths());
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager.SetCheckedURL();
				Cerberus.SetRepositoryPathManager(MonoSingleton<UpdaterStatus>.Instance.rootPathManager);
			}
			
			// Outside initializing mode, the root manager is the app or the updater manager, and
			// it is checked here only once until its checked flag is cleared.
			if (!MonoSingleton<UpdaterStatus>.Instance.rootPathManager.isCheckedURL())
			{
				if (!UnityEngine.Application.isEditor)
				{
					yield return StartCoroutine(CheckRevisionByThread(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.rootPathManager));
				    MonoSingleton<UpdaterStatus>.Instance.rootPathManager.SetCheckedURL();
				}
				else
				{
					yield return StartCoroutine(CheckRevisionAsync(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.rootPathManager));
					MonoSingleton<UpdaterStatus>.Instance.rootPathManager.SetCheckedURL();
				}
				console.LogWarning("UpdaterStatus: InitRepositorySVN !isCheckedURL");
				if (Cerberus.HasToDeleteConflicts())
					MonoSingleton<UpdaterStatus>.Instance.rootPathManager.deleteConflicts();
			}
			
			// When the old directory was deleted, with or without the temp one, RestartApplication
			// is raised; the action still finishes afterwards.
			deleteTempFolderResult result = MonoSingleton<UpdaterStatus>.Instance.rootPathManager.deleteTempfolders();
			if (result == deleteTempFolderResult.oldandtempDirectoryDeleted || result == deleteTempFolderResult.oldDirectoryDeleted)
				TreatUpdaterError(SVNErrorKey.RestartApplication);
			
			yield return null;
			KeepOnAction();
			FinishAction();
		}
		
		/// <summary>
		/// Two sources feed the managers: local configuration (or no Cerberus), with "-1"
		/// revisions, or the Cerberus launcher data. A manager is rebuilt when it is null or marked
		/// as changed. Otherwise it is only re-pointed, and only if it is initialized.
		/// </summary>
		protected void InitRepositorySVN(bool noCerberus = false)
		{
			if (updaterConfig.UseLocalBranchConfiguration() || noCerberus)
			{
				string correctrevision = null;
				if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
					correctrevision = updaterConfig.repository_url;
				//le pasamos el username y password para dejarlos en el SVNManager
				MonoSingleton<SVNManager>.Instance.setParameters(updaterConfig.repository_url, updaterConfig.username, updaterConfig.password, updaterConfig.svn_path, updaterConfig.svn_name);

				// Under local branch configuration the configured URL is the first constructor
				// argument; with no Cerberus and no local configuration it is null.
				if (MonoSingleton<UpdaterStatus>.Instance.AppPathManager == null || MonoSingleton<UpdaterStatus>.Instance.AppPathManager.isChangedRepository())
					MonoSingleton<UpdaterStatus>.Instance.AppPathManager = new RepositoryPathManager(correctrevision, "-1", false, MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating(), false);
				else if (MonoSingleton<UpdaterStatus>.Instance.AppPathManager.isInitialized())
					MonoSingleton<UpdaterStatus>.Instance.AppPathManager.SetAndCheckURLAndRevision(updaterConfig.repository_url, "-1");
				
				if (MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager == null || MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.isChangedRepository())
					MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager = new RepositoryPathManager(correctrevision, "-1", true, MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating(), false);
				else if (MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.isInitialized())
					MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.SetAndCheckURLAndRevision(updaterConfig.repository_url, "-1");
	
				
			}
			else
			{
				// The SVN manager takes its credentials, URL and revision from the launcher data
				// before any manager is built.
				MonoSingleton<SVNManager>.Instance.setParameters(Cerberus.GetLauncherData().SVN_SIM_URL, Cerberus.GetLauncherData().SVN_SIM_USERNAME, Cerberus.GetLauncherData().SVN_SIM_PASSWORD, updaterConfig.svn_path, updaterConfig.svn_name);
				MonoSingleton<SVNManager>.Instance.SetRevision(Cerberus.GetLauncherData().SVN_SIM_REVISION);
				if (noCerberus || MonoSingleton<UpdaterStatus>.Instance.AppPathManager == null || MonoSingleton<UpdaterStatus>.Instance.AppPathManager.isChangedRepository())
					MonoSingleton<UpdaterStatus>.Instance.AppPathManager = new RepositoryPathManager(Cerberus.GetLauncherData().SVN_SIM_URL, Cerberus.GetLauncherData().SVN_SIM_REVISION.ToString(), false, MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating(), false);
				else if (MonoSingleton<UpdaterStatus>.Instance.AppPathManager.isInitialized())
					MonoSingleton<UpdaterStatus>.Instance.AppPathManager.SetAndCheckURLAndRevision(Cerberus.GetLauncherData().SVN_SIM_URL, Cerberus.GetLauncherData().SVN_SIM_REVISION.ToString());
				
				string correctrevision = Cerberus.GetLauncherData().SVN_EXT_REVISION.ToString();
				string correctURL = Cerberus.GetLauncherData().SVN_EXT_URL;
				// An updater repository with no URL or revision of its own (revision -1: not
				// supplied), or a URL of "false", falls back to the simulator URL and revision.
				if (Cerberus.GetLauncherData().SVN_EXT_REVISION == -1)
					correctrevision = Cerberus.GetLauncherData().SVN_SIM_REVISION.ToString();
				// The ToLower call makes the test case-insensitive. For example, a URL of "FALSE"
				// with revision -1 gives a manager with the simulator URL and simulator revision.
				if (string.IsNullOrEmpty(correctURL) || correctURL.ToLower().Equals("false"))
					correctURL = Cerberus.GetLauncherData().SVN_SIM_URL;
				if (noCerberus || MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager == null || MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.isChangedRepository())
					MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager = new RepositoryPathManager(correctURL, correctrevision, true, MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating(), false);
				else if (MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.isInitialized())
					MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager.SetAndCheckURLAndRevision(correctURL, correctrevision);
				
			}
			
			// The order of the tests matters: initializing takes precedence over upgrading the
			// updater, and only then is the app manager used.
			if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager = new RepositoryPathManager(null, "-1", false, MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating(), true);
			else if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater())
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager = MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager;
			else
				MonoSingleton<UpdaterStatus>.Instance.rootPathManager = MonoSingleton<UpdaterStatus>.Instance.AppPathManager;
		}
		
		protected void InitRepository(SVNManager svn, string repositoryRootPath){
			//borramos el .svn porque si hemos cambiado el branch estara en una revision diferente
			svn.RemoveSVN (repositoryRootPath);
		}
		
		/// <summary>
		/// One action per path; onepiece is 100 divided by the path count, e.g. 4 paths give 25
		/// each, with the total clamped to 100. During initialization Percentage is not reset, so a
		/// second manager continues from the first one's total.
		/// </summary>
		protected IEnumerator CheckRevisionByThread(SVNManager svn, RepositoryPathManager rootPathManager)
		{
			MonoSingleton<ConsoleRepositoryConfiguration>.Instance.ClearConsole();

			int total = rootPathManager.getlist().Count;
			onepiece = 100.0f / total;
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
				Percentage = 0;
			updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			// While the updater upgrades itself, the bar is shown full at once; the per-path
			// updates then write values clamped to 100.
			if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater())
				updatercourier.SetText(100, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			
			System.Collections.Generic.List<Action> actions = new System.Collections.Generic.List<Action>();
			foreach(RepositoryPath rootPath in rootPathManager.getlist())
			{
				actions.Add(() => {CheckRevision(svn, rootPath);});
			}
			
			yield return StartCoroutine(LaunchThreadList(actions));
			
			updatercourier.EraseText();
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
				Percentage = 0;
			rootPathManager.SetCheckedURL();
		}
		
		protected IEnumerator CheckRevisionAsync(SVNManager svn, RepositoryPathManager rootPathManager)
		{
			MonoSingleton<ConsoleRepositoryConfiguration>.Instance.ClearConsole();
			
			int total = rootPathManager.getlist().Count;
			onepiece = 100.0f / total;
			
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
				Percentage = 0;
			updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater())
				updatercourier.SetText(100, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			
			// The counter is set before any per-path coroutine starts, so no callback can bring it
			// to zero early; with an empty list the loop below exits at once.
			InfoCount = rootPathManager.getlist().Count;
			foreach(RepositoryPath rootPath in rootPathManager.getlist())
			{
				StartCoroutine(CheckRevisionAsync(svn, rootPath));
			}
			while(InfoCount > 0)
			{
				yield return null;
			}
			updatercourier.EraseText();
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating())
				Percentage = 0;
			rootPathManager.SetCheckedURL();
		}
		
		/// <summary>
		/// Info runs outside the lock, so several paths can query SVN at once; only the writes to
		/// the path, the log and the progress are serialized.
		/// </summary>
		private void CheckRevision(SVNManager svn, RepositoryPath rootPath)
		{
			InfoResult info = svn.Info(rootPath.absoluteRepositoryPath());
			lock(this)
			{
				rootPath.seterror(info.infoError);
				rootPath.setURL(info.infoURL);
				rootPath.setrevision(info.infoRevision);
				Log("Starts: '" + CLocalizationServer.Get("upd_checkout").Replace("\\n", "\n") + " " + rootPath.getpath() + "' check revision");
				LogSub("Path: " + rootPath.getpath() + " URL: " + info.infoURL + " Revision: " + info.infoRevision);

				Percentage = UnityEngine.Mathf.Min(Percentage + onepiece, 100.0f);
				updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
				Log("Ends: '" + rootPath.getpath() + "' check revision");
			}
		}
		
		/// <summary>
		/// This yields one frame before logging and issuing InfoAsync; the result arrives through
		/// RevisionCallback.
		/// </summary>
		private IEnumerator CheckRevisionAsync(SVNManager svn, RepositoryPath rootPath)
		{
			yield return null;
			Log("Starts: '" + CLocalizationServer.Get("upd_checkout").Replace("\\n", "\n") + " " + rootPath.getpath() + "' check revision");
			svn.InfoAsync(rootPath, RevisionCallback);
		}
		
		/// <summary>
		/// Stores the result on the path, adds one share to the progress (clamped at 100) and
		/// decrements InfoCount, which releases the waiting loop when all callbacks are in.
		/// </summary>
		private void RevisionCallback(InfoResult result, RepositoryPath rootPath)
		{
			rootPath.seterror(result.infoError);
			rootPath.setURL(result.infoURL);
			rootPath.setrevision(result.infoRevision);
			
			LogSub("URL: " + result.infoURL + " Revision: " + result.infoRevision);

			Percentage = UnityEngine.Mathf.Min(Percentage + onepiece, 100.0f);
			updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText, false);
			Log("Ends: '" + rootPath.getpath() + "' check revision");
			InfoCount--;
		}
	}
}
