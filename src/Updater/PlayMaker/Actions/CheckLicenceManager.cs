/*
 * Asks the licence manager for the machine's identity and licence in one FSM step. The HWID,
 * serial number and simulator check services run one after another, and a thrown exception is
 * turned into a mapped result like any other answer. Errors go to both consoles; the last
 * interrupting one is held back until Cerberus.isReady is set and the identity and repository
 * configuration are shown, so the screen is filled even when the launcher then stops.
 */
using System;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Ask the licence manager for the HWID, the serial number and the simulator permissions")]
    public class CheckLicenceManager : UpdaterAction
    {
        public override void OnEnter()
        {
            // Must run first: it fetches the console that every Log call below writes to.
            base.OnEnter();
            CheckLicence();
            FinishAction();
        }

        private void CheckLicence()
        {
            // Stays null while no service has returned an error that interrupts; a later
            // interrupting result replaces an earlier one.
            WS.WSResult interruption = null;

            Log("LicenceManager Start");

            // Fresh instances built without a response target, so SynchronousExecution only
            // returns its result and calls no callback.
            WS[] services = new WS[] { new GetHWIDLauncherWS(), new GetSerialNumberLauncherWS(), new CheckSimLauncherWS() };
            // Stays false when CHECK_SIM returns an error or throws.
            bool checkSimAnswered = false;
            foreach (WS wS in services)
            {
                string name = wS.GetType().Name;
                WS.WSResult wSResult;
                try
                {
                    wSResult = wS.SynchronousExecution();
                }
                catch (Exception e)
                {
                    LogError(name + " failed: " + e);
                    // No answer is read as the service's "no RETURN_CODE" code.
                    wSResult = new WS.WSResult(AuthenticationWebServices.internalErrorCode, wS);
                    wSResult.SetResultMessage(e.Message);
                    // Fills the error fields only when this service's IsError counts that code as
                    // an error.
                    wSResult.MapError();
                }

                Log(name + ".result:" + wSResult.GetReturnCode() + ", " + name + ".message:" + wSResult.GetResultMessage());
                // An error that does not interrupt is logged and the loop goes on to the next
                // service.
                if (wSResult.IsError())
                {
                    LogError(name + ": licence manager error " + wSResult.GetErrorCode() + ": " + wSResult.GetErrorMessage(), true);
                    MonoSingleton<ConsoleRepositoryConfiguration>.Instance.Log(name + ": " + wSResult.GetErrorMessage());
                    // The last error that stops the launcher is the one treated, so CHECK_SIM's
                    // answer, the licence decision, comes before the HWID's and the serial's.
                    if (wSResult.HasToInterrupt())
                    {
                        interruption = wSResult;
                    }
                }
                else if (wS is CheckSimLauncherWS)
                {
                    // Only CHECK_SIM's answer counts; the HWID and serial answers do not set the
                    // flag.
                    checkSimAnswered = true;
                }
            }

            // Cerberus' repositories and permissions are used only after CHECK_SIM answered without
            // error (InitRepositoryPaths reads isReady).
            Cerberus.isReady = checkSimAnswered;
            Log("LicenceManager: Cerberus.isReady " + Cerberus.isReady);

            // Runs before any error is treated, so the HWID and serial are shown even when the
            // launcher stops.
            ShowIdentity();
            ShowRepositoryConfiguration();

            Log("LicenceManager End");

            if (interruption != null)
            {
                // The flag is true here, so TreatError also puts UpdaterStatus in ErrorState and
                // sends the FSM its ERROR event.
                TreatError(interruption.GetErrorMessage(), interruption.HasToInterrupt());
            }

            // Sent whether or not an error was treated above.
            KeepOnAction();
        }

        /// <summary>
        /// Shows the HWID and the serial number the licence manager answered (empty when refused).
        /// </summary>
        private void ShowIdentity()
        {
            UpdaterStatus status = MonoSingleton<UpdaterStatus>.Instance;
            // Stored first, so the label and the log line show the same serial number.
            status.SerialNumber = Cerberus.getSerialNumberStr();
            // The label is optional; the log line is written either way.
            if (ObjectUtil.IsNotNull(status.hwid))
            {
                status.hwid.text = "HWID: " + Cerberus.GetHardwareID() + "   S/N: " + status.SerialNumber;
            }
            Log("HWID: " + Cerberus.GetHardwareID() + " SERIAL: " + status.SerialNumber);
        }

        /// <summary>
        /// Fills the repository console with the licence manager's answer and the configuration. A
        /// local branch configuration (Branch -1) uses the configured repository at its last revision,
        /// as InitRepositoryPaths does.
        /// </summary>
        private void ShowRepositoryConfiguration()
        {
            ConsoleRepositoryConfiguration consoleRepository = MonoSingleton<ConsoleRepositoryConfiguration>.Instance;
            UpdaterConfiguration updaterConfig = UpdaterConfiguration.Instance;
            LauncherWebServiceData launcherData = Cerberus.GetLauncherData();

            consoleRepository.branch = updaterConfig.Branch;
            if (updaterConfig.UseLocalBranchConfiguration())
            {
                consoleRepository.simulatorURL = updaterConfig.repository_url;
                consoleRepository.updaterURL = updaterConfig.repository_url;
                consoleRepository.simulatorRevision = "-1";
                consoleRepository.UpdaterRevision = "-1";
            }
            else
            {
                consoleRepository.simulatorURL = launcherData.SVN_SIM_URL;
                consoleRepository.updaterURL = launcherData.SVN_EXT_URL;
                consoleRepository.simulatorRevision = launcherData.SVN_SIM_REVISION.ToString();
                consoleRepository.UpdaterRevision = launcherData.SVN_EXT_REVISION.ToString();
            }
            // Read from Cerberus whether or not isReady was set above.
            consoleRepository.Download = Cerberus.IsDownloadAllowed();
            consoleRepository.UpdateAllowed = Cerberus.IsUpdateAllowed();
            consoleRepository.Active = Cerberus.IsExecutionAllowed();
            consoleRepository.ForceInstallation = Cerberus.ForcedInstallationRequired();
            consoleRepository.RequiresUserAuthorization = Cerberus.RequiresUserAuthorization();
            consoleRepository.Close = Cerberus.ContinueUpdaterExecution();
            consoleRepository.RequiredVersion = Cerberus.GetRequiredVersionID();
            consoleRepository.AuthenticationType = Cerberus.GetAuthenticationType().ToString();
            consoleRepository.EnableWebservices = updaterConfig.EnableWebservices;
            consoleRepository.SoftwareType = updaterConfig.GetSoftwareType();
            // Called last, once every field holds its value.
            consoleRepository.setText();
        }
    }
}
