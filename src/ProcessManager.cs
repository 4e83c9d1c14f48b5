using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

/// <summary>
/// Starts, counts and kills the launcher's processes with System.Diagnostics.Process, so it works on
/// Windows and under mono alike. Image names such as "svn.exe" name processes without ".exe";
/// under mono a managed program runs as "mono &lt;image&gt;" and counts as that image too. One
/// instance, used from worker threads as well.
/// </summary>
public class ProcessManager
{
	/// <summary>
	/// The remote-command program, beside the launcher.
	/// </summary>
	public const string RemoteCommandFileName = "RemoteCommand.exe";

	private const string UpdaterBatchFileName = "ScnUpdater.bat";

	private static readonly object instanceLock = new object();
	private static ProcessManager instance;

	private readonly List<ProcessLauncher> launchers = new List<ProcessLauncher>();
	private bool svnLogInitialized;

	public static ProcessManager Instance
	{
		get
		{
			lock (instanceLock)
			{
				if (instance == null)
				{
					instance = new ProcessManager();
				}
				return instance;
			}
		}
	}

	private static bool IsWindows
	{
		get { return Environment.OSVersion.Platform != PlatformID.Unix && Environment.OSVersion.Platform != PlatformID.MacOSX; }
	}

	public void KillProcessByNameCMD(string imageName)
	{
		foreach (Process process in FindProcesses(imageName))
		{
			try
			{
				process.Kill();
			}
			catch (Exception e)
			{
				ConsoleAnimateText.Instance.LogError("ProcessManager: cannot kill " + imageName + " (" + process.Id + "): " + e.Message);
			}
		}
	}

	/// <summary>
	/// Number of running processes of that image; a running launcher counts itself.
	/// </summary>
	public int CheckInstanceNumberCMD(string imageName)
	{
		return FindProcesses(imageName).Count;
	}

	/// <summary>
	/// Starts svn with its output and errors redirected and no window. The svn log of the previous
	/// run is rotated once, before the first svn process of this run. Without the configured
	/// executable, the name without ".exe" and then "svn" from the path are tried.
	/// </summary>
	public void LaunchSVNProcess(string svnPath, string svnName, string arguments, out Process process, SVNLogReader logReader)
	{
		lock (launchers)
		{
			if (!svnLogInitialized)
			{
				svnLogInitialized = true;
				logReader.InitLog();
			}
		}

		string fileName = Path.Combine(svnPath ?? string.Empty, svnName);
		if (!File.Exists(fileName) && fileName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
		{
			fileName = fileName.Substring(0, fileName.Length - 4);
			if (!File.Exists(fileName))
			{
				fileName = "svn";
			}
		}

		process = new Process();
		process.StartInfo.FileName = fileName;
		process.StartInfo.Arguments = arguments;
		process.StartInfo.UseShellExecute = false;
		process.StartInfo.RedirectStandardOutput = true;
		process.StartInfo.RedirectStandardError = true;
		process.StartInfo.CreateNoWindow = true;
		process.Start();
	}

	public void DeleteFileByCMD(string path)
	{
		File.Delete(path);
	}

	public void MoveFileByCMD(string source, string target)
	{
		if (File.Exists(target))
		{
			File.Delete(target);
		}
		File.Move(source, target);
	}

	/// <summary>
	/// Runs the command through the system shell in that folder; ObtainProcess(command) finds it.
	/// </summary>
	public void ExecuteBatch(string command, string workingDirectory)
	{
		StartInShell(command, workingDirectory, command, "-c " + Quote(command));
	}

	/// <summary>
	/// The latest process started under that name, or null.
	/// </summary>
	public ProcessLauncher ObtainProcess(string name)
	{
		lock (launchers)
		{
			return launchers.LastOrDefault(p => p.isNamed(name));
		}
	}

	/// <summary>
	/// Starts the simulator from the application folder with its configured arguments.
	/// </summary>
	public bool LaunchApplication()
	{
		UpdaterConfiguration configuration = UpdaterConfiguration.Instance;
		string folder = RepositoryStructure.Instance.GetApplicationPath();
		return Start(new ProcessLauncher(configuration.sim_name, configuration.hide_windows, folder,
		                                 Path.Combine(folder, configuration.sim_name), configuration.sim_args));
	}

	/// <summary>
	/// Starts the ScnUpdater.bat copied to the install root, through the system shell.
	/// </summary>
	public void LaunchScnUpdater()
	{
		StartInShell(UpdaterBatchFileName, Directory.GetCurrentDirectory(), UpdaterBatchFileName, UpdaterBatchFileName);
	}

	public void ExecuteRemoteCommand()
	{
		string fileName = FileNames.GetApplicationPath() + RemoteCommandFileName;
		if (!File.Exists(fileName))
		{
			ConsoleAnimateText.Instance.LogWarning("ProcessManager: no remote command " + fileName);
			return;
		}
		if (CheckInstanceNumberCMD(RemoteCommandFileName) == 0)
		{
			Start(new ProcessLauncher(RemoteCommandFileName, true, FileNames.GetApplicationPath(), fileName, string.Empty, true));
		}
	}

	public void KillRemoteCommand()
	{
		KillProcessByNameCMD(RemoteCommandFileName);
	}

	/// <summary>
	/// Runs through the system shell, under name: "cmd /c command" on Windows, "/bin/sh shArguments"
	/// elsewhere.
	/// </summary>
	private void StartInShell(string name, string folder, string command, string shArguments)
	{
		if (IsWindows)
		{
			Start(new ProcessLauncher(name, true, folder, "cmd", "/c " + command, true));
		}
		else
		{
			Start(new ProcessLauncher(name, true, folder, "/bin/sh", shArguments, true));
		}
	}

	private bool Start(ProcessLauncher launcher)
	{
		lock (launchers)
		{
			launchers.Add(launcher);
		}
		return launcher.startProcess();
	}

	/// <summary>
	/// One argument for mono's argument parsing: double quotes, with \ " $ ` escaped.
	/// </summary>
	private static string Quote(string argument)
	{
		return "\"" + argument.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("$", "\\$").Replace("`", "\\`") + "\"";
	}

	private static List<Process> FindProcesses(string imageName)
	{
		string name = imageName.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) ? imageName.Substring(0, imageName.Length - 4) : imageName;
		List<Process> processes = Process.GetProcessesByName(name).ToList();
		if (!IsWindows)
		{
			foreach (Process process in Process.GetProcesses())
			{
				if (!processes.Any(p => p.Id == process.Id) && RunsImage(process.Id, imageName))
				{
					processes.Add(process);
				}
			}
		}
		return processes;
	}

	/// <summary>
	/// Whether the process is mono (or cli) running that image: its first argument that is not an
	/// option names the image.
	/// </summary>
	private static bool RunsImage(int pid, string imageName)
	{
		try
		{
			string[] args = File.ReadAllText("/proc/" + pid + "/cmdline").Split('\0');
			string host = Path.GetFileName(args[0]);
			if (!host.StartsWith("mono") && host != "cli")
			{
				return false;
			}
			string image = args.Skip(1).FirstOrDefault(a => !a.StartsWith("-"));
			return image != null && Path.GetFileName(image).Equals(imageName, StringComparison.OrdinalIgnoreCase);
		}
		catch
		{
			return false;
		}
	}
}
