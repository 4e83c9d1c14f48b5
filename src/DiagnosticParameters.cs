using System.Xml.Serialization;


/// <summary>
/// Process-wide result of the last network diagnostic check. It starts false until a check reports
/// a connection.
/// </summary>
public static class DiagnosticParameters
{
    //Internet Connection
    private static bool isInternetOK = false;

    /// <summary>
    /// Returs if the IS Connection configure in the client machin is OK.
    /// </summary>
    /// <returns>true, if the connection is OK/false , if connection is not OK.</returns>
    public static bool IsInternetOK()
    {
        return isInternetOK;
    }

    public static void SetIsInternetOK(bool isInternetOK)
    {
        // Set from a parsed CONNECTION parameter, where state 1 means true and 0 means false.
        DiagnosticParameters.isInternetOK = isInternetOK;
    }
}
