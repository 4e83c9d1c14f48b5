/*
 * PlayMaker action that runs the launcher system check web service synchronously and acts on its
 * return code. Code 0 only logs start and end. Code 1 is logged and sent to the debug log without
 * stopping anything. Any code above 1 is logged as an error and, after the end is logged, passed
 * with its message to TreatCheckSystemError. An exception is also passed on, with whatever code
 * and message were captured (0 and empty if none).
 */
using System;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Check system requirements")]
    public class CheckingServices : UpdaterAction
    {
        public override void OnEnter()
        {
            base.OnEnter();
            SystemCheck();
            FinishAction();
        }
        
        private void SystemCheck()
        {
            Boolean mustKill = false;
            int codError = 0;
            String msgError = String.Empty;

            try
            {
                Log("SystemCheck Start");
                WS systemCheck = new SystemCheckLauncherWS();
                WS.WSResult result = systemCheck.SynchronousExecution();
                if (result.GetReturnCode() > 0)
                {
                    if (result.GetReturnCode() > 1)
                    {
                        LogError("SystemCheck: Wrong installation: " + result.GetReturnCode(), true);
                        mustKill = true;
                        codError = result.GetReturnCode();
                        msgError = result.GetResultMessage();
                    }

                    Log("SystemCheck.result:" + result.GetReturnCode() + ", SystemCheck.message" + result.GetResultMessage());

                    JALTALORDebug.Log("SystemCheck.result:" + result.GetReturnCode() + ", SystemCheck.message" + result.GetResultMessage(), "ERROR systemCheck " + result.GetReturnCode(), JALTALORDebugTag.LAUNCHER_SYSTEM_CHECK, null, false);
                }
            }
            catch (Exception e)
            {
                LogError("SystemCheck failed: " + e);
                TreatCheckSystemError(codError, msgError);
            }

            Log("SystemCheck End");

            // Deferred until after the end log. For example, code 3 logs the error, then logs End,
            // then calls TreatCheckSystemError with 3 and its message.
            if (mustKill)
            {
                TreatCheckSystemError(codError,msgError);
            }            

            KeepOnAction();

        }

    }
}
