/*
 * Runs the launcher on svn repositories made by TestRoot and checks what it logs, installs and
 * leaves in its download cache, then tests in process the svn commands, file moves and checksums
 * beneath it. Each launcher test starts from NewRoot, commits a layout or single files, and calls
 * root.Run, whose output is searched for FSM state names and messages. Version reads the installed
 * version back, so a test can commit a newer SMKVersion.txt and see whether a further run installs
 * it.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 5-8 of issue 10 through Launcher.exe runs with Branch -1 (download and update without the
/// licence manager): repository check, download, revert to temp, install; and, in process, the svn
/// commands, file moves and checksums they rest on, and an install's recovery from a move error.
/// </summary>
public class RepositoryTests
{
    /// <summary>
    /// Branch -1, and one svn operation at a time: nested working copies (AssetBundles and
    /// AssetBundles/common) checked out at once can collide in svn (see the report of issue 10).
    /// </summary>
    static TestRoot NewRoot()
    {
        return new TestRoot(config => { TestRoot.Set("Branch", "-1")(config); TestRoot.Set("MaxThreads", "1")(config); });
    }

    /// <summary>
    /// Commits the folders the launcher expects below "prefix": Application (with its encrypted
    /// Simescar_Data/configuration/Application.xml), AssetBundles and AssetBundles/common.
    /// </summary>
    static void Layout(TestRoot root, string prefix, string version, params string[] more)
    {
        // Commit takes path and content pairs in turn; for example, Layout(root, "trunk/",
        // "trunk-1") commits trunk/Application/SMKVersion.txt holding "trunk-1\n", and any extra
        // pairs join the same commit.
        root.Commit("layout", new[] { prefix + "Application/SMKVersion.txt", version + "\n", prefix + "Application/Simescar.exe", "sim",
            prefix + "AssetBundles/SMKVersion.txt", "1", prefix + "AssetBundles/common/SMKVersion.txt", "1", prefix + "AssetBundles/common/c.bundle", "b" }.Concat(more).ToArray());
        string plain = root.In("app.xml"), encrypted = root.In("app.enc");
        File.WriteAllText(plain, "<Configuration />");
        Assert.True(Encryption.CreateEncryptedFile(plain, encrypted));
        // The encrypted file is imported from disk rather than through Commit's text pairs;
        // app.enc stays in the root, where the checksum test hashes it.
        TestRoot.Exec("svn", "import -q -m xml \"" + encrypted + "\" \"" + root.RepositoryUrl + "/" + prefix + "Application/Simescar_Data/configuration/Application.xml\"");
    }

    static string Version(TestRoot root)
    {
        // Only the first line is the version, because a later commit can append a checksum after
        // it.
        return File.ReadAllLines(root.In("Application/SMKVersion.txt"))[0];
    }

    [Fact]
    public void FreshRootInstallsOnceThenStaysCoherentUntilTheNextCommit()
    {
        TestRoot root = NewRoot();
        // svn lists more than a pipe's buffer holds while it checks these out.
        Layout(root, "", "1.0", Enumerable.Range(0, 2000).SelectMany(i => new[] { "Application/f" + i + ".bin", "x" }).ToArray());
        string first = root.Run();
        // Install.5 in the log shows that the install ran through; the exe, the 2000 extra files
        // and the common bundle are then in place.
        Assert.Contains("[FSM] Application.Install.5", first);
        Assert.Equal("sim", File.ReadAllText(root.In("Application/Simescar.exe")));
        Assert.Equal(2000, Directory.GetFiles(root.In("Application"), "f*.bin").Length);
        Assert.True(File.Exists(root.In("AssetBundles/common/c.bundle")));
        // The working copy stays in DownloadCache, and the temp and old folders are gone once the
        // install ends.
        Assert.True(Directory.Exists(root.In("DownloadCache/Application/.svn")));
        Assert.False(Directory.Exists(root.In("temp")) || Directory.Exists(root.In("old")));
        Assert.Contains("--password", File.ReadAllText(root.In("SVN.log")));
        Assert.DoesNotContain("--password \"launcher\"", File.ReadAllText(root.In("SVN.log")));

        string second = root.Run();
        // With nothing new, the second run only reverts the cache and reports the current version,
        // with no download or install.
        Assert.Contains("[FSM] Application.Revert.2", second);
        Assert.Contains("VersionCurrent: 1.0", second);
        Assert.DoesNotContain("[FSM] Application.Download.0", second);
        Assert.DoesNotContain("[FSM] Application.Install.0", second);

        // A new version whose number contains the installed one is installed too.
        root.Commit("next", "Application/SMKVersion.txt", "1.0.1\n");
        Assert.Contains("[FSM] Application.Install.5", root.Run());
        Assert.Equal("1.0.1", Version(root));
    }

    [Fact]
    public void AvailablePathsFilterTheCheckAndAChangedUrlIsSwitchedOrRelocated()
    {
        TestRoot root = NewRoot();
        Layout(root, "trunk/", "trunk-1");
        Layout(root, "b/", "b-1");
        // Only Application is listed, so the check covers it alone and AssetBundles/common is
        // never reported.
        File.WriteAllText(root.In("Launcher_Data/configuration/AvailablePaths.txt"), "Application\n");
        root.Configure(TestRoot.Set("repository_url", root.RepositoryUrl + "/trunk"));
        string output = root.Run();
        Assert.Contains("Path: /Application URL: " + root.RepositoryUrl + "/trunk/Application Revision:", output);
        Assert.DoesNotContain("Path: /AssetBundles/common", output);
        Assert.Equal("trunk-1", Version(root));

        // The cache was checked out from trunk, so pointing at b in the same repository needs a
        // switch.
        root.Configure(TestRoot.Set("repository_url", root.RepositoryUrl + "/b"));
        output = root.Run();
        Assert.Contains("Wrong URL '" + root.RepositoryUrl + "/trunk/Application'", output);
        Assert.Contains("Switch>>", output);
        Assert.DoesNotContain("were useless", output);
        Assert.Equal("b-1", Version(root));

        string moved = root.In("moved");
        // A copy of the repository under another path is the same repository at a new URL, so the
        // working copy is relocated instead of switched.
        TestRoot.Exec("cp", "-a \"" + root.In("repository") + "\" \"" + moved + "\"");
        root.Configure(TestRoot.Set("repository_url", "file://" + moved + "/b"));
        output = root.Run();
        Assert.Contains("Relocate>>", output);
        Assert.DoesNotContain("were useless", output);
        // svn itself confirms that the cache now points at the copied repository.
        Assert.Equal("file://" + moved + "/b/Application", TestRoot.Exec("svn", "info --show-item url \"" + root.In("DownloadCache/Application") + "\"").Trim());
    }

    [Fact]
    public void SvnCommandsTakeAFolderEndingInABackslash()
    {
        TestRoot root = NewRoot();
        root.Commit("two", "trunk/Application/SMKVersion.txt", "1\n", "b/Application/SMKVersion.txt", "2\n");
        TestRoot.Exec("cp", "-a \"" + root.In("repository") + "\" \"" + root.In("moved") + "\"");
        root.Enter();
        SVNManager svn = MonoSingleton<SVNManager>.Instance;
        svn.setParameters(root.RepositoryUrl + "/trunk", "launcher", "launcher", "", "svn.exe");
        // A Windows-style relative folder with a trailing backslash must work for every command
        // below.
        string dir = ".\\DownloadCache\\Application\\";
        // An empty result from each call is taken as success.
        Assert.Empty(svn.CheckOut(dir, "/Application"));
        Assert.Empty(svn.CleanUp(dir));
        Assert.Empty(svn.Switch(dir, "", root.RepositoryUrl + "/b/Application"));
        Assert.Empty(svn.Relocate(dir, "", "file://" + root.In("moved") + "/b/Application"));
        Assert.Empty(svn.UpdateDepth(dir, "-1"));
        File.WriteAllText(root.In("DownloadCache/Application/SMKVersion.txt"), "changed");
        Assert.Empty(svn.Revert(dir));
        // The revert restores 2, the content on b, which shows that the switch took effect.
        Assert.Equal("2", File.ReadAllText(root.In("DownloadCache/Application/SMKVersion.txt")).Trim());
        Assert.Equal("file://" + root.In("moved") + "/b/Application", svn.Info(dir).infoURL);
    }

    [Fact]
    public void IncoherentDownloadOrNoConnectionRunsTheMalformedRoutine()
    {
        TestRoot root = NewRoot();
        // Application without any AssetBundles does not match the expected layout.
        root.Commit("no bundles", "Application/SMKVersion.txt", "1.0.0\n", "Application/Simescar.exe", "sim");
        string output = root.Run();
        Assert.Contains("[FSM] Application.Malformed", output);
        Assert.Contains("Repos with bad URL:", output);
        // After a malformed download nothing is installed and the cache holds no exe.
        Assert.False(Directory.Exists(root.In("Application")));
        Assert.False(File.Exists(root.In("DownloadCache/Application/Simescar.exe")));

        root = NewRoot();
        // Port 9 on the local host refuses the connection, which also leads to the malformed
        // routine.
        root.Configure(TestRoot.Set("repository_url", "svn://127.0.0.1:9"));
        output = root.Run();
        Assert.Contains("Connection refused", output);
        Assert.Contains("[FSM] Application.Malformed", output);
        Assert.False(Directory.Exists(root.In("Application")));
    }

    [Fact]
    public void RevertToTempInstallsOnlyADownloadThatPassesItsChecksum()
    {
        // Runs once with the checksum of the committed exe and once with the checksum of other
        // content.
        foreach (bool right in new[] { true, false })
        {
            TestRoot root = NewRoot();
            Layout(root, "", "1.0.0");
            SHA256 sha = SHA256.Create();
            // The sum is the upper-case hex SHA-256 of the encrypted Application.xml followed by
            // that of the exe text, sim or other, and is committed after the version line.
            string sum = Hex(sha.ComputeHash(File.ReadAllBytes(root.In("app.enc")))) + Hex(sha.ComputeHash(Encoding.UTF8.GetBytes(right ? "sim" : "other")));
            root.Commit("sum", "Application/SMKVersion.txt", "1.0.0\n" + sum);
            string output = root.Run();
            Assert.Equal(right, File.Exists(root.In("Application/Simescar.exe")));
            // Only the wrong sum is reported, and it keeps the exe from being installed.
            Assert.Equal(!right, output.Contains("has not passed the checksum"));
        }
    }

    static string Hex(byte[] bytes)
    {
        // Two upper-case digits per byte, so a 32-byte SHA-256 gives 64 characters.
        return string.Concat(bytes.Select(b => b.ToString("X2")));
    }

    [Fact]
    public void FailedMovesAndCopiesKeepTheSourceAndChecksumsReadFilesHeldOpen()
    {
        new TestRoot().Enter();
        FileManagerFacade files = FileManagerFacade.Instance;
        File.WriteAllText("a.txt", "a");
        // Moving into a folder that does not exist fails and keeps the source.
        Assert.False(files.MoveFile("a.txt", "missing/a.txt"));
        Assert.True(File.Exists("a.txt"));

        // Old's copy of a file is held open, and copy has a file where the installed copy has a folder.
        Directory.CreateDirectory("installed");
        Directory.CreateDirectory("old");
        File.WriteAllText("installed/user.cfg", "mine");
        File.WriteAllText("old/user.cfg", "");
        // With old/user.cfg open and only read sharing allowed, it cannot be replaced, so the move
        // fails and the installed file keeps its content.
        using (new FileStream("old/user.cfg", FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.False(files.MoveDirectory("installed", "old", true));
        Assert.Equal("mine", File.ReadAllText("installed/user.cfg"));
        Directory.CreateDirectory("installed/sub");
        Directory.CreateDirectory("copy");
        File.WriteAllText("copy/sub", "");
        // The file copy/sub stands where the folder installed/sub must go, so the copy fails.
        Assert.False(files.DirectoryCopy("installed", "copy", true));

        // The checksum is read while another stream holds the file open for reading; installed
        // holds user.cfg and an empty sub folder, and the hash of mine matches.
        using (new FileStream("installed/user.cfg", FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.True(files.compareCheckSum(Hex(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("mine"))), "installed"));
    }

    [Fact]
    public void InstallKeepsLocalFilesRemovesObsoleteFoldersAndRecoversFromAMoveError()
    {
        TestRoot root = NewRoot();
        // LocalFiles.info names user.cfg, the file to keep across installs.
        Layout(root, "", "1.0.0", "Application/LocalFiles.info", "user.cfg");
        root.Run();
        File.WriteAllText(root.In("Application/user.cfg"), "mine");
        // A folder in the cache that is not in the repository; the next install removes it.
        Directory.CreateDirectory(root.In("DownloadCache/Retired"));
        root.Commit("next", "Application/SMKVersion.txt", "1.0.1\n");

        // A file named "old" where the previous copy is kept: the move fails and is undone.
        File.WriteAllText(root.In("old"), "");
        string output = root.Run();
        // The blocked move gives updater error 8.26 and the error state, not a fatal error, and
        // 1.0.0 and the user's file stay in place.
        Assert.Contains("Error code 8.26", output);
        Assert.Contains("[FSM] Error", output);
        Assert.DoesNotContain("FATAL ERROR", output);
        Assert.Equal("1.0.0", Version(root));
        Assert.Equal("mine", File.ReadAllText(root.In("Application/user.cfg")));
        // The same failure in process: the label keeps the recovered version.
        root.Enter();
        Fsm fsm = Launcher.BuildFsm(new GameObject("Updater").AddComponent<PlayMakerFSM>().Fsm);
        // PlayerLoop.Run steps until the FSM finishes, with 60 as its limit, and must return true.
        Assert.True(PlayerLoop.Run(() => fsm.Finished, 60));
        // The label starts with the version that was recovered, not the one that failed.
        Assert.StartsWith("Version: 1.0.0\n", UpdaterStatus.Instance.VersionLabel.text);

        File.Delete(root.In("old"));
        Assert.Contains("[FSM] Application.Install.5", root.Run());
        Assert.Equal("1.0.1", Version(root));
        Assert.Equal("mine", File.ReadAllText(root.In("Application/user.cfg")));
        // The user's file is kept in Application and copied to RecoveryData, while LocalFiles.info
        // itself is not installed and the Retired folder is removed.
        Assert.Equal("mine", File.ReadAllText(root.In("RecoveryData/user.cfg")));
        Assert.False(File.Exists(root.In("Application/LocalFiles.info")));
        Assert.False(Directory.Exists(root.In("DownloadCache/Retired")));
    }
}
