/*
 * Collects Unity log messages through the threaded log callback, keeps the newest 100 with a
 * timestamp and type, and writes them to Data/SMKLog.txt under FileNames.GetApplicationPath() on
 * quit. When the configuration's Debug level is above zero, the same messages also build a text
 * that OnGUI shows over the whole screen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;

/**
*   \brief su utilidad es servir de log hasta que esten disponibles el resto de componentes que hacen la misma tarea  
*/
public class SecondaryLog : MonoBehaviour
{
    static int m_MaxListLength = 100;
    static List<string> lines = new List<string>();
    // Guards lines and debugStr, which the threaded callback changes from other threads.
    static readonly object m_Lock = new object();

    /// <summary>
    /// Gives out the shared list itself, not a copy.
    /// </summary>
    public static List<string> Entries { get { return lines; } }

    bool printLogInScreen;
    int MAX_DEBUG_STR_LENGTH = 2000;
    string debugStr = string.Empty;
    Rect debugBox = new Rect(0, 0, Screen.width, Screen.height);
    GUIStyle debugStyle = new GUIStyle();
    Color debugColor = new Color(1f, 1f, 1f, 1f);

    void Awake()
    {
        printLogInScreen = UpdaterConfiguration.Instance.Debug > 0;
        lines = new List<string>();        
        UnityEngine.Object.DontDestroyOnLoad(gameObject);

        // The first line records the local UTC offset; an offset of minus 3:30 reads "Time offset
        // = UTC - 3 hours 30 minutes", since hours and minutes are printed as absolute values
        // after the sign.
        TimeSpan offset = DateTimeOffset.Now.Offset;
        string str = "Time offset = UTC";
        str += offset.Ticks >= 0 ? " + " : " - ";
        str += Math.Abs(offset.Hours) + " hours " + Math.Abs(offset.Minutes) + " minutes.";
        lines.Add(str);        
        Application.logMessageReceivedThreaded += Write;
    }

    // Use this for initialization
    void Start()
    {
        if(printLogInScreen)
        {
            debugStyle.alignment = TextAnchor.UpperLeft;
            debugStyle.normal.textColor = debugColor;
        }
    }

    void OnApplicationQuit()
    {
        // Unsubscribing first stops new entries before the list is written; the file is
        // overwritten on each quit.
        Application.logMessageReceivedThreaded -= Write;
        lock (m_Lock)
            File.WriteAllLines(FileNames.GetApplicationPath() + "Data/SMKLog.txt", lines.ToArray());
    }

    void Write(string logEntry, string stackTrace, LogType type)
    {
        lock (m_Lock)
        {
            // Print to the GUI
            if (printLogInScreen)
            {
                debugStr += "\n" + type + ":" + logEntry;
                if (type == LogType.Exception)
                    debugStr += "\n\t" + stackTrace;
                // The screen text keeps only its last 2000 characters, dropping the oldest from
                // the front.
                if (debugStr.Length > MAX_DEBUG_STR_LENGTH)
                    debugStr = debugStr.Substring(debugStr.Length - MAX_DEBUG_STR_LENGTH);
            }
            string timeStr = "[" +
                                DateTime.Now.ToString(CultureInfo.GetCultureInfo("es-ES")) +
                            "]" ;
            string typeStr = "[" +
                                type.ToString() +
                            "]";
            lines.Add(timeStr + typeStr + logEntry);
            while (lines.Count > m_MaxListLength)
                lines.RemoveAt(0);
        }
    }

    void OnGUI()
    {
        if (printLogInScreen)
            GUI.Box(debugBox, debugStr, debugStyle);
    }
}
