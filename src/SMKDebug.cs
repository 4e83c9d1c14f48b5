/*
 * Logging front end that writes each message to the Unity console with a time stamp and a level
 * prefix, and forwards some of them to a remote log through LOG.sendLog. Each public method fixes
 * the LogType and forwards to one private Log, which builds the text, prints it and decides by tag
 * whether to send it. Sending fills in cached identity strings, then cuts long messages into
 * numbered pieces that share one trace ID so they can be joined again.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using SMKCOM;
using Debug = UnityEngine.Debug;
using System.Reflection;
using System.Linq;

public class SMKDebug
{
    private static int FRAGMENT_LENGTH = 10000;
    private static int traceID = 0;
    private static string hwidStr = string.Empty;
    private static string serialNumberStr = string.Empty;
    private static string versionStr = string.Empty;
    private static string productStr = string.Empty;
    private static string userStr = string.Empty;

    /// <summary>
    /// Returns the current ID and then increments it; the value is reset to 0 once it reaches
    /// Int32.MaxValue, so the increment never overflows.
    /// </summary>
    private static int GetTraceID()
    {
        if (traceID >= Int32.MaxValue)
            traceID = 0;
        return traceID++;
    }

    public static void Log(object message, string title = null, SMKDebugTag tag = SMKDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Log, tag, title, message, null, context, printStackTrace);
    }

    public static void LogAssert(object message, string title = null, SMKDebugTag tag = SMKDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Assert, tag, title, message, null, context, printStackTrace);
    }

    public static void LogError(object message, string title = null, SMKDebugTag tag = SMKDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Error, tag, title, message, null, context, printStackTrace);
    }

    /// <summary>
    /// Same as LogError, except that the default tag is ERROR, which makes the message eligible for
    /// sending.
    /// </summary>
    public static void LogCodedError(object message, string title = null, SMKDebugTag tag = SMKDebugTag.ERROR, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Error, tag, title, message, null, context, printStackTrace);
    }

    public static void LogException(Exception exception, string title = null, SMKDebugTag tag = SMKDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Exception, tag, title, null, exception, context, printStackTrace);
    }

    public static void LogWarning(object message, string title = null, SMKDebugTag tag = SMKDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
    {
        Log(LogType.Warning, tag, title, message, null, context, printStackTrace);
    }

    private static void Log(LogType type, SMKDebugTag tag, string title, object message, Exception exception, UnityEngine.Object context, bool printStackTrace = false)
    {
        string stackTrace = string.Empty;
        if (printStackTrace)
        {
            // The trace is printed on its own and also appended to the message, so it reaches the
            // remote log as well.
            StackTrace stackTraceI = new StackTrace(true);
            stackTrace = "\nStackTrace:";
            // Starts at frame 2 to skip this method and the public logging method that called it.
            for (int frame = 2; frame < stackTraceI.FrameCount; frame++)
            {
                StackFrame sf = stackTraceI.GetFrame(frame);
                stackTrace += "\n     -" + sf.GetFileLineNumber() + ":" + sf.GetFileName() + "." + sf.GetMethod();
            }
            Debug.Log(stackTrace);
        }
        string fullMessage = (message == null ? string.Empty : message.ToString())
                    + (exception == null ? string.Empty : exception.Message)
                    + stackTrace;
        string titleMessage = (title == null ? string.Empty : "[" + title + "]")
                + fullMessage;

        // TimeSpan text is hh:mm:ss followed by seven fraction digits, so 14:03:27.1234567 is cut
        // to 14:03:27.123; a time on a whole second prints as 14:03:27 and is left alone.
        string timeStr = System.DateTime.Now.TimeOfDay.ToString();
        if (timeStr.Length >= 12)
            timeStr = timeStr.Substring(0, 12);
        switch (type)
        {
            case LogType.Assert:
                Debug.Log(timeStr + " ASSERT: " + titleMessage, context);
                break;
            case LogType.Error:
                Debug.Log(timeStr + "<color=red> ERROR: </color>" + titleMessage, context);
                break;
            case LogType.Exception:
                // Exceptions print the exception itself, so title and message are not shown here,
                // though fullMessage, holding the exception's Message, is still what gets sent.
                Debug.Log(timeStr + " EXCEPTION: " + exception, context);
                break;
            case LogType.Warning:
                Debug.Log(timeStr + "<color=yellow> WARNING: </color>" + titleMessage, context);
                break;
            default:
                Debug.Log(timeStr + " INFO:" + titleMessage, context);
                break;
        }
        
        if (CheckSendLog(type, tag))
        {            
            // CheckSendLog accepts every tag but DEFAULT and HARDWARE, yet only these four tags
            // are actually sent, always immediately and with send errors reported.
            if (tag == SMKDebugTag.LAUNCHER || tag == SMKDebugTag.LAUNCHER_SYSTEM_CHECK || tag == SMKDebugTag.ERROR || tag == SMKDebugTag.SIMULATOR_INTERNAL_ERROR)
            {
                SendLog(timeStr, title, fullMessage, tag, type, true, true);
            }
        }
    }

    public static void SendLog(string timeStr, string title, string message, SMKDebugTag tag = SMKDebugTag.SIMULATOR, LogType type = LogType.Log, bool immediate = false, bool registerError = false)
    {
        SendLog(timeStr, title, message, tag.ToString(), type.ToString(), immediate, registerError);
    }
    private static void SendLog(string timeStr, string title, string message, string tag = "", string type = "", bool immediate = false, bool registerError = false)
    {
        // Empty messages are dropped before any identity lookup.
        if (string.IsNullOrEmpty(message))
            return;
        // Each identity string is fetched only while empty, so a lookup that yields an empty value
        // is tried again on the next send.
        if (String.IsNullOrEmpty(hwidStr))
            hwidStr = Cerberus.GetHardwareID();
        if (String.IsNullOrEmpty(serialNumberStr))
            serialNumberStr = Cerberus.getSerialNumberStr();

        if (String.IsNullOrEmpty(versionStr))
        {
            versionStr = VersionReader.GetInternalVersion();             
        }        

        if (String.IsNullOrEmpty(productStr))
        {
            // Falls back to "SC" when there is no configuration.
            productStr = ObjectUtil.IsNotNull(UpdaterConfiguration.Instance) ? UpdaterConfiguration.Instance.Product : "SC";
        }        

        if (String.IsNullOrEmpty(userStr))
        {
            userStr = Environment.UserName.Replace(" ", "_");
        }      
        

        string tag2Str = string.Empty;
        string titleStr = string.Empty;
        string messagesStr = string.Empty;
        try
        {
            tag2Str = userStr + " " + productStr+ " " + versionStr + " " + timeStr + " " + type + "] " + title;

            int fragment = 1;
            int id = GetTraceID();
            // A 25000-character message gives pieces at 0, 10000 and 20000 of 10000, 10000 and
            // 5000 characters, titled [id.1, [id.2 and [id.3, each headed with its character range
            // and marked with ... where it continues.
            for (int i = 0; i < message.Length; i += FRAGMENT_LENGTH)
            {
                int fragSize = Mathf.Min(FRAGMENT_LENGTH, message.Length - i);
                bool start = (i == 0);
                bool end = (i + fragSize == message.Length);                
                // Every piece of a message carries the message's own trace ID. A message that fits
                // in one piece gets no ".n" suffix, while longer ones are numbered .1, .2 and so on.
                titleStr = "[" + id + (start && end ? string.Empty : "." + (fragment++)) + " " + tag2Str; 
                messagesStr = start && end ? string.Empty : "[Characters " + i + " to " + (i + fragSize) + "]:\n";
                messagesStr += (start ? string.Empty : "...\n") + message.Substring(i, fragSize) + (end ? string.Empty : "\n...");                
                LOG.sendLog(serialNumberStr, hwidStr, titleStr, messagesStr, Time.time.ToString(), tag, immediate);
            }
          
        } catch (Exception exc) {
            // Send failures never propagate; they are written to the Unity console only when
            // registerError is set.
            if (registerError)
                Debug.LogError("\n------------------LOG ERROR----------------------" +
                    "\nEl error no ha podido ser reportado a Socrates: message:\n" + exc.Message + "\n stack:\n" + exc.StackTrace +
                    "\n-----------------------------------------------------");
        }

        	    
    }

    //Esta funcion nos dice si tenemos que enviar o no un mensaje dependiendo de su tipo
    private static bool CheckSendLog(LogType type, SMKDebugTag tag)
    {
        bool result = false;
        // The log type plays no part in the decision.
        if (tag != SMKDebugTag.DEFAULT && tag != SMKDebugTag.HARDWARE)
        {            
            result = true;            
        }
        return result;
    }
}
