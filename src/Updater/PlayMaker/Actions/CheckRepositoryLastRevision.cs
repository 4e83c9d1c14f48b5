/*
 * PlayMaker action that fills in missing current revisions by asking SVN for the latest repository
 * revision. It only runs when Cerberus allows updating or downloading and a local branch
 * configuration is in use, and it checks the application paths and then the updater paths. For
 * each manager it queues one worker per path that lacks a current revision but has a requested
 * revision. It runs them through LaunchThreadList and advances a shared percentage shown by the
 * progress courier. Workers lock on the action instance, which serializes logging, revision writes
 * and progress updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{    
    [ActionCategory("Updater")]
    [Tooltip("Check last revision in repository. It is used only under revision -1")]
    public class CheckRepositoryLastRevision : UpdaterThreadedAction
    {
        /// <summary>
        /// Progress in percent, written by worker threads and accessed only through Percentage.
        /// </summary>
        float _percentage; 
        /// <summary>
        /// Percent added per finished path, set once per manager before its workers start.
        /// </summary>
        float onepiece;
        protected UpdaterConfiguration updaterconfig;
        protected CourierPercentageProgress updatercourier = CourierPercentageProgress.Instance;

        private float Percentage
        {
            get
            {
                // Locks on the action instance, the same object the workers lock. Use inside a
                // worker's lock re-enters the monitor rather than blocking.
                lock (this)
                {
                    return _percentage;
                }
            }
            set
            {
                lock (this)
                {
                    _percentage = value;
                }
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            updaterconfig = UpdaterConfiguration.Instance;

            StartCoroutine(CheckLastRevision());
        }

        protected IEnumerator CheckLastRevision()
        {
            // When neither is allowed, no check runs, but the action still continues and finishes.
            if (Cerberus.IsUpdateAllowed() || Cerberus.IsDownloadAllowed())
            {
                if (updaterconfig.UseLocalBranchConfiguration())
                {
                    yield return StartCoroutine(CheckAdditionalRevision(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.AppPathManager));
                    yield return StartCoroutine(CheckAdditionalRevision(MonoSingleton<SVNManager>.Instance, MonoSingleton<UpdaterStatus>.Instance.UpdaterPathManager));
                }
            }
            KeepOnAction();
            FinishAction();

        }

        protected IEnumerator CheckAdditionalRevision(SVNManager svn, RepositoryPathManager rootPathManager)
        {
            Percentage = 0;
            // Counts paths with no current revision; for example, 4 such paths give onepiece 25,
            // so four finished workers bring Percentage to 100. With zero such paths the float
            // division yields infinity, but no workers are queued then.
            int total = rootPathManager.getlist().Where(p => string.IsNullOrEmpty(p.getcurrentrevision())).ToArray().Length;
            onepiece = 100f / total;
            if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating()) { Percentage = 0; }
            updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText);
            // While the updater itself is being upgraded, the courier is first set to 100 instead
            // of the running percentage.
            if (MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater()) { updatercourier.SetText(100f, MonoSingleton<UpdaterStatus>.Instance.state.StateText); }

            List<Action> actions = new List<Action>();
            foreach (RepositoryPath rootPath in rootPathManager.getlist())
            {
                if (string.IsNullOrEmpty(rootPath.getcurrentrevision()) && !string.IsNullOrEmpty(rootPath.getrevision()))
                {
                    // The lambda captures each iteration's rootPath separately, so each worker
                    // checks its own path.
                    actions.Add(() => { CheckAdditionalRevision(svn, rootPath); });
                }
            }
            // Waits until every queued worker has ended before clearing the courier text.
            yield return StartCoroutine(LaunchThreadList(actions));

            updatercourier.EraseText();
            if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isInitializating()) { Percentage = 0; }
            yield return null;
        }

        /// <summary>
        /// Only paths whose corrected revision is "-1" are resolved; any other path is left
        /// untouched and adds no progress.
        /// </summary>
        private void CheckAdditionalRevision(SVNManager svn, RepositoryPath rootPath)
        {
            if (rootPath.getcorrectrevision().Equals("-1"))
            {
                // A path that already carries an error is only logged as a warning, yet it still
                // counts toward progress.
                if (string.IsNullOrEmpty(rootPath.geterror()))
                {
                    LogSub("Additional check is needed. Obtaining last repository version.");
                    // The repository query runs outside the lock, so several paths can be queried
                    // at once. Backslashes become forward slashes in the URL.
                    InfoResult infoResult = svn.LastRepositoryInfo(rootPath.getcorrectURL().Replace(@"\", "/"));
                    lock (this)
                    {
                        Log("Starts: '" + CLocalizationServer.Get("upd_checkout").Replace("\\n", "\n") + " " + rootPath.getpath() + "' check revision");
                        LogSub("URL: " + infoResult.infoURL + " Last revision " + infoResult.infoLastRevision + ".");
                        // Stores the repository's last revision as the path's current revision,
                        // the field the count above checks.
                        rootPath.setcurrentrevision(infoResult.infoLastRevision);
                        Log("Ends: '" + rootPath.getpath() + "' check revision");
                        Percentage += onepiece;
                        updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                    }
                }
                else
                {
                    lock (this)
                    {
                        LogWarning(rootPath.geterror());
                        Percentage += onepiece;
                        updatercourier.SetText(Percentage, MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                    }
                }
            }
        }
    }
}
