/*
 * Keeps one process-wide return message behind static set and get calls, next to an internal error
 * code constant and a plain data class of launcher fields.
 */
using System.Xml.Serialization;

public class AuthenticationWebServices
{

	public const int internalErrorCode = -777;
    /// <summary>
    /// Static, so every caller shares one message; ReadCheckParametersResponse resets it to empty
    /// after parsing.
    /// </summary>
    static string returnMessage = string.Empty;

    public static void SetReturnMessage(string message)
    {
        returnMessage = message;
    }
    public static string GetReturnMessage()
    {
        return returnMessage;
    }

}
public class LauncherWebServiceData
{
    public string SVN_SIM_URL = string.Empty;
    public int SVN_SIM_REVISION = -1;
    public string SVN_SIM_USERNAME = string.Empty;
    public string SVN_SIM_PASSWORD = string.Empty;
    public string SVN_EXT_URL = string.Empty;
    public int SVN_EXT_REVISION = -1;
    public string SVN_EXT_USERNAME = string.Empty;
    public string SVN_EXT_PASSWORD = string.Empty;
    public string BATCH = null;
}
