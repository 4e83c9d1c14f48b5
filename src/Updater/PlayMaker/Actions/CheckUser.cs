/*
 * PlayMaker action that reports UNAUTHORIZED_USER when the OS user name matches one fixed account
 * name. The name is lower-cased first, so any capitalization matches. The action continues and
 * finishes in every case.
 */
using System;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Check if OS user is valid")]
    public class CheckUser : UpdaterAction
    {      
        public override void OnEnter()
        {
            base.OnEnter();       
            CheckIfWrongUser();   
            FinishAction();
        }

        protected void CheckIfWrongUser()
        {
            if (Environment.UserName.ToLower() == "smksim")
            {
                TreatUpdaterError((int)UPDATER_ERRORS.UNAUTHORIZED_USER);
            }
            KeepOnAction();
        }
    }        
}
