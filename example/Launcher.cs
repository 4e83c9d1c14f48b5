// Launcher.exe: the host's part. In Unity a scene held the launcher's objects and a PlayMaker FSM ran the
// actions of src/Updater/PlayMaker/Actions; Unity and PlayMaker are not rebuilt (stubs/UnityEngine,
// stubs/PlayMaker), so this program creates those objects, builds the FSM and runs the player loop.
using System;
using HutongGames.PlayMaker;
using UnityEngine;
using Updater.PlayMaker.Actions;

public static class Launcher
{
    public static int Main(string[] args)
    {
        CreateScene();
        Fsm fsm = BuildFsm(new GameObject("Updater").AddComponent<PlayMakerFSM>().Fsm);
        fsm.StateEntered += s => Console.WriteLine("[FSM] " + s.Name);
        PlayerLoop.Run(() => fsm.Finished);
        PlayerLoop.Shutdown();
        return 0;
    }

    /// <summary>
    /// The scene's objects, each with the text components its script is given in the editor.
    /// </summary>
    public static void CreateScene()
    {
        UpdaterStatus status = new GameObject("UpdaterStatus", typeof(UpdaterStatus)).GetComponent<UpdaterStatus>();
        status.VersionLabel = Text("VersionLabel");
        status.AdditionalText = Text("AdditionalText");
        status.hwid = Text("hwid");
        new GameObject("Localization", typeof(LocalizationServer));
        new GameObject("SecondaryLog", typeof(SecondaryLog));
        new GameObject("Console", typeof(ConsoleAnimateText)).GetComponent<ConsoleAnimateText>().background = new GameObject("ConsoleBackground", typeof(GUITexture)).GetComponent<GUITexture>();
        new GameObject("RepositoryConsole", typeof(ConsoleRepositoryConfiguration)).GetComponent<ConsoleRepositoryConfiguration>().background = new GameObject("RepositoryBackground", typeof(GUITexture)).GetComponent<GUITexture>();
        new GameObject("StateText", typeof(GUIText), typeof(StateAnimateText));
        new GameObject("TitleStateText", typeof(GUIText), typeof(TitleStateAnimateText));
        new GameObject("ProgressBar", typeof(PercentageProgressBar));
        new GameObject("DownloadRate", typeof(DownloadWidthRate)).GetComponent<DownloadWidthRate>().guitext = Text("DownloadRateText");
        new GameObject("DownloadedMemory", typeof(DownloadedMemory)).GetComponent<DownloadedMemory>().bytesDownloaded = Text("DownloadedMemoryText");
        new GameObject("SVNManager", typeof(SVNManager));
        new GameObject("UpdaterErrorManager", typeof(UpdaterErrorManager));
    }

    static GUIText Text(string name)
    {
        return new GameObject(name, typeof(GUIText)).GetComponent<GUIText>();
    }

    /// <summary>
    /// The launcher FSM: start guards, configuration, checks (the installation once, against the paths of
    /// both repositories) and the licence manager, then one repository pass for the updater's own folder
    /// and one for the simulator's (check, download, revert, install), then the launch. Every state goes to
    /// "Error" on ERROR.
    /// </summary>
    public static Fsm BuildFsm(Fsm fsm)
    {
        FsmBool no = new FsmBool(), yes = new FsmBool(true);
        Chain(fsm, "Start", "Updater.0",
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.StartingExecution), upgrading = new FsmEnum(UpdaterModes.StartingLauncher) },
            new CleanUpdaterLog(), new CheckUser(), new CheckExecutionInstances(), new IsSecondExecutionMode { secondExecution = new FsmBool() },
            new KillPreviousSVN(), new LoadConfiguration(), new InitUpdaterVariables(), new ReadCurrentVersion(), new CheckingServices(),
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.CheckingRepository), upgrading = new FsmEnum(UpdaterModes.RepositoryPathForCerberus) },
            new InitRepositoryPaths { RestartPath = no }, new CheckInstallation(), new CheckLicenceManager(), new LaunchBatch(), new DisableMute { Disable = no });
        Pass(fsm, "Updater", UpdaterModes.UpdatingUpdater, yes, "Application", "Launch");
        Pass(fsm, "Application", UpdaterModes.UpdatingApplication, no, "Launch", "Launch");
        Chain(fsm, "Launch", null,
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.FreePermission), upgrading = new FsmEnum(UpdaterModes.NoChange) },
            new AllowLaunchApplication { Allow = yes, NoMattersWhat = no }, new LaunchSimulator { cause = new FsmString("launcher") },
            new ExecuteRemoteCommand(), new FSMConsoleLog { log = new FsmString("Launcher: work done.") });
        fsm.AddState("Error", new FSMConsoleLog { log = new FsmString("Launcher: stopped on an error.") });
        foreach (FsmState s in fsm.States)
            if (s.Name != "Error")
                s.AddTransition("ERROR", "Error");
        fsm.StartState = "Start.0";
        return fsm;
    }

    /// <summary>
    /// One repository pass in a mode: check the paths, download when not coherent and check them again, then
    /// revert to temp and install when needed.
    /// "upgraded" is where the pass goes when the updater itself is being upgraded, "done" otherwise.
    /// </summary>
    static void Pass(Fsm fsm, string p, UpdaterModes mode, FsmBool restart, string upgraded, string done)
    {
        FsmBool scratch = new FsmBool();
        Chain(fsm, p, p + ".Coherence",
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.CheckingRepository), upgrading = new FsmEnum(mode) },
            new InitRepositoryPaths { RestartPath = restart }, new CheckRepositoryLastRevision());
        fsm.AddState(p + ".Coherence", new CheckRepositoryCoherence { IsNotCoherent = Event(p + ".Download"), coherent = scratch })
            .AddTransition(p + ".Download", p + ".Download.0").AddTransition("FINISHED", p + ".Revert.0");
        fsm.AddState(p + ".Download.0", new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.Downloading), upgrading = new FsmEnum(UpdaterModes.NoChange) })
            .AddTransition("FINISHED", p + ".InstallBefore");
        fsm.AddState(p + ".InstallBefore", new InstallBeforeDownload { continueDownloading = Event(p + ".Continue"), install = scratch })
            .AddTransition(p + ".Continue", p + ".Get.0").AddTransition("FINISHED", p + ".Get.0");
        Chain(fsm, p + ".Get", p + ".Downloaded",
            new IsDownloadAllowed { notContinueDownloading = Event(p + ".Skip"), download = scratch }, new DownloadFromRepository(),
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.CheckingRepository), upgrading = new FsmEnum(UpdaterModes.NoChange) },
            new InitRepositoryPaths { RestartPath = new FsmBool() }, new CheckRepositoryLastRevision());
        fsm.AddState(p + ".Downloaded", new CheckRepositoryCoherence { IsNotCoherent = Event(p + ".Malformed"), coherent = scratch })
            .AddTransition(p + ".Malformed", p + ".Malformed").AddTransition("FINISHED", p + ".Revert.0");
        Chain(fsm, p + ".Revert", p + ".HasToInstall",
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.Reverting), upgrading = new FsmEnum(UpdaterModes.NoChange) },
            new IsRevertAllowed { NotContinueReverting = Event(p + ".Skip"), revert = scratch }, new RevertFromRepository(), new CloseApplication());
        fsm.AddState(p + ".HasToInstall", new HasToInstall { GoInstall = Event(p + ".Install"), Install = scratch })
            .AddTransition(p + ".Install", p + ".Install.0").AddTransition("FINISHED", p + ".Done");
        Chain(fsm, p + ".Install", p + ".Installed",
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.WaitingForMoving), upgrading = new FsmEnum(UpdaterModes.NoChange) },
            new InstallButtonRequired { requireUserAuthorization = Event(p + ".Skip"), requiredusersauthorization = scratch },
            new IsMovingAllowed { NotContinueMoving = Event(p + ".Skip"), move = scratch },
            new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.Moving), upgrading = new FsmEnum(UpdaterModes.NoChange) },
            new KillProcessesBeforeInstalling(), new InstallFromTemp(), new InstallUpdater(), new OldNotifyUpdate { isOldUpdate = scratch });
        fsm.AddState(p + ".Installed", new CheckRepositoryCoherence { IsNotCoherent = Event(p + ".Malformed"), coherent = scratch })
            .AddTransition(p + ".Malformed", p + ".Malformed").AddTransition("FINISHED", p + ".Done");
        fsm.AddState(p + ".Malformed", new MalformedInstallationRoutine()).AddTransition("FINISHED", p + ".Done");
        fsm.AddState(p + ".Done", new IsUpgradingUpdater { NotUpdatingUpdater = Event(p + ".NotUpgrading"), isUpdatingUpdater = scratch })
            .AddTransition(p + ".NotUpgrading", done + ".0").AddTransition("FINISHED", upgraded + ".0");
        foreach (FsmState s in fsm.States)
            if (s.Name.StartsWith(p + "."))
                s.AddTransition(p + ".Skip", p + ".Done");
    }

    /// <summary>
    /// One state per action, named prefix.0, prefix.1, ...; each goes on to the next on FINISHED, the last to "next".
    /// </summary>
    static void Chain(Fsm fsm, string prefix, string next, params FsmStateAction[] actions)
    {
        for (int i = 0; i < actions.Length; i++)
        {
            FsmState s = fsm.AddState(prefix + "." + i, actions[i]);
            string to = i + 1 < actions.Length ? prefix + "." + (i + 1) : next;
            if (to != null)
                s.AddTransition("FINISHED", to);
        }
    }

    static FsmEvent Event(string name)
    {
        return FsmEvent.GetFsmEvent(name);
    }
}
