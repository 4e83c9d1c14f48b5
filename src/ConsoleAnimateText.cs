/*
 * Keeps an on-screen, colour-coded rich-text log for a Unity scene and mirrors each non-empty
 * message to SMKDebug. Each Log* method tags a message through printmns, appends it to
 * consoleText, which is trimmed to about bufferLimit lines, and adds the raw text to MessageList.
 * SendDeferredInformation later writes MessageList to a per-machine file under .\Application\Temp,
 * traces it through SMKDebug and clears it. OnGUI draws a title box and the text only while
 * enableConsole and UpdaterStatus's showAdditionaltext are both true. Start must run first to set
 * up the style, the label rectangle and the status reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Rich-text colour values in #RRGGBBAA form, which printmns places inside &lt;color=...&gt; tags.
/// </summary>
public class Colors
{
    public static string Red = "#ff0000ff";
    public static string Transparent = "#00000000";
    public static string White = "#ffffffff";
    public static string Gray = "#c0c0c0ff";
    public static string Yellow = "#ffff00ff";
    public static string Green = "#00ff00ff";
    public static string Blue = "#add8e6ff";
}

public class ConsoleAnimateText: MonoSingleton<ConsoleAnimateText>
{
    private UpdaterStatus status;
    /// <summary>
    /// Fractions of the screen used for the label: x and z scale Screen.width, and y and w scale
    /// Screen.height (see Start).
    /// </summary>
    public Vector4 RectSize =  new Vector4( 0.01f, 0.1f, 0.1f, 0.1f );
    /// <summary>
    /// Replaced in Start by the rectangle computed from RectSize.
    /// </summary>
    private Rect consoleRect = new Rect( Screen.width, Screen.height, Screen.width, Screen.height );
    public GUITexture background;
    /// <summary>
    /// Line count after which ConsoleCarryReturn starts dropping the oldest text.
    /// </summary>
    public int bufferLimit = 48;
    private GUIStyle consoleStyle = new GUIStyle();
    private string consoleText = string.Empty;
    public int fontSize = 11;
    public int titlesize = 16;
    private string UpdatingMode;
    private string consoleTitle;
    /// <summary>
    /// Counts messages printed since the last ClearConsole and is not lowered by trimming, so once
    /// it passes bufferLimit every further message trims.
    /// </summary>
    private int n_lines = 0;
    private bool enableConsole = true;

    /// <summary>
    /// Untagged messages waiting for SendDeferredInformation, which writes them and then clears the
    /// list; ClearConsole leaves this list alone.
    /// </summary>
    private List<string> MessageList = new List<string>();

    /// <summary>
    /// Reads the UpdaterStatus instance cached in Start, so this is null until Start has run.
    /// </summary>
    public bool ViewConsole
    {
        get
        {
            return status.showAdditionaltext;
        }
    }

    public void AddModeToConsole(string Mode)
    {
        UpdatingMode = Mode;
    }

    public void AddTitleToConsole(string title)
    {
        consoleTitle = title;
    }

    /// <summary>
    /// Prints in red and logs through SMKDebug.LogError. Only a non-null Title also flushes
    /// MessageList, including this message, through SendDeferredInformation. A null or empty
    /// message is ignored completely.
    /// </summary>
    public void LogError(string message, bool bold = false, string Title = null, bool italic = false)
    {
        // Serialises the text buffer and MessageList updates among the Log* methods.
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, Colors.Red, bold, italic);

                MessageList.Add(mns);

				if (Title != null) 
				{
					SMKDebug.LogError (mns, Title, SMKDebugTag.DEFAULT, null, false);
                    SendDeferredInformation (Title);
				} 
				else
				{
					SMKDebug.LogError (mns, null, SMKDebugTag.DEFAULT, null, false);
				}
            }
        }
    }

    public void LogOk(string message, bool bold = false, bool italic = false)
    {
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, Colors.Green, bold, italic);

                MessageList.Add(mns);
                SMKDebug.Log(mns, null, SMKDebugTag.DEFAULT, null, false);
            }
        }
    }

    public void LogWarning(string message, bool bold = false, bool italic = false)
    {
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, Colors.Yellow, bold, italic);

                MessageList.Add(mns);
                
				SMKDebug.Log(mns, null, SMKDebugTag.DEFAULT, null, false);
            }
        }
    }

    public void LogSub(string message, bool bold = false, bool italic = false)
    {
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, Colors.Gray, bold, italic);

                MessageList.Add(mns);

                SMKDebug.Log(mns, null, SMKDebugTag.DEFAULT, null, false);
            }            
        }
    }

    /// <summary>
    /// color takes any rich-text colour value; an empty or omitted value falls back to white.
    /// </summary>
    public void Log(string message, bool bold = false, bool italic = false, string color = "")
    {
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, string.IsNullOrEmpty(color) ? Colors.White : color, bold, italic);

                MessageList.Add(mns);
                
                SMKDebug.Log(mns, null, SMKDebugTag.DEFAULT, null, false);
            }
        }
    }

    /// <summary>
    /// Blue and bold by default, and it always flushes MessageList through SendDeferredInformation;
    /// Title is used only as the trace label there.
    /// </summary>
    public void LogControl(string message, bool bold = true, string Title = null, bool italic = false)
    {
        lock(this)
        {
            string mns = message;
            if (!string.IsNullOrEmpty(message))
            {
                printmns(mns, Colors.Blue, bold, italic);

                MessageList.Add(mns);
                
                SMKDebug.Log(mns, null, SMKDebugTag.DEFAULT, null, false);

                SendDeferredInformation(Title);
            }
        }
    }

    /// <summary>
    /// Empties only the on-screen text and the line count; pending MessageList entries still go out
    /// with the next flush.
    /// </summary>
    public void ClearConsole()
    {
        n_lines = 0;
        consoleText = string.Empty;
    }

    /// <summary>
    /// Shows or hides both the GUI drawing and the optional GUITexture background.
    /// </summary>
    public void EnableConsole(bool view)
    {
        enableConsole = view;
        if (background != null)
        {
            background.enabled = view;
        }
    }

    // Use this for initialization
    void Start()
    {
        status = UpdaterStatus.Instance;
        consoleStyle.fontSize = fontSize;
        // Example on a 1920x1080 screen with the default RectSize: x = 19.2, y = 108, width = 192
        // and height = 108.
        consoleRect = new Rect(RectSize.x * Screen.width, RectSize.y * Screen.height, RectSize.z * Screen.width, RectSize.w * Screen.height);
        consoleStyle.alignment = TextAnchor.UpperLeft;
        consoleStyle.normal.textColor = Color.white;

        if (background != null)
        {
            background.enabled = enableConsole;
        }
    }

    void OnGUI()
    {
        if (enableConsole && ViewConsole)
        {
            // The title reads '<mode>: <title>', using the values from AddModeToConsole and
            // AddTitleToConsole, wrapped in bold and size tags at titlesize.
            string title_text = UpdatingMode + ": " + consoleTitle;
            title_text = "<b><size=" + titlesize + ">" + title_text + "</size></b>";
            GUI.Box(new Rect(Screen.width / 10000, Screen.height / 10000, Screen.width / 4, Screen.height), title_text);
            GUI.Label(consoleRect, consoleText, consoleStyle);
        }
    }

    /// <summary>
    /// Runs before each append. It counts the new line and, once the count exceeds bufferLimit,
    /// cuts consoleText through its first newline. Every entry is stored as '\n' + text, so the
    /// first cut removes only the leading newline and each later cut removes one whole oldest line.
    /// When there is no newline, IndexOf gives -1 and the text is kept whole.
    /// </summary>
    void ConsoleCarryReturn()
    {
        n_lines++;
        if (n_lines > bufferLimit)
        {
            consoleText = consoleText.Substring(consoleText.IndexOf("\n") + 1);
        }
    }

    /// <summary>
    /// The tags nest as &lt;color&gt;&lt;i&gt;&lt;b&gt;text&lt;/b&gt;&lt;/i&gt;&lt;/color&gt;.
    /// Embedded newlines become spaces, so each message stays one display line and the line count
    /// used for trimming stays accurate.
    /// </summary>
    void printmns(string mns, string color, bool bold = false, bool italic = false)
    {
        ConsoleCarryReturn();
        if (bold)
        {
            mns = "<b>" + mns + "</b>";
        }
        if (italic)
        {
            mns = "<i>" + mns + "</i>";
        }
        if (!string.IsNullOrEmpty(color))
        {            
            mns = "<color=" + color + ">" + mns + "</color>";
        }
        consoleText += "\n" + mns.Replace("\n", " ");        
    }
    
    /// <summary>
    /// Writes every pending MessageList entry, one per line, to a file named &lt;hardware
    /// id&gt;_&lt;yyyyMMddHHmm&gt;_LauncherLog.smklog, so calls within the same minute append to
    /// the same file. It then sends the same text to SMKDebug between start and end markers
    /// labelled with Title, and clears the list.
    /// </summary>
    private void SendDeferredInformation(string Title)
    {
        // With no hardware ID, nothing is written or sent, and MessageList keeps growing until a
        // later call gets past this check.
        if (string.IsNullOrEmpty(Cerberus.GetHardwareID()))
        {
            return;
        }
        
        string outputText = string.Empty;
        string filename = Cerberus.GetHardwareID() + "_" + DateTime.Now.ToString("yyyyMMddHHmm") + "_" + "LauncherLog" + ".smklog";
        
        foreach (string consoleLine in MessageList)
        {
            outputText += consoleLine.Replace("\n", " ") + "\n";
        }
        
        try
        {
            // The file is created empty first if needed, then appended to.
            if (!FileManagerFacade.Instance.existFile(".\\Application\\Temp\\" + filename))
            {
                FileManagerFacade.Instance.createFile(".\\Application\\Temp\\", filename, string.Empty);
            }
            System.IO.File.AppendAllText(".\\Application\\Temp\\" + filename, outputText);
        }
        catch (Exception e)
        {
            // Reported with a null Title so that LogError does not call back into this method.
            LogError("SendDeferredInfo " + e.ToString(), false, null, false);
        }
            
        SMKDebug.Log("----------Trace to SimfleetManager Starts :" + Title + "-----------", null, SMKDebugTag.DEFAULT, null, false);
        
        SMKDebug.Log(outputText, Title, SMKDebugTag.LAUNCHER, null, false);
        
        SMKDebug.Log("----------Trace to SimfleetManager Ends :" + Title + "-----------", null, SMKDebugTag.DEFAULT, null, false);
            
        // Clearing here means each message goes out in only one flush.
        MessageList.Clear();
    }
}
