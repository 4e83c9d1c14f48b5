/*
 * PlayMaker action that reports LAUNCHER_OPENED_CODE through TreatUpdaterError once the count of
 * Launcher.exe processes reaches two. A count of one passes, and the action continues and finishes
 * either way.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{    
    [ActionCategory("Updater")]
    [Tooltip("Check if the number of executions is over 2")]
    public class CheckExecutionInstances : UpdaterAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            CheckIfThereAreMoreInstances();
            FinishAction();
        }

        protected void CheckIfThereAreMoreInstances()
        {            
            if (ProcessManager.Instance.CheckInstanceNumberCMD("Launcher.exe") >= 2)
            {
                TreatUpdaterError((int)UPDATER_ERRORS.LAUNCHER_OPENED_CODE);   
            }
            KeepOnAction();
        }
    }
}
