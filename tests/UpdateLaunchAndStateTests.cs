/*
 * Tests the launcher's update, launch and status code, partly by running Launcher.exe in fresh
 * TestRoot folders and partly in process. In process, Behind enters a root and feeds Cerberus an
 * allowing or refusing answer. RunFrom starts the full launcher FSM at a named state. RunStates
 * chains the given actions so each goes to the next on FINISHED. Both step PlayerLoop until the
 * FSM finishes. Results are read from files that scripts and batches write, from UpdaterStatus and
 * other singletons, from captured log messages and from dummy processes. WaitFor polls for an
 * outside process's result for about ten seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using HutongGames.PlayMaker;
using UnityEngine;
using Updater.PlayMaker.Actions;
using Xunit;

public class UpdateLaunchAndStateTests
{
    /// <summary>
    /// A format string whose {0} takes extra elements after RETURN_CODE 0 and ACTIVE true.
    /// </summary>
    const string Allowing = "<CHECK_SIM_RESPONSE><RETURN_CODE>0</RETURN_CODE><ACTIVE>true</ACTIVE>{0}</CHECK_SIM_RESPONSE>";

    [Fact]
    public void SelfUpdateInstallsScnUpdaterStartsItsBatchQuitsAndTheSecondExecutionCompletes()
    {
        TestRoot root = new TestRoot(TestRoot.Set("Branch", "-1"));
        // The batch does what the real one does (new launcher files to the root, folder removed) and leaves a trace.
        root.Commit("updater", "ScnUpdater/ScnUpdater.bat", "cp ScnUpdater/* . && rm -r ScnUpdater && echo started > bat_ran.txt\n", "ScnUpdater/SMKVersion.txt", "1.0\n",
            "Application/SMKVersion.txt", "1.0\n", "AssetBundles/SMKVersion.txt", "1", "AssetBundles/common/SMKVersion.txt", "1");
        // The first run installs ScnUpdater, starts its batch and quits before any Launch state.
        // The batch goes on after the launcher ends, so WaitFor gives it time.
        string first = root.Run();
        Assert.Contains("[FSM] Updater.Install.6", first);
        Assert.Contains("ScnUpdater.bat launched", first);
        Assert.DoesNotContain("[FSM] Launch.0", first);
        Assert.True(WaitFor(() => File.Exists(root.In("bat_ran.txt"))), "ScnUpdater.bat did not run");
        // The batch copied ScnUpdater's files into the root, ScnUpdater.bat among them.
        Assert.True(File.Exists(root.In("ScnUpdater.bat")));

        File.Delete(root.In("bat_ran.txt"));
        // As the second execution, this run finds the updater already Done, so it skips the
        // download and goes on to install and launch the application.
        string second = root.Run("-complete");
        Assert.Contains("[FSM] Updater.Done", second);
        Assert.DoesNotContain("[FSM] Updater.Download.0", second);
        Assert.Contains("[FSM] Application.Install.5", second);
        Assert.Contains("[FSM] Launch.4", second);
        // The second run did not start the batch again.
        Assert.False(File.Exists(root.In("bat_ran.txt")));

        // With no new commit the updater's working copy is kept, so it is not downloaded again.
        string third = root.Run();
        Assert.DoesNotContain("[FSM] Updater.Download.0", third);
        Assert.DoesNotContain("ScnUpdater.bat launched", third);
        Assert.Contains("[FSM] Launch.4", third);
    }

    [Fact]
    public void SimulatorStartsOnceBehindTheCheckAndNeverWhenBrokenNotAllowedOrRefused()
    {
        TestRoot root = new TestRoot();
        string started = root.In("Application/started.txt");
        Directory.CreateDirectory(root.In("Application"));
        // The script appends one line to started.txt each time it starts, so counting lines counts
        // launches. The file appears under Application, so the launcher starts it in that folder.
        File.WriteAllText(root.In("Application/Simescar.exe"), "#!/bin/sh\necho started >> started.txt\n");
        TestRoot.Exec("chmod", "+x \"" + root.In("Application/Simescar.exe") + "\"");

        Behind(root, string.Format(Allowing, ""));
        RunFrom("Launch.0");
        Assert.True(WaitFor(() => File.Exists(started)), "the simulator did not start");
        RunFrom("Launch.0");
        // The half-second wait gives a second start time to write its line before the lines are
        // counted.
        Thread.Sleep(500);
        Assert.Single(File.ReadAllLines(started));

        // An install while the simulator runs is notified the old way, and the flag says so.
        FsmBool oldUpdate = new FsmBool();
        RunStates(new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.Moving), upgrading = new FsmEnum(UpdaterModes.UpdatingApplication) },
            new InitUpdaterVariables(), new OldNotifyUpdate { isOldUpdate = oldUpdate });
        Assert.True(oldUpdate.Value);

        File.Delete(started);
        // Each case enters the root again and loads an answer, then runs LaunchSimulator in
        // FreePermission. The first two answers allow, so only AppErrorFiles or AppAllowed can
        // block them. The third has ACTIVE false.
        foreach (string why in new[] { "broken", "not allowed", "refused" })
        {
            Behind(root, why == "refused" ? "<CHECK_SIM_RESPONSE><RETURN_CODE>0</RETURN_CODE><ACTIVE>false</ACTIVE></CHECK_SIM_RESPONSE>" : string.Format(Allowing, ""));
            UpdaterStatus.Instance.AppErrorFiles = why == "broken";
            UpdaterStatus.Instance.AppAllowed = why != "not allowed";
            RunStates(new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.FreePermission) }, new LaunchSimulator());
        }
        // started.txt was deleted before the loop, so if it is still absent after the wait, none
        // of the three started the simulator.
        Thread.Sleep(500);
        Assert.False(File.Exists(started));
    }

    [Fact]
    public void StatesVersionProgressAndHotkeys()
    {
        TestRoot root = new TestRoot();
        Directory.CreateDirectory(root.In("Application"));
        // The first line of the version file is the version the label must start with.
        File.WriteAllText(root.In("Application/SMKVersion.txt"), "2.5.1\nsum\n");
        Behind(root, string.Format(Allowing, "<REQUIRES_USER_AUTHORIZATION>true</REQUIRES_USER_AUTHORIZATION>"));
        string log = "";
        Application.LogCallback capture = (message, trace, type) => log += message + "\n";
        // Messages are captured through the threaded log event and removed in finally, so later
        // tests do not append to this string.
        Application.logMessageReceivedThreaded += capture;
        try
        {
            RunStates(new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.StartingExecution), upgrading = new FsmEnum(UpdaterModes.StartingLauncher) },
                new ChangeUpdaterState { state = new FsmEnum(UpdaterStates.CheckingRepository), upgrading = new FsmEnum(UpdaterModes.UpdatingApplication) },
                new ReadCurrentVersion());
        }
        finally
        {
            Application.logMessageReceivedThreaded -= capture;
        }
        // The state text is that of CheckingRepository, the last state set, while the log shows
        // the StartingLauncher mode ended.
        Assert.Equal("Checking the installation", UpdaterStatus.Instance.state.StateText);
        Assert.Contains("Starting the launcher Ends.", log);
        Assert.StartsWith("Version: 2.5.1\n", UpdaterStatus.Instance.VersionLabel.text);

        // The typed state text is not redrawn by the cursor's blink while it is typed, nor after.
        StateAnimateText stateText = StateAnimateText.Instance;
        stateText.StartCoroutine(stateText.ChangeText("Downloading"));
        // PlayerLoop steps the coroutine until the text reads Downloading... followed by the
        // cursor block, with 5 as the limit.
        Assert.True(PlayerLoop.Run(() => stateText.gui_text.text == "Downloading...█", 5));
        // One more step, in which the blink must not drop the typed text.
        PlayerLoop.Run(null, 1);
        Assert.StartsWith("Downloading...", stateText.gui_text.text);

        // SetText passes the percentage on to the PercentageProgressBar singleton.
        CourierPercentageProgress.Instance.SetText(42.5f, "Downloading");
        Assert.Equal(42.5f, PercentageProgressBar.Instance.current_percentage);

        // F11 forces the installation of the simulator, never of the updater itself.
        Press(KeyCode.F11);
        Assert.True(Cerberus.ForcedInstallationRequired());
        // In UpdatingUpdater mode the same forced flag reads false.
        // ForceInstallationByKeyBoard(false) then clears it.
        UpdaterStatus.Instance.upgrading = new UpdatingUpdater();
        Assert.False(Cerberus.ForcedInstallationRequired());
        Cerberus.ForceInstallationByKeyBoard(false);

        // F5 kills svn; F12 kills the simulator only while the user's authorization is awaited.
        Process svn = TestRoot.Dummy("svn"), sim = TestRoot.Dummy("Simescar.exe");
        // UserAuthorization is a static that is replaced below. The finally block restores it and
        // kills any dummy still running.
        EnvironmentVariable authorization = UpdaterStatus.UserAuthorization;
        try
        {
            Press(KeyCode.F5);
            Assert.True(svn.WaitForExit(5000), "F5 did not interrupt svn");
            UpdaterStatus.UserAuthorization = new EnvironmentVariable("UserAuthorization", "false", "true");
            Press(KeyCode.F12);
            // With waiting false, F12 leaves the simulator dummy running for a second.
            Assert.False(sim.WaitForExit(1000));
            UpdaterStatus.UserAuthorization.waiting = true;
            Press(KeyCode.F12);
            Assert.True(sim.WaitForExit(5000), "F12 did not force the update");
        }
        finally
        {
            UpdaterStatus.UserAuthorization = authorization;
            foreach (Process p in new[] { svn, sim })
                if (!p.HasExited)
                    p.Kill();
        }
    }

    [Fact]
    public void RunRotatesTheSvnAndOutputLogsAndSendsRemoteRecords()
    {
        TestRoot root = new TestRoot();
        // SVN1.log holds oldest before two runs and SVN3.log holds it after them, so each run
        // moves the numbered logs up by one.
        File.WriteAllText(root.In("SVN1.log"), "oldest");
        // remote_log.txt is removed so it holds only this run's records.
        File.Delete(root.In("Launcher_Data/remote_log.txt"));
        string output = root.Run();
        Assert.Contains("Starting the launcher Ends.", output);
        Assert.Contains("The licence manager refused to check this simulator.", File.ReadAllText(root.In("Launcher_Data/remote_log.txt")));
        // Records of different messages carry different trace IDs: the title starts with "[id" or "[id.piece".
        Assert.True(File.ReadAllLines(root.In("Launcher_Data/remote_log.txt")).Select(record => record.Split('\t')[2].Split(' ', '.')[0]).Distinct().Count() > 1);

        string firstSvnLog = File.ReadAllText(root.In("SVN.log"));
        Assert.Contains("Arguments: info", firstSvnLog);
        string second = root.Run();
        // The first run's SVN.log is now the start of SVN1.log.
        Assert.StartsWith(firstSvnLog, File.ReadAllText(root.In("SVN1.log")));
        Assert.Equal("oldest", File.ReadAllText(root.In("SVN3.log")));
        // The player log of each run is kept: the second's in output_log1.txt, the first's in output_log2.txt.
        Assert.Contains(LauncherEnds(second), File.ReadAllText(root.In("Launcher_Data/output_log1.txt")));
        Assert.Contains(LauncherEnds(output), File.ReadAllText(root.In("Launcher_Data/output_log2.txt")));
    }

    /// <summary>
    /// The timed line a run prints when the launcher ends.
    /// </summary>
    static string LauncherEnds(string output)
    {
        // Single fails unless exactly one line contains Launcher Ends.
        return output.Split('\n').Single(line => line.Contains("Launcher Ends."));
    }

    /// <summary>
    /// The root's in-process program, behind the licence check with the test's own answer.
    /// </summary>
    static void Behind(TestRoot root, string answer)
    {
        root.Enter();
        // The return code is ignored: only the answer parsed into Cerberus matters.
        Cerberus.ReadCheckSimResponse(answer);
    }

    static void RunFrom(string state)
    {
        Fsm fsm = Launcher.BuildFsm(new GameObject("Updater").AddComponent<PlayMakerFSM>().Fsm);
        // Starting at the named state skips every state before it.
        fsm.StartState = state;
        Assert.True(PlayerLoop.Run(() => fsm.Finished, 30));
    }

    static void RunStates(params FsmStateAction[] actions)
    {
        Fsm fsm = new GameObject("Updater").AddComponent<PlayMakerFSM>().Fsm;
        // States are named S0, S1 and so on. The last has no transition, so the FSM finishes after
        // its action.
        for (int i = 0; i < actions.Length; i++)
        {
            FsmState s = fsm.AddState("S" + i, actions[i]);
            if (i + 1 < actions.Length)
                s.AddTransition("FINISHED", "S" + (i + 1));
        }
        fsm.StartState = "S0";
        Assert.True(PlayerLoop.Run(() => fsm.Finished, 30));
    }

    static void Press(KeyCode key)
    {
        // Input.Press marks the key, and one frame is run so the key handlers see it.
        Input.Press(key);
        PlayerLoop.RunFrame();
    }

    static bool WaitFor(Func<bool> done)
    {
        // Up to 100 checks 100 ms apart, about ten seconds. done is checked once more after the
        // loop, so a result that arrives during the last sleep still counts.
        for (int i = 0; i < 100 && !done(); i++)
            Thread.Sleep(100);
        return done();
    }
}
