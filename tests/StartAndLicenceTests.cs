/*
 * Runs the built launcher in fresh TestRoot folders, or its FSM and Cerberus statics in process,
 * and checks the printed log, the files left behind and the processes it kills. Most tests call
 * TestRoot.Run, which starts Launcher.exe with mono and returns its output. The in-process tests
 * call Enter first, so statics and the working directory point at that root. The start-guard test
 * runs two launchers at once, holding the first on a TCP listener that never answers, so the
 * second meets a launcher still running. RunBehind lets the whole FSM pass the refused licence
 * check, then swaps in an allowing answer when the LaunchBatch state is entered.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using HutongGames.PlayMaker;
using UnityEngine;
using Updater.PlayMaker.Actions;
using Xunit;

/// <summary>
/// Issue 10, jobs 1-4: start guards, configuration, system check and the licence manager.
/// </summary>
public class StartAndLicenceTests
{
    /// <summary>
    /// Path of the built launcher, used where a test needs its own command line rather than
    /// TestRoot.Run.
    /// </summary>
    static readonly string LauncherExe = Path.Combine(TestRoot.Build, "Launcher.exe");

    /// <summary>
    /// Both halves rely on TestRoot.Dummy, a copy of sleep named svn that would sleep 60 seconds,
    /// so its exit within five seconds shows the launcher killed it.
    /// </summary>
    [Fact]
    public void StartGuardsRefuseSmksimAndASecondLauncherSeeSecondExecutionAndKillLeftovers()
    {
        // Mono takes Environment.UserName from USER, as a session of that account sets it. A launcher
        // that stops before its variables are made still kills svn when it quits.
        string output;
        using (Process svn = TestRoot.Dummy("svn"))
        {
            // env sets USER only for this child. anyExitCode is true because the launcher is
            // expected to stop on an error, and 120000 ms bounds a hang.
            output = TestRoot.Exec("env", "USER=SMKSim mono --debug \"" + LauncherExe + "\"", new TestRoot().Dir, 120000, true);
            Assert.True(svn.WaitForExit(5000), "svn still runs after the launcher quit");
        }
        // The guard must stop the FSM in its Error state, with this code, before Start.3 is
        // printed.
        Assert.Contains("Error code 8.4", output);
        Assert.Contains("[FSM] Error", output);
        Assert.DoesNotContain("[FSM] Start.3", output);

        // The first launcher (a second execution, with a leftover svn running) waits on an svn server
        // that never answers while the second starts. Every launcher kills svn when it quits.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        // Port 0 lets the system choose a free port. Nothing ever reads from or writes to the
        // listener, so svn pointed at it gets no answer.
        silent.Start();
        TestRoot waiting = new TestRoot(c => { TestRoot.Set("Branch", "-1")(c); TestRoot.Set("repository_url", "svn://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/r")(c); });
        // Started directly rather than through Exec, so its output can be read line by line while
        // it is still running.
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + LauncherExe + "\" -complete") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = waiting.Dir };
        // The same preloaded library Exec adds to every process it starts.
        info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(TestRoot.Build, "libwinpath.so");
        using (Process svn = TestRoot.Dummy("svn"))
        using (Process first = Process.Start(info))
        {
            // The finally block kills the first launcher and stops the listener even when an
            // assertion throws, so no launcher is left waiting on the port.
            try
            {
                string line, seen = "";
                // Lines are gathered until the first launcher reports Updater.Get.1, where it
                // waits on the listener. A null line means its output closed first, and the
                // NotNull check turns that into a failure.
                while ((line = first.StandardOutput.ReadLine()) != null && line != "[FSM] Updater.Get.1")
                    seen += line + "\n";
                Assert.NotNull(line);
                Assert.Contains(">> argument: -complete", seen);
                // By the time it waits on the listener, the first launcher has already killed the
                // leftover dummy svn.
                Assert.True(svn.HasExited, "the leftover svn still runs");
                // The second launcher runs to its end in another fresh root while the first still
                // waits. The assertions after the block read its output.
                output = new TestRoot().Run();
                // The first launcher must still be alive, or the second run would not test the
                // guard against a running launcher.
                Assert.False(first.HasExited);
            }
            finally
            {
                if (!first.HasExited)
                    first.Kill();
                silent.Stop();
            }
        }
        // The second launcher stopped in Error before Start.4, with this code.
        Assert.Contains("Error code 8.2", output);
        Assert.Contains("[FSM] Error", output);
        Assert.DoesNotContain("[FSM] Start.4", output);
    }

    [Fact]
    public void ProblematicProcessesAreKilledBeforeInstalling()
    {
        // What KillProcessesBeforeInstalling calls: the processes of problematicprocesses.xml (Simescar.exe).
        new TestRoot().Enter();
        using (Process simulator = TestRoot.Dummy("Simescar"))
        {
            // Enter made this root the working directory beforehand, so the killer runs against
            // this root's files.
            ProcessKiller.Instance.KillProcesses();
            Assert.True(simulator.WaitForExit(5000), "Simescar still runs");
        }
    }

    [Fact]
    public void ConfigXmlElseRecoveryDataElseDefaultsAndEmptyCredentials()
    {
        const string branchText = "Branch is set to -1";
        // The Branch value set in the plain settings shows in the output only when the launcher
        // has read that configuration.
        TestRoot root = new TestRoot(TestRoot.Set("Branch", "-1"));
        Assert.Contains(branchText, root.Run());

        Directory.CreateDirectory(root.In("RecoveryData"));
        // With config.xml only under RecoveryData, the launcher must still read the Branch, put a
        // config.xml back in the root and not report 8.14.
        File.Move(root.In("config.xml"), root.In("RecoveryData/config.xml"));
        string output = root.Run();
        Assert.Contains(branchText, output);
        Assert.True(File.Exists(root.In("config.xml")));
        Assert.DoesNotContain("Error code 8.14", output);

        // Without both files the defaults have no repository credentials.
        File.Delete(root.In("config.xml"));
        File.Delete(root.In("RecoveryData/config.xml"));
        output = root.Run();
        Assert.DoesNotContain(branchText, output);
        Assert.Contains("username or password are wrong", output);
        Assert.Contains("[FSM] Error", output);

        // An empty password alone, with the rest of the configuration intact, gives 8.14 and stops
        // before Start.7.
        output = new TestRoot(TestRoot.Set("password", "")).Run();
        Assert.Contains("Error code 8.14", output);
        Assert.Contains("[FSM] Error", output);
        Assert.DoesNotContain("[FSM] Start.7", output);
    }

    [Fact]
    public void SavedFleetParametersOverrideConfigXml()
    {
        TestRoot root = new TestRoot();
        // SavedParameters.xml sets Configuration_Language to fr. The run must print AUDIO_fr and
        // no AUDIO_en, so the saved value wins.
        Directory.CreateDirectory(root.In("JALTALORConfiguration/SavedData"));
        File.WriteAllText(root.In("JALTALORConfiguration/SavedData/SavedParameters.xml"),
            "<parameters><parameter name=\"Configuration_Language\">fr</parameter></parameters>");
        string output = root.Run();
        Assert.Contains("AUDIO_fr", output);
        Assert.DoesNotContain("AUDIO_en", output);
    }

    [Fact]
    public void ApplicationXmlAndRecoveryFilesAreChecked()
    {
        TestRoot good = new TestRoot();
        File.WriteAllText(good.In("Application.plain.xml"), "<Configuration><Param key=\"Configuration_Country\" value=\"es\" /></Configuration>");
        // The Configurator writes Application.xml from the plain file, as TestRoot.Configure does
        // for the settings. SMKVersion.txt marks an installed application.
        TestRoot.Exec("mono", "\"" + Path.Combine(TestRoot.Build, "Configurator.exe") + "\" \"" + good.In("Application.plain.xml") + "\" \"" + good.In("Application/simescar_data/configuration/Application.xml") + "\"");
        File.WriteAllText(good.In("Application/SMKVersion.txt"), "1");
        string output = good.Run();
        Assert.DoesNotContain("Error reading Application File", output);
        Assert.DoesNotContain("Error code 8.15", output);
        // A passing check leaves the version file in place. In the broken case below it becomes
        // DEPRECATED_SMKVersion.txt instead.
        Assert.True(File.Exists(good.In("Application/SMKVersion.txt")));

        // A broken Application.xml is deleted and the application folder deprecated.
        File.WriteAllText(good.In("Application/simescar_data/configuration/Application.xml"), "<Configuration>");
        output = good.Run();
        Assert.Contains("Error code 8.15", output);
        Assert.False(File.Exists(good.In("Application/simescar_data/configuration/Application.xml")));
        Assert.True(File.Exists(good.In("Application/DEPRECATED_SMKVersion.txt")));

        // A separate root checks the recovery files: removing problematicprocesses.xml alone also
        // gives 8.15.
        TestRoot missing = new TestRoot();
        File.Delete(missing.In("Launcher_Data/configuration/problematicprocesses.xml"));
        output = missing.Run();
        Assert.Contains("problematicprocesses.xml is not found. It must be recovered.", output);
        Assert.Contains("Error code 8.15", output);
    }

    [Fact]
    public void SystemCheckOfABrokenInstallStopsWith7_2()
    {
        TestRoot root = new TestRoot();
        // With the whole Launcher_Data folder removed, the system check gives result 2 and stops
        // in Error before Start.10.
        Directory.Delete(root.In("Launcher_Data"), true);
        string output = root.Run();
        Assert.Contains("SystemCheck.result:2", output);
        Assert.Contains("ERROR 7.2", output);
        Assert.Contains("[FSM] Error", output);
        Assert.DoesNotContain("[FSM] Start.10", output);
    }

    [Fact]
    public void LicenceManagerIsAskedAndItsRefusalNeitherDownloadsNorLaunches()
    {
        TestRoot root = new TestRoot();
        // Each licence web-service call logs its own error code and Cerberus.isReady stays False.
        // The FSM still reaches Start.14, but it neither synchronizes nor launches.
        string output = root.Run();
        foreach (string code in new[] { "GetHWIDLauncherWS: licence manager error 9.5302", "GetSerialNumberLauncherWS: licence manager error 9.5402", "CheckSimLauncherWS: licence manager error 9.5102", "Cerberus.isReady False" })
            Assert.Contains(code, output);
        Assert.Contains("[FSM] Start.14", output);
        Assert.Contains("does not allow to download", output);
        Assert.DoesNotContain("synchronization", output);
        Assert.DoesNotContain("App Launched", output);
    }

    [Fact]
    public void AnAnswerWithoutSvnCredentialsStillRunsSvn()
    {
        TestRoot root = new TestRoot();
        // Revision 1 holds the application's version file, the revision the answer pins.
        root.Commit("layout", "Application/SMKVersion.txt", "1\n");
        // The answer gives URLs and a revision but no SVN_SIM_USERNAME or SVN_SIM_PASSWORD. The
        // checkout logged in SVN.log still carries empty quoted credentials.
        RunBehind(root, "<SVN_SIM_URL>" + root.RepositoryUrl + "</SVN_SIM_URL><SVN_SIM_REVISION>1</SVN_SIM_REVISION><SVN_EXT_URL>" + root.RepositoryUrl + "</SVN_EXT_URL>");
        Assert.Contains("Arguments: checkout --username \"\" --password \"\"", File.ReadAllText(root.In("SVN.log")));
    }

    [Fact]
    public void TheUpdaterFolderFollowsThePinnedSimulatorRevisionWhenTheAnswerGivesNoneOfItsOwn()
    {
        TestRoot root = new TestRoot();
        // r1 holds both version files and r2 changes only the updater's. A ScnUpdater working copy
        // at revision 1 therefore shows it followed SVN_SIM_REVISION rather than the latest
        // commit.
        root.Commit("r1", "ScnUpdater/SMKVersion.txt", "1\n", "Application/SMKVersion.txt", "1\n");
        root.Commit("r2", "ScnUpdater/SMKVersion.txt", "2\n");
        RunBehind(root, "<SVN_SIM_URL>" + root.RepositoryUrl + "</SVN_SIM_URL><SVN_SIM_REVISION>1</SVN_SIM_REVISION>" +
            "<SVN_SIM_USERNAME>svnuser</SVN_SIM_USERNAME><SVN_SIM_PASSWORD>svnsecret</SVN_SIM_PASSWORD><SVN_EXT_URL>false</SVN_EXT_URL>");
        // svn info reads the revision of the working copy under DownloadCache/ScnUpdater.
        Assert.Equal("1", TestRoot.Exec("svn", "info --show-item revision \"" + root.In("DownloadCache/ScnUpdater") + "\"").Trim());
    }

    /// <summary>
    /// The whole launcher FSM in the root's in-process program, behind the licence check: once
    /// CheckLicenceManager has been refused, the test's own answer (allowing, with these elements) is read.
    /// </summary>
    static void RunBehind(TestRoot root, string elements)
    {
        root.Enter();
        // BuildFsm fills the Fsm of a fresh PlayMakerFSM component, on a new GameObject in the
        // scene Enter made.
        Fsm fsm = Launcher.BuildFsm(new GameObject("Updater").AddComponent<PlayMakerFSM>().Fsm);
        fsm.StateEntered += state =>
        {
            // The LaunchBatch state is found by its first action. The answer is built from fixed
            // allowing elements plus the caller's, and isReady is set only after parsing, so the
            // FSM never sees readiness with the old answer.
            if (state.Actions[0] is LaunchBatch)
            {
                Cerberus.ReadCheckSimResponse("<CHECK_SIM_RESPONSE><RETURN_CODE>0</RETURN_CODE><ACTIVE>true</ACTIVE><DOWNLOAD>true</DOWNLOAD><UPDATE>true</UPDATE>" + elements + "</CHECK_SIM_RESPONSE>");
                Cerberus.isReady = true;
            }
        };
        // PlayerLoop.Run steps frames until the FSM finishes, with 60 as its limit. A false return
        // fails the test.
        Assert.True(PlayerLoop.Run(() => fsm.Finished, 60));
    }

    [Fact]
    public void CheckSimAnswerIsReadAndActedOn()
    {
        TestRoot root = new TestRoot();
        root.Enter();
        // In this answer RETURN_CODE comes last, Configuration_Country has two VALUEs, and one
        // PARAMETER puts its VALUE before its NAME. The reader returns the code 0.
        Assert.Equal(0, Cerberus.ReadCheckSimResponse("<CHECK_SIM_RESPONSE><ACTIVE>true</ACTIVE><DOWNLOAD>1</DOWNLOAD><UPDATE>true</UPDATE>" +
            "<CLOSE>true</CLOSE><MUTE>1</MUTE><REQUIRED_VERSION_ID>4.5.1</REQUIRED_VERSION_ID><SVN_SIM_REVISION>12</SVN_SIM_REVISION>" +
            "<BATCH>echo done &gt; batch.txt</BATCH><PARAMETERS><PARAMETER><NAME>Configuration_Country</NAME><VALUE>es</VALUE><VALUE>fr</VALUE></PARAMETER>" +
            "<PARAMETER><VALUE>lost</VALUE><NAME>Configuration_Language</NAME></PARAMETER></PARAMETERS><RETURN_CODE>0</RETURN_CODE></CHECK_SIM_RESPONSE>"));
        // DOWNLOAD given as 1 counts as true, as the word true does.
        Assert.True(Cerberus.IsExecutionAllowed() && Cerberus.IsDownloadAllowed() && Cerberus.IsUpdateAllowed() && Cerberus.ContinueUpdaterExecution());
        Assert.Equal("4.5.1", Cerberus.GetRequiredVersionID());
        Assert.Equal(new[] { "es", "fr" }, Cerberus.GetValuesOfParameter("Configuration_Country"));
        // Name and prefix, Country and Configuration, find the same values as the full name
        // Configuration_Country. The parameter whose VALUE precedes its NAME gives null.
        Assert.Equal(new[] { "es", "fr" }, Cerberus.GetValuesOfParameter("Country", "Configuration"));
        Assert.Null(Cerberus.GetValuesOfParameter("Configuration_Language"));

        // BATCH runs in the root path, DisableMute (Disable false) clears a disabled mute, CLOSE quits
        // while reverting is allowed.
        Cerberus.SetDisableMute(true);
        Assert.False(Cerberus.MutedExecution());
        // The three actions run as one chain, each state moving on at FINISHED.
        Fsm fsm = new GameObject("Licence").AddComponent<PlayMakerFSM>().Fsm;
        fsm.AddState("Batch", new LaunchBatch()).AddTransition("FINISHED", "Mute");
        fsm.AddState("Mute", new DisableMute { Disable = new FsmBool() }).AddTransition("FINISHED", "Close");
        fsm.AddState("Close", new CloseApplication());
        fsm.StartState = "Batch";
        // Downloading is the state CloseApplication finds when it runs.
        MonoSingleton<UpdaterStatus>.Instance.state = new Downloading();
        PlayerLoop.Run(() => fsm.Finished, 30);
        // LaunchBatch ran the BATCH text in the root, so echo wrote batch.txt there.
        Assert.Equal("done", File.ReadAllText(root.In("batch.txt")).Trim());
        Assert.True(Cerberus.MutedExecution());
        // HasQuit shows that CloseApplication asked to quit.
        Assert.True(PlayerLoop.HasQuit);

        // A refusal: numeric false, no batch, and revision -1 on a branch disables download and update.
        Assert.Equal(2, Cerberus.ReadCheckSimResponse("<CHECK_SIM_RESPONSE><ACTIVE>0</ACTIVE><DOWNLOAD>true</DOWNLOAD><UPDATE>true</UPDATE>" +
            "<SVN_SIM_REVISION>-1</SVN_SIM_REVISION><CLOSE>false</CLOSE><MUTE>0</MUTE><RETURN_CODE>2</RETURN_CODE></CHECK_SIM_RESPONSE>"));
        // Every flag comes from this answer alone. None of the first answer's true values
        // survives, and batch and mute stay off.
        Assert.False(Cerberus.IsExecutionAllowed() || Cerberus.IsDownloadAllowed() || Cerberus.IsUpdateAllowed() || Cerberus.isBatch() || Cerberus.MutedExecution());
        // The earlier REQUIRED_VERSION_ID and PARAMETERS are gone too: a missing version reads as
        // an empty string and a missing parameter as null.
        Assert.Equal("", Cerberus.GetRequiredVersionID());
        Assert.Null(Cerberus.GetValuesOfParameter("Configuration_Country"));
    }
}
