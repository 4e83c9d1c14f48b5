using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml;

/// <summary>
/// Reads the XML report produced by the native diagnostic library.
/// </summary>
public static class SMKDiagnosticTool
{		
    /// <summary>
    /// Return codes accepted as success; 0 is the only one.
    /// </summary>
    private static readonly int[] okErrorCodes = new int[]
    {
        0
    };

    #region APIs

    [DllImport(@"WebServices/SMK_Diagnostic_Tool", CallingConvention = CallingConvention.Cdecl)]
	public static extern IntPtr checkParameters();

    #endregion

    #region Internal Methods 


    /// <summary>
    /// Reads the server and analises the response.
    /// </summary>
    /// <param name="response">Data from the server check.</param>
    /// <returns>Returns the result of the check.</returns>
    public static int ReadCheckParametersResponse(string response)
    {
        // Kept if the XML holds no RETURN_CODE.
        int returnCode = AuthenticationWebServices.internalErrorCode;
        string element = string.Empty, name = string.Empty;
        int state = 0;
        using (XmlReader reader = XmlReader.Create(new StringReader(response)))
        {
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    // Remembers the element name so the following text node knows which field it
                    // fills.
                    case XmlNodeType.Element: // The node is an element.
                        element = reader.Name;
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "PARAMETER":
                                // NAME and STATE persist across PARAMETER elements, so a parameter
                                // missing one of them reuses the earlier value.
                                SetParameter(name, state);
                                break;
                        }

                        break;
                    case XmlNodeType.Text:
                        switch (element)
                        {
                            case ConfigurationParamKeys.KEY_RETURNCODE:
                                // int.Parse throws on non-numeric text, and so does malformed XML;
                                // neither is caught here.
                                returnCode = int.Parse(reader.Value);
                                break;
                            case "NAME":
                                name = reader.Value;
                                break;
                            case "STATE":
                                state = int.Parse(reader.Value);
                                break;
                            case "DESCRIPTION":
                                break;
                        }
                        // Cleared so that text belonging to a parent element is not credited to
                        // the previous child.
                        element = string.Empty;
                        break;
                }
            }

            // Clears any earlier message, even though the return code may signal failure.
            AuthenticationWebServices.SetReturnMessage(string.Empty);
            reader.Close();
        }
        return returnCode;
    }

    /// <summary>
    /// Sets the parameter saved in the XML response.
    /// </summary>
    /// <param name="name">Name of the parameter.</param>
    /// <param name="state">State of the parameter.</param>
    static void SetParameter(string name, int state)
    {
        // Only CONNECTION has an effect. Unknown names are ignored, while a CONNECTION state other
        // than 0 or 1 throws out of the parse.
        switch(name)
        {
            case "CONNECTION":
                switch (state)
                {
                    case 0:
                    DiagnosticParameters.SetIsInternetOK(false);
                        break;
                    case 1:
                    DiagnosticParameters.SetIsInternetOK(true);
                        break;
                    default:
                        throw new Exception("Invalid state " + state + " in parameter " + name);
                }
                break;
        }
    }

    /// <summary>
    /// Checks whether or not the specified code means OK.
    /// </summary>
    /// <param name="errorCode">Code delivered by the SMK Diagnostic Tool.</param>
    /// <returns>True if the code means OK.</returns>
    public static bool isOK(int errorCode)
    {
        for (int i = 0; i < okErrorCodes.Length; i++)
            if (okErrorCodes[i] == errorCode)
                return true;

        return false;
    }

    #endregion
}
