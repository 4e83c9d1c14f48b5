/*
 * Turns an error reported by one subsystem into a two-part code "group.code", a display message
 * and an interrupt flag, and logs it when configured to. Each public Get*Error method picks its
 * group constant, formats the code and hands off to GetErrorConfiguration, which asks
 * GetErrorMessage for the text and the HasTo* lookups for the flags. All lookups read three static
 * dictionaries that LoadErrorDescriptions fills from one text file the first time a lookup finds
 * its dictionary null. Codes missing from the file default to logging and interrupting, with a
 * generic localized message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ErrorCodesManager
{
    /// <summary>
    /// Message entry per key, where a key may be a complete "group.code" or a bare code, since
    /// GetErrorMessage tries both; null until LoadErrorDescriptions runs.
    /// </summary>
    static Dictionary<string, string> m_ErrorMessageDictionary = null;

    //errorGroups
    private const string internalGroupCode              = "0";
    /// <summary>
    /// Group codes form the part before the dot; code values repeat across groups ("1" is both
    /// loginErrorCode and fingerprintErrorCode), so a code identifies an error only together with
    /// its group.
    /// </summary>
    private const string cerberusGroupCode              = "1";
    public const string socratesGroupCode              = "2";
    public const string proSimuladorGroupCode          = "3";
    private const string dynAdvertGroupCode             = "4";
    private const string babelGroupCode                 = "5";
    private const string hardwareGroupCode              = "6";
    private const string systemCheckGroupCode           = "7";
    private const string updaterGroupCode               = "8";
    private const string cerberusLauncherGroupCode      = "9";
    private const string loadingGroupCode               = "10";
    private const string fileGroupCode                  = "11";

    //errorCodes
    //General
    private const string unknownErrorCode               = "0";

    //Cerberus
    private const string loginErrorCode                 = "1";
    private const string beginSessionErrorCode          = "2";
    private const string endSessionErrorCode            = "3";
    private const string getAdvertisersErrorCode        = "4";
    private const string notifyViewingsErrorCode        = "5";
    private const string checkSimErrorCode              = "6";
    private const string getHWIDErrorCode               = "7";
    private const string getSerialNumberErrorCode       = "8";
    private const string checkParametersErrorCode       = "9";
    private const string saveStudentPictureErrorCode    = "10";
    private const string checkSimLauncherErrorCode      = "11";

    //Babel
    private const string babelErrorCode1                = "0";
    private const string babelErrorCode2                = "1";
    private const string babelErrorCode3                = "2";
    private const string babelErrorCode4                = "3";
    private const string babelErrorCode5                = "4";
    private const string babelErrorCode6                = "5";
    private const string babelErrorCode7                = "6";

    //Hardware
    private const string fingerprintErrorCode           = "1";

    //System Check
    private const string systemCheckErrorCode           = "2";

    /// <summary>
    /// Keyed only by the complete "group.code", so a bare-code entry in the file never sets these
    /// flags; a key absent from either dictionary means true.
    /// </summary>
    static Dictionary<string, bool> m_LogErrorDictionary = null;
    static Dictionary<string, bool> m_InterruptErrorDictionary = null;

    public static void GetUpdaterError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = updaterGroupCode;
        errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetSystemCheckError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = systemCheckGroupCode;
        errorCode = internalErrorCode.ToString();
        
        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetBabelError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = babelGroupCode;

        // Codes below 10 get a leading zero: 3 becomes "03", so the lookups use "5.03" and then
        // "03", while 12 stays "12"; the file must spell these keys with the zero.
        if (internalErrorCode < 10)
            errorCode = "0" + internalErrorCode.ToString();
        else
            errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    /// <summary>
    /// The passed number does not change the code, so every fingerprint error resolves to "6.1";
    /// the message still reaches the log and any {returnMessage} description.
    /// </summary>
    public static void GetFingerprintError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = hardwareGroupCode;
        errorCode = fingerprintErrorCode;

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetSimFleetManagerError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = cerberusGroupCode;
        errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetSimFleetManagerLauncherError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = cerberusLauncherGroupCode;
        errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetDynAdvertError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = dynAdvertGroupCode;
        errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetLoadingError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = loadingGroupCode;
        errorCode = internalErrorCode.ToString();

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    public static void GetFileError(int internalErrorCode, string fileWithError, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt) {
        groupErrorCode = fileGroupCode;
        errorCode = internalErrorCode.ToString();
        // The built text is what a {returnMessage} description shows and what the log prints as
        // internalMessage.
        string internalErrorMessage = "Wrong file '" + fileWithError + "'";

        GetErrorConfiguration(groupErrorCode, errorCode, internalErrorMessage, out errorMessage, out hasToInterrupt);
    }

    /// <summary>
    /// Rebuilds all three dictionaries from scratch, so they are non-null afterwards even if the
    /// file is missing, and later lookups then use the defaults instead of reloading. notifyError
    /// is false here, so a read failure leaves FileReader.Error untouched.
    /// </summary>
    public static void LoadErrorDescriptions()
    {
        Dictionary<string, string> stringDic = null;

        m_ErrorMessageDictionary = new Dictionary<string, string>();
        m_LogErrorDictionary = new Dictionary<string, bool>();
        m_InterruptErrorDictionary = new Dictionary<string, bool>();

        FileReader.ParseFileAsStringStringDictionary(@"Data/ErrorCodes/SocratesErrorDescriptions.txt", out stringDic, false);

        if (stringDic != null) {
            foreach (string key in stringDic.Keys) {
                string stringConfiguration = stringDic[key];

                // Each value is a ';'-separated list of name:value pairs, for example "message:
                // some_key; log: false". A pair that does not split into exactly two parts, such
                // as a value containing ':', is skipped, and unknown names are ignored.
                string[] dictionaries = stringConfiguration.Split(';');
                foreach (string dictionary in dictionaries) {
                    string[] keyValue = dictionary.Split(':');
                    if (keyValue.Length == 2) {
                        string dictKey = keyValue[0].Trim();
                        string dictValue = keyValue[1].Trim();
                        if (dictKey == "message") {
                            // Add throws ArgumentException if one line repeats a name, leaving the
                            // dictionaries partly filled and non-null.
                            m_ErrorMessageDictionary.Add(key, dictValue);
                        }
                        else if (dictKey == "log") {
                            // Only the exact lowercase "false" disables; any other text, including
                            // "False" or an empty value, counts as true.
                            if (dictValue == "false")
                                m_LogErrorDictionary.Add(key, false);
                            else
                                m_LogErrorDictionary.Add(key, true);
                        }
                        else if (dictKey == "interruption") {
                            if (dictValue == "false")
                                m_InterruptErrorDictionary.Add(key, false);
                            else
                                m_InterruptErrorDictionary.Add(key, true);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// An UpdaterException from GetErrorMessage, thrown when localization yields empty text, is
    /// replaced by unlocalized text such as "Error: 5.03" plus a contact line; other exceptions
    /// reach the caller.
    /// </summary>
    static void GetErrorConfiguration(string groupErrorCode, string errorCode, string internalMessage, out string errorMessage, out bool hasToInterrupt) {
        try
        {
            errorMessage = GetErrorMessage(groupErrorCode, errorCode, internalMessage);
        }
        catch (UpdaterException)
        {
            errorMessage = "Error: " + groupErrorCode + "." + errorCode + "\nPlease Contact your Supplier\n";
        }
        hasToInterrupt = HasToInterruptError(groupErrorCode, errorCode);
        bool hasToLog = HasToLogError(groupErrorCode, errorCode);

        // Logging writes a readable block, then sends the SecondaryLog entries joined by newlines
        // as a coded error; a failure while sending is caught and logged so the result is still
        // returned.
        if (hasToLog) {
            SMKDebug.Log("============ERROR===========\n" + "groupErrorCode:" + groupErrorCode + "\n" + "errorCode:" + errorCode + "\n" + "internalMessage:" + internalMessage + "\n" + "errorMessage:" + errorMessage + "\n" + "hasToInterrupt:" + hasToInterrupt + "\n" + "===================================");

            try {
                string entriesString = string.Join("\n", SecondaryLog.Entries.ToArray());
                SMKDebug.LogCodedError(entriesString, errorMessage, SMKDebugTag.ERROR);
            }
            catch (Exception e) {
                SMKDebug.LogError("Exception reporting error " + errorMessage + ":\n" + e.ToString());
            }
        }
    }

    /// <summary>
    /// Tries the complete key first, then the bare code, so a bare-code entry acts as a default for
    /// every group: group "8", code "4" checks "8.4", then "4".
    /// </summary>
    static string GetErrorMessage(string groupErrorCode, string errorCode, string internalMessage) {
        string description = GetErrorDescription(groupErrorCode + "." + errorCode);

        // If the description is not found, a search considering only the error code is performed
        if (description == null)
        {
            description = GetErrorDescription(errorCode);
        }

        // "{returnMessage}" shows the caller's message unlocalized; any other description is a
        // localization key, and an empty translation throws UpdaterException so
        // GetErrorConfiguration falls back to fixed text.
        if (!string.IsNullOrEmpty(description)) {
            if (description == "{returnMessage}") {
                description = internalMessage;
            }
            else {
                description = CLocalizationServer.Get(description);
                if (string.IsNullOrEmpty(description))
                {
                    throw new UpdaterException();
                }
            }
        }
        else {
            // No entry, or an empty message value, gives the generic localized text plus the
            // contact line; only an empty first part throws.
            description = CLocalizationServer.Get("Texercise_aux_16_1") + "\n" + CLocalizationServer.Get("hud_contact_your_supplier");
            if (string.IsNullOrEmpty(CLocalizationServer.Get("Texercise_aux_16_1")))
            {
                throw new UpdaterException();
            }
        }
        // Result shape: the localized "error_code" text, " 8.4:", a newline, then the description.
        return CLocalizationServer.Get("error_code") + " " + groupErrorCode + "." + errorCode + ":\n" + description;
    }

    public static string GetErrorDescription(string errorCode)
    {
        if (m_ErrorMessageDictionary == null) {
            LoadErrorDescriptions();
        }

        if (m_ErrorMessageDictionary != null && m_ErrorMessageDictionary.ContainsKey(errorCode))
        {
            return m_ErrorMessageDictionary[errorCode];
        }
        else {
            return null;
        }
    }

    static bool HasToLogError(string groupErrorCode, string ErrorCode) {
        return HasToLogError(groupErrorCode + "." + ErrorCode);
    }
    
    /// <summary>
    /// Defaults to true when the complete code has no log entry, so unknown errors are always
    /// logged.
    /// </summary>
    static bool HasToLogError(string completeErrorCode) {
        if (m_LogErrorDictionary == null) {
            LoadErrorDescriptions();
        }

        if (m_LogErrorDictionary != null && m_LogErrorDictionary.ContainsKey(completeErrorCode))
        {
            return m_LogErrorDictionary[completeErrorCode];
        }
        else {
            return true;
        }
    }

    static bool HasToInterruptError(string groupErrorCode, string ErrorCode) {
        return HasToInterruptError(groupErrorCode + "." + ErrorCode);
    }

    /// <summary>
    /// Same default for interruption: an error without an explicit "interruption: false" entry
    /// interrupts.
    /// </summary>
    static bool HasToInterruptError(string completeErrorCode) {
        if (m_InterruptErrorDictionary == null) {
            LoadErrorDescriptions();
        }

        if (m_InterruptErrorDictionary != null && m_InterruptErrorDictionary.ContainsKey(completeErrorCode))
        {
            return m_InterruptErrorDictionary[completeErrorCode];
        }
        else {
            return true;
        }
    }
}
