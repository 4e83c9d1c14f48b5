/*
 * PlayMaker action that clears the console held in the base action's console field, then continues
 * and finishes.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{    
    [ActionCategory("Updater")]
    [Tooltip("Clear Updater Log.")]
    public class CleanUpdaterLog : UpdaterAction
    {

        public override void OnEnter()
        {
            base.OnEnter();
            console.ClearConsole();
            KeepOnAction();
            FinishAction();
        }
    }
}
