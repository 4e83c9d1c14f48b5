/*
 * Scene singleton holding the updater's shared status: launch flags, repository path managers, the
 * current state and mode objects, version strings, and static environment variables that other
 * actions read and replace. Update polls keys each frame to interrupt SVN, toggle the additional
 * text, force installation and force an update. On quit it raises OnApplicationExit, logs, manages
 * the output log, deactivates any assigned environment variables, kills svn.exe, and resets the
 * updater state information variable for the user.
 */
using System;
using UnityEngine;

public class UpdaterStatus : MonoSingleton<UpdaterStatus>
{

    /// <summary>
    /// Static, so other code can see that Start has run on the instance.
    /// </summary>
    public static bool Started = false;
    private bool _appLaunched;
    private bool _appErrorFiles;
    private bool _appAllowed;
    private bool _showAdditionaltext;

    public GUIText hwid;
    public GUIText VersionLabel;
    public GUIText AdditionalText;

    /// <summary>
    /// These stay null until assigned elsewhere; every use in this class checks them first.
    /// </summary>
    public static EnvironmentVariable latestVersion;
    public static EnvironmentVariable restartWhenReady;
    public static EnvironmentVariable UserAuthorization;
    public static EnvironmentVariable InstallButtonImplemented;

    public event Action OnApplicationExit;

    public string UpdaterVersion
    {
        get
        {
            return "Launcher v1.201708231419";
        }
    }

    public string SerialNumber { get; set; }

    /// <summary>
    /// Written by AllowLaunchApplication, where AppErrorFiles blocks the write unless NoMattersWhat
    /// is set.
    /// </summary>
    public bool AppAllowed
    {
        get
        {
            return _appAllowed;
        }
        set
        {
            _appAllowed = value;
        }
    }

    public bool AppErrorFiles
    {
        get
        {
            return _appErrorFiles;
        }
        set
        {
            _appErrorFiles = value;
        }
    }

    public bool AppLaunched
    {
        get
        {
            return _appLaunched;
        }
        set
        {
            _appLaunched = value;
        }
    }

    /// <summary>
    /// False when UserAuthorization has not been assigned.
    /// </summary>
    public bool NoAuthorizationInstalled
    {
        get
        {
            return (ObjectUtil.IsNotNull(UserAuthorization)) ? UserAuthorization.isActive() : false;
        }
    }

    public RepositoryPathManager rootPathManager { get; set; }

    public RepositoryPathManager AppPathManager { get; set; }

    public RepositoryPathManager UpdaterPathManager { get; set; }

    /// <summary>
    /// ChangeUpdaterState reads the old object's StateText before assigning a new one.
    /// </summary>
    public UpdaterState state { get; set; }

    /// <summary>
    /// State constructors read this for error and titled log lines, so it reflects the mode that is
    /// current when a state is created.
    /// </summary>
    public UpdatingMode upgrading { get; set; }

    public string new_version { get; set; }

    public string SimulatorCurrentVersion { get; set; }

    public bool showAdditionaltext
    {
        get
        {
            return _showAdditionaltext;
        }
        set
        {
            _showAdditionaltext = value;
        }
    }

    void Start()
    {
        Started = true;
    }

    void Update()
    {

        if (Input.GetKeyDown(KeyCode.F5))
        {
            MonoSingleton<SVNManager>.Instance.Interrupt();
        }

        // Keypad Enter toggles the flag and mirrors it onto the AdditionalText component.
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            showAdditionaltext = !showAdditionaltext;
            if (showAdditionaltext)
                AdditionalText.enabled = true;
            else
                AdditionalText.enabled = false;
        }

        if (Input.GetKeyDown(KeyCode.F11))
        {
            ForceInstallation();
        }

        if (Input.GetKeyDown(KeyCode.F12))
        {
            ForceUpdate();
        }

        // The four keypad operator keys act as alternatives to F12.
        if (Input.GetKeyDown(KeyCode.KeypadDivide) || Input.GetKeyDown(KeyCode.KeypadMultiply) || Input.GetKeyDown(KeyCode.KeypadMinus) || Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            ForceUpdate();
        }

    }

    void ForceInstallation()
    {
        Cerberus.ForceInstallationByKeyBoard(true);
    }

    /// <summary>
    /// Only acts when authorization is required and its variable is waiting. It then kills a named
    /// process before activating the variable.
    /// </summary>
    void ForceUpdate()
    {
        if (ObjectUtil.IsNotNull(UserAuthorization) && Cerberus.RequiresUserAuthorization() && UserAuthorization.waiting)
        {
            ProcessManager.Instance.KillProcessByNameCMD("Simescar.exe");
            UserAuthorization.activateVariable();
        }
    }

    void OnApplicationQuit()
    {
        if (ObjectUtil.IsNotNull(OnApplicationExit))
        {
            OnApplicationExit();
        }
        LogControl("Launcher Ends.", true, "Launcher Ends.");
        try
        {
            FileManagerFacade.Instance.OutPutLogManagement(@".\Launcher_Data\output_log.txt");
        }
        catch (Exception e)
        {
            LogError(e.ToString());
        }

        // These three static variables are unassigned when the launcher quits before
        // InitUpdaterVariables.
        if (ObjectUtil.IsNotNull(UserAuthorization)) UserAuthorization.deactivateVariable();
        if (ObjectUtil.IsNotNull(latestVersion)) latestVersion.deactivateVariable();
        if (ObjectUtil.IsNotNull(restartWhenReady)) restartWhenReady.deactivateVariable();
        ProcessManager.Instance.KillProcessByNameCMD("svn.exe");
        Environment.SetEnvironmentVariable(EnvironmentVariableKeys.UpdaterStateInformation, "Empty", EnvironmentVariableTarget.User);
    }

    /// <summary>
    /// Prefixes the message with Time.time to two decimals, so 3.5 becomes "[03.50]: ". A path is
    /// appended after a colon; otherwise aux is appended after a space, which leaves a trailing
    /// space when aux is empty.
    /// </summary>
    protected void LogControl(string message, bool bold = true, string title = null, string path = null, string aux = "")
    {
        ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
        if (path != null)
        {
            message = "[" + Time.time.ToString("00.00") + "]: " + message + ": " + path;
        }
        else
        {
            message = "[" + Time.time.ToString("00.00") + "]: " + message + " " + aux;
        }
        console.LogControl(message, bold, title);
    }

    /// <summary>
    /// Same formatting as LogControl, but the console error call takes no title.
    /// </summary>
    protected void LogError(string message, bool bold = false, string path = null, string aux = "")
    {
        ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
        if (path != null)
        {
            message = "[" + Time.time.ToString("00.00") + "]: " + message + ": " + path;
        }
        else
        {
            message = "[" + Time.time.ToString("00.00") + "]: " + message + " " + aux;
        }
        console.LogError(message, bold);
    }
}
