using System;
using System.Diagnostics;
using System.Collections;
using UnityEngine;

public class ProcessLauncher
{
	private string name;
	private Process process;
	/// <summary>
	/// Captured once from the singleton at construction; every status and error message from this
	/// launcher goes to it.
	/// </summary>
	private ConsoleAnimateText console;

	/// <summary>
	/// Only fills in StartInfo; no process runs until startProcess is called. An empty or null
	/// working_directory leaves the default in place.
	/// </summary>
	public ProcessLauncher (string name, bool hide_windows, string working_directory, string file_name, string arguments = "", bool noprompt = false)
	{
		this.name = name;

		this.process = new Process ();
		this.console = MonoSingleton<ConsoleAnimateText>.Instance;

		if (hide_windows) {
			this.process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
		}
		
		if (noprompt) {
			this.process.StartInfo.CreateNoWindow = true;
		}

		if (!String.IsNullOrEmpty (working_directory)) {
			this.process.StartInfo.WorkingDirectory = working_directory;
		}

		this.process.StartInfo.FileName = file_name;
        this.process.StartInfo.Arguments = arguments;
	}

    /// <summary>
    /// Returns false whenever this launcher has no name, even when name is also null.
    /// </summary>
    public bool isNamed (string name)
    {
		if (this.name != null) {
			return this.name.Equals(name);
		}
		return false;
	}

	/// <summary>
	/// Logs the launch settings to both consoles, then reports success only when Start returns
	/// true; any exception is logged and turned into false.
	/// </summary>
	public bool startProcess ()
	{
		string log = "Working directory: " + this.process.StartInfo.WorkingDirectory + "\n" +
		             "File name: " + this.process.StartInfo.FileName + "\n" +
		             "Arguments: " + this.process.StartInfo.Arguments;
		this.console.Log (log);
		JALTALORDebug.Log (log);

		try {
			if (this.process.Start()) {
				this.console.LogWarning ("Process Launcher startProcess: " + this.name + " launched");
				return true;
			} else {
				this.console.LogError ("Process Launcher startProcess: Error launching " + this.name);
				return false;
			}
		} catch (Exception e) {
			this.console.LogError ("Process Launcher startProcess: Error launching " + this.name + ": " + e);
		}
		return false;
	}

	public bool isRunning ()
	{
		try {
			// HasExited throws when no process has been started, so the catch makes a
			// never-started launcher report false.
			return !this.process.HasExited;
		} catch {
			return false;
		}
	}

	public void killProcess ()
	{	
		try {
			this.process.Kill ();
		} catch (Exception ex) {
			this.console.Log ("Process Launcher KillProcess: " + ex);
			this.console.LogError ("Process Launcher KillProcess: " + ex);
		}
	}
	
	/// <summary>
	/// Meant for a coroutine: yields one frame per check until the process exits.
	/// </summary>
	public IEnumerator waitProcess ()
	{
		while (!this.process.HasExited) {
			yield return null;
		}
	}

	public void waitProcessEnd ()
	{
		this.process.WaitForExit ();
	}

	/// <summary>
	/// Affects only the next call to startProcess.
	/// </summary>
	public void changeWorkingDirectory (string newWorkingDirectory)
	{
		this.process.StartInfo.WorkingDirectory = newWorkingDirectory;
	}
}
