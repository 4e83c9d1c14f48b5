/*
 * Runs one svn command-line operation per object. Each subclass builds the argument string in
 * SVNAction. The base makes sure the working directory exists, starts the svn executable through
 * ProcessManager, feeds its output into logReader until it exits, and returns the errors logReader
 * collected. SVNOperation blocks the caller, while SVNAsynchronousOperation runs the same steps as
 * a coroutine on the SVNManager and passes the errors to a callback. logReader belongs to the
 * instance, so errors pile up across repeated launches of the same object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;

public abstract class SVN
{
    protected SVNManager _manager;
    protected string _svnName;
    protected string _svnPath;
    protected string _username;
    protected string _password;
    protected string _directory;
    protected int _rev;
    protected string _URL;
    protected SVNLogReader logReader = new SVNLogReader();

    public SVN(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory)
    {
        _manager = manager;
        _svnName = svnName;
        _svnPath = svnPath;
        _username = username;
        _password = password;
        _directory = directory;
        _rev = rev;
        _URL = URL;

    }
    public virtual SVNError[] SVNOperation()
    {
        FileManagerFacade fileManager = FileManagerFacade.Instance;
        if (!fileManager.existDirectory(_directory))
        {
            fileManager.CreateDirectory(_directory);
        }
        return Launch(SVNAction());
    }

    public virtual void SVNAsynchronousOperation(Action<SVNError[]> callback)
    {
        FileManagerFacade fileManager = FileManagerFacade.Instance;

        if (!fileManager.existDirectory(_directory))
        {
            fileManager.CreateDirectory(_directory);
        }
        _manager.StartCoroutine(LaunchAsynchronous(SVNAction(), callback));
    }

    /// <summary>
    /// The order matters: read while the process runs, wait for exit, read and close whatever is
    /// left, and only then Dispose, because readRestSVN still uses the process Id.
    /// </summary>
    protected SVNError[] Launch(string svn_args)
    {
        Process process;
        LaunchExecutable(svn_args, out process, logReader);

        while (!process.HasExited)
        {
            logReader.readlineSVN(process);
        }

        process.WaitForExit();

        logReader.readRestSVN(process);
        process.Dispose();

        return GetErrors();
    }

    public IEnumerator LaunchAsynchronous(string svn_args, Action<SVNError[]> callback)
    {
        Process process;
        LaunchExecutable(svn_args, out process, logReader);

        while (!process.HasExited)
        {
            logReader.readlineSVN(process);
            // Yields a frame between reads so the loop runs inside Unity's update cycle instead of
            // spinning.
            yield return null;
        }

        process.WaitForExit();

        logReader.readRestSVN(process);
        process.Dispose();

        callback.Invoke(GetErrors());
    }

    public SVNError[] GetErrors()
    {
        return logReader.GetErrors();
    }

    protected void LaunchExecutable(string svn_args, out Process process, SVNLogReader logReader)
    {
        ProcessManager processManager = ProcessManager.Instance;

        // svn_args carries the username and password, so this text goes through SVNCensor.Censor
        // before it is written to the svn log.
        string displayText = SVNCensor.Censor("Working directory: " + _svnPath + "\\" + _svnName + "\n\nArguments: " + svn_args);

        _manager.WritteInSVNLOG(displayText);

        processManager.LaunchSVNProcess(_svnPath, _svnName, svn_args, out process, logReader);
    }

    /// <summary>
    /// Quotes one argument for a Windows command line. Backslashes before a double quote are
    /// doubled and the quote is escaped, and trailing backslashes are doubled so they cannot escape
    /// the closing quote. Examples: a"b becomes "a\"b", C:\dir\ becomes "C:\dir\\", and null
    /// becomes "".
    /// </summary>
    protected static string QuoteArgument(string value)
    {
        string escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
        escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
        return "\"" + escaped + "\"";
    }

    /// <summary>
    /// Returns the complete argument string for this operation, credentials included.
    /// </summary>
    protected abstract string SVNAction();
}
