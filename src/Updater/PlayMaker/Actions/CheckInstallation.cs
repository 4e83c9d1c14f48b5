/*
 * PlayMaker action that runs the root path manager's installation check on a worker thread through
 * LaunchThread and reports CHECKOUT_ERR if the check fails. OnEnter does not finish the action.
 * The coroutine continues and finishes only after the thread coroutine has completed.
 */
using System.Collections;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{    
    [ActionCategory("Updater")]
    [Tooltip("Check last revision in repository. It is used only under revision -1")]
    public class CheckInstallation : UpdaterThreadedAction
    {

        public override void OnEnter()
        {
            base.OnEnter();

            StartCoroutine(CheckInstallations());
        }

        protected IEnumerator CheckInstallations()
        {
            yield return StartCoroutine(LaunchThread(() => { startCheckInstallation(); }));

            KeepOnAction();
            FinishAction();

        }

        protected void startCheckInstallation()
        {
            if (!MonoSingleton<UpdaterStatus>.Instance.rootPathManager.checkInstallation())
            {
                TreatUpdaterError((int)UPDATER_ERRORS.CHECKOUT_ERR);
            } 
        }
    }
}
