using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh install root in a temporary folder, made as a user makes one: the launcher's data files, the
/// settings written by the configurator from example/settings (with the test's changes), and an svn
/// repository made with svnadmin. Run starts the built Launcher.exe in it, as the README does.
/// </summary>
public class TestRoot
{
    public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../.."));
    public static readonly string Build = Path.Combine(Repo, "root");

    public readonly string Dir;
    public readonly string RepositoryUrl;

    public TestRoot(Action<XmlDocument> configure = null)
    {
        Dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "launcher-test-" + Path.GetRandomFileName())).FullName;
        foreach (string folder in new[] { "Data", "Launcher_Data" })
            Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder), Path.Combine(Dir, folder));
        string repository = Path.Combine(Dir, "repository");
        Exec("svnadmin", "create \"" + repository + "\"");
        RepositoryUrl = "file://" + repository;
        Copy(Path.Combine(Repo, "example/settings"), In("settings"));
        Configure(config => { config.DocumentElement["repository_url"].InnerText = RepositoryUrl; if (configure != null) configure(config); });
    }

    /// <summary>
    /// Changes the plain settings and writes the root's encrypted ones with the configurator.
    /// </summary>
    public void Configure(Action<XmlDocument> configure)
    {
        XmlDocument config = new XmlDocument();
        config.Load(In("settings/config.xml"));
        configure(config);
        config.Save(In("settings/config.xml"));
        Exec("mono", "\"" + Path.Combine(Build, "Configurator.exe") + "\" \"" + In("settings") + "\" \"" + Dir + "\"", Dir);
    }

    /// <summary>
    /// Makes this root the in-process program's: its working directory, a fresh scene, and the
    /// cached configuration statics dropped.
    /// </summary>
    public TestRoot Enter()
    {
        Environment.CurrentDirectory = Dir;
        DropCachedStatics();
        UnityEngine.PlayerLoop.Reset();
        Launcher.CreateScene();
        return this;
    }

    /// <summary>
    /// Drops the configuration, repository structure, progress and licence answer's repositories the
    /// program caches in private statics, so the next use reads the current root, and clears the
    /// authorization error that a broken Application.xml leaves for the rest of the process.
    /// </summary>
    public static void DropCachedStatics()
    {
        foreach (Type type in new[] { typeof(UpdaterConfiguration), typeof(RepositoryStructure), typeof(CourierPercentageProgress) })
            type.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(Cerberus).GetField("launcherWebServiceData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new LauncherWebServiceData());
        Cerberus.SetuserAuthorizationError(false);
    }

    /// <summary>
    /// Sets a node of config.xml, creating it when the plain source has none.
    /// </summary>
    public static Action<XmlDocument> Set(string node, string value)
    {
        return config => (config.DocumentElement[node] ?? (XmlElement)config.DocumentElement.AppendChild(config.CreateElement(node))).InnerText = value;
    }

    /// <summary>
    /// Commits the files of a folder tree (relative path -> content) to the repository.
    /// </summary>
    public void Commit(string message, params string[] pathsAndContents)
    {
        string work = Path.Combine(Path.GetTempPath(), "launcher-wc-" + Path.GetRandomFileName());
        Exec("svn", "checkout -q \"" + RepositoryUrl + "\" \"" + work + "\"");
        for (int i = 0; i < pathsAndContents.Length; i += 2)
        {
            string file = Path.Combine(work, pathsAndContents[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, pathsAndContents[i + 1]);
        }
        Exec("svn", "add -q --force \"" + work + "\"");
        Exec("svn", "commit -q -m \"" + message + "\" \"" + work + "\"");
        Directory.Delete(work, true);
    }

    /// <summary>
    /// Runs Launcher.exe in this root until it ends by itself; returns what it printed.
    /// </summary>
    public string Run(params string[] args)
    {
        return Exec("mono", "--debug \"" + Path.Combine(Build, "Launcher.exe") + "\" " + string.Join(" ", args), Dir, 120000, true);
    }

    public string In(string relative)
    {
        return Path.Combine(Dir, relative);
    }

    /// <summary>
    /// A process that waits a minute under that name (a copy of sleep).
    /// </summary>
    public static Process Dummy(string name)
    {
        string file = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "launcher-dummy-" + Path.GetRandomFileName())).FullName, name);
        File.Copy("/bin/sleep", file);
        Exec("chmod", "+x \"" + file + "\"");
        return Process.Start(new ProcessStartInfo(file, "60") { UseShellExecute = false });
    }

    public static string Exec(string file, string arguments, string workingDirectory = null, int timeout = 60000, bool anyExitCode = false)
    {
        // Mono looks for a bare program name in the current folder first, where tests leave dummies.
        file = Environment.GetEnvironmentVariable("PATH").Split(':').Select(folder => Path.Combine(folder, file)).FirstOrDefault(File.Exists) ?? file;
        ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workingDirectory ?? Environment.CurrentDirectory };
        info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(Build, "libwinpath.so");
        using (Process process = Process.Start(info))
        {
            System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync(), output = process.StandardOutput.ReadToEndAsync();
            bool ended = process.WaitForExit(timeout);
            if (!ended)
                process.Kill();
            Assert.True(ended, file + " " + arguments + " did not end");
            string text = output.Result + error.Result;
            Assert.True(anyExitCode || process.ExitCode == 0, file + " " + arguments + " failed: " + text);
            return text;
        }
    }

    static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        foreach (string folder in Directory.GetDirectories(from))
            Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
    }
}
