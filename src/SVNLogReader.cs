/*
 * Collects and reads the output of svn processes, and rotates the svn log file. SVN.Launch calls
 * readlineSVN while the process runs and readRestSVN once it has exited. Both append raw text to
 * tempSvnLogContents or tempSvnLogErrors and pass each line to ReadLines. ReadLines colours known
 * status lines on the console and hands every line to SVNErrorFactory. readRestSVN also closes the
 * streams and writes the censored output to the svn log through SVNManager, while InitLog shifts
 * older copies of the log.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;

public class SVNLogReader
{
    private SVNErrorFactory errorFactory = new SVNErrorFactory();
    private ConsoleAnimateText console = ConsoleAnimateText.Instance;
    private string _log = UpdaterFileNames.svnlog;
    private string tempSvnLogContents = string.Empty;
    private string tempSvnLogErrors = string.Empty;

    public SVNLogReader()
    {
    }

    /// <summary>
    /// Rotation errors are logged rather than thrown, so a failed reset does not stop the caller.
    /// </summary>
    public void InitLog()
    {
        try
        {
            if (!string.IsNullOrEmpty(_log))
            {
                RemoveOldLog();
            }
        }
        catch (Exception ex)
        {
            SMKDebug.Log("Error at log reset. Dirty log: " + ex, null, SMKDebugTag.DEFAULT, null, false);
        }
    }

    /// <summary>
    /// Shifts the numbered copies up by one, highest first, so no file is overwritten before it has
    /// moved. With _log = svn.log the order is svn4.log to svn5.log, then svn3.log to svn4.log, and
    /// so on down to svn.log to svn1.log. The numbered names are built by removing '.log', so _log
    /// is expected to contain .log.
    /// </summary>
    private void RemoveOldLog()
    {
        string path = Application.dataPath.Replace("/", "\\");
        ConsoleAnimateText cAnim = ConsoleAnimateText.Instance;
        ProcessManager pManager = ProcessManager.Instance;
        FileManagerFacade fileManager = FileManagerFacade.Instance;

        fileManager.DeleteFile(path + "\\old" + _log + "5");
        for (int numBackup = 0; numBackup <= 4; numBackup++)
        {
            string currentFile = _log.Replace(".log", string.Empty) + (4 - numBackup) + ".log";
            string newFile = _log.Replace(".log", string.Empty) + (4 - numBackup + 1) + ".log";
            // Index 0 is the live log itself, which the else branch moves without checking that it
            // exists.
            if (fileManager.existFile(currentFile) && (4 - numBackup) != 0)
            {
                fileManager.MoveFile(currentFile, newFile, false);
            }
            else if ((4 - numBackup) == 0)
            {
                fileManager.MoveFile(_log, newFile, false);
            }
        }

        // Then, through ProcessManager's command-line helpers, an existing 'old' copy under
        // Application.dataPath is deleted and the live log, if still present, is moved there. If
        // either step throws, the live log is deleted instead.
        try
        {
            if (File.Exists(path + "\\old" + _log))
            {
                cAnim.LogSub("SVN: Deleting " + path + "\\old" + _log);
                pManager.DeleteFileByCMD((path + "\\old" + _log).Replace("/", "\\"));
            }

            if (File.Exists(_log))
            {
                cAnim.LogSub("SVN: Moving " + _log);
                cAnim.LogSub("SVN: To " + path + "\\" + _log);
                pManager.MoveFileByCMD(_log.Replace("/", "\\"), (path + "\\old" + _log).Replace("/", "\\"));
            }

        }
        catch (Exception ex)
        {
            cAnim.LogError("SVN Error: cannot move logs to old.");
            cAnim.LogError(ex.ToString());

            try
            {
                pManager.DeleteFileByCMD(_log.Replace("/", "\\"));
            }
            catch (Exception ex2)
            {
                cAnim.LogError(ex2.ToString());
            }
        }
    }

    public void readlineSVN(Process process)
    {
        string outputReadedLog = string.Empty;
        string outputReadedLogErrors = string.Empty;

        // Each stream is read until svn closes it, so standard output is drained while svn writes
        // and the loops end when svn has finished (or was killed).
        while (!process.StandardOutput.EndOfStream)
        {
            outputReadedLog = outputReadedLog + process.StandardOutput.ReadLine() + "\n";
        }
        while (!process.StandardError.EndOfStream)
        {
            outputReadedLogErrors = outputReadedLogErrors + process.StandardError.ReadLine() + "\n";
        }

        if (!string.IsNullOrEmpty(outputReadedLog))
        {
            tempSvnLogContents += outputReadedLog;
        }

        if (!string.IsNullOrEmpty(outputReadedLogErrors))
        {
            tempSvnLogErrors += outputReadedLogErrors;
        }

        // Each read ends in '\n', so the split yields a trailing empty string, and ReadLines does
        // nothing with it.
        string[] svnLines = outputReadedLog.Split(new char[] { '\n' });
        string[] svnLinesErrors = outputReadedLogErrors.Split(new char[] { '\n' });

        ReadLines(svnLines);
        ReadLines(svnLinesErrors);
    }

    /// <summary>
    /// Call only after the process has exited. ReadToEnd picks up anything left, the streams are
    /// closed, and an end marker with the process Id is added to the error text. Only the standard
    /// output text, censored, goes to the svn log, and a write failure is reported on the console.
    /// </summary>
    public void readRestSVN(Process process)
    {
        string outputReadedLog = string.Empty;
        string outputReadedLogErrors = string.Empty;

        outputReadedLog = process.StandardOutput.ReadToEnd();
        outputReadedLogErrors = process.StandardError.ReadToEnd();

        process.StandardOutput.Close();
        process.StandardError.Close();

        string[] svnLines = outputReadedLog.Split(new char[] { '\n' });
        string[] svnLinesErrors = outputReadedLogErrors.Split(new char[] { '\n' });

        if (!string.IsNullOrEmpty(outputReadedLog))
        {
            tempSvnLogContents += outputReadedLog;
        }

        if (!string.IsNullOrEmpty(outputReadedLogErrors))
        {
            tempSvnLogErrors += outputReadedLogErrors;
        }
        ReadLines(svnLines);
        ReadLines(svnLinesErrors);
        tempSvnLogErrors += "Process " + process.Id + " ends.";

        try 
		{ 
			SVNManager.Instance.WritteInSVNLOG (SVNCensor.Censor (tempSvnLogContents) + "\n"); 
		} 
		catch (Exception ex) 
		{ 
			ConsoleAnimateText.Instance.LogError ("SvnLogReader: endReadingTempLog error ->" + ex.ToString ()); 
		}		
    }

    /// <summary>
    /// Lines are classified by their first space-separated word: A, U, G, Restored and Reverted
    /// print as OK, and Skipped prints as an error. Every line, whatever its first word, is also
    /// checked for an error code.
    /// </summary>
    private void ReadLines(string[] lines)
    {
        foreach (string line in lines)
        {
            string[] aux = line.Split(new char[] { ' ' });
            if (aux[0].Equals("A") || aux[0].Equals("U") || aux[0].Equals("G") || aux[0].Equals("Restored"))
            {
                console.LogOk(line);
            }
            if (aux[0].Equals("Reverted"))
            {
                console.LogOk(line);
            }
            if (aux[0].Equals("Skipped"))
            {
                console.LogError(line);
            }
            errorFactory.ReadErrors(line);
        }
    }

    /// <summary>
    /// Returns the output text followed by the error text, including the process end markers.
    /// </summary>
    public string getSVNResultingLog()
    {
        return (tempSvnLogContents + "\n" + tempSvnLogErrors);
    }

    public SVNError[] GetErrors()
    {
        return errorFactory.ObtainErrors();
    }

}
