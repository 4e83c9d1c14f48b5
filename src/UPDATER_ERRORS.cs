/// <summary>
/// Updater error codes, looked up as "8.&lt;code&gt;" in Data/ErrorCodes/SocratesErrorDescriptions.txt.
/// Other updater codes: 1 (the simulator did not start), 5 to 13 (SVNErrorKey + 5), 14 and 15
/// (UpdaterException.Error) and 26 (installation from temp failed).
/// </summary>
public enum UPDATER_ERRORS
{
	LAUNCHER_OPENED_CODE = 2,
	CHECKOUT_ERR = 3,
	UNAUTHORIZED_USER = 4
}
