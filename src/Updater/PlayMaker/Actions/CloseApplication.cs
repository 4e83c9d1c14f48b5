/*
 * PlayMaker action that quits the application when Cerberus says to continue updater execution and
 * the current state allows reverting. The error, launch and restart states all deny reverting, so
 * it never quits while one of them is current.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [HutongGames.PlayMaker.Tooltip("Close Application if it is ordered by Cerberus.")]
    public class CloseApplication : UpdaterAction
    {       

        public override void OnEnter()
        {
            base.OnEnter();
            ShouldIClose();
            KeepOnAction();
            FinishAction();
        }

        private void ShouldIClose()
        {
            if (Cerberus.ContinueUpdaterExecution() && MonoSingleton<UpdaterStatus>.Instance.state.isRevertingAllowed())
            {
                LogControl("RevertingFromRepository: Launcher is exiting ordered by cerberus");
                Application.Quit();
            }
        }
    }
}
