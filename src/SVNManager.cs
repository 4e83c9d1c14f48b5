/*
 * Holds the repository URL, credentials, svn executable location and revision. It exposes one
 * method per svn command, each of which builds the matching SVN subclass with those values and
 * runs it. The command methods other than InfoAsync block until svn finishes and return the
 * collected errors or info. setParameters must come before any command, because it also hands the
 * credentials to SVNCensor and resets the revision to -1, which Switch and Update treat as no
 * --revision. The class also appends to the svn log file and can stop running svn processes.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.IO;

public class SvnData
{
    public int rev;
    public string url = string.Empty;
}

public class SVNManager : MonoSingleton<SVNManager>
{
    private string _URL;
    private int _rev;
    private string _username;
    private string _password;
    private string _svnPath;
    private string _svnName;

    /// <summary>
    /// Values of 0 or below are ignored, so only setParameters can bring back the -1 'no revision'
    /// value.
    /// </summary>
    public void SetRevision(int rev)
    {
        if (rev > 0)
            _rev = rev;
    }

    public void setParameters(string url, string username, string password, string svnPath, string svnExeName)
    {
        _URL = url;
        _username = username;
        _password = password;
        SVNCensor._username = username;
        SVNCensor._password = password;
        _svnPath = svnPath;
        _svnName = svnExeName;
        _rev = -1;
    }
    /// <summary>
    /// The three checkout methods differ only in the depth string passed to CheckOut: immediates,
    /// files, or empty.
    /// </summary>
    public SVNError[] CheckOutNoDepth(string dir, string svnDir = "", string correct_URL = "")
    {
    	CheckOut svnOperation = new CheckOut(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, svnDir, correct_URL, "immediates");
    	return svnOperation.SVNOperation();
    }

    public SVNError[] CheckOutFiles(string dir, string svnDir = "", string correct_URL = "")
    {
        CheckOut svnOperation = new CheckOut(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, svnDir, correct_URL, "files");
        return svnOperation.SVNOperation();
    }
    public SVNError[] CheckOut(string dir, string svnDir = "", string correct_URL = "")
    {
        CheckOut svnOperation = new CheckOut(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, svnDir, correct_URL, string.Empty);
        return svnOperation.SVNOperation();
    }

    public SVNError[] CleanUp(string dir)
    {
        CleanUp svnOperation = new CleanUp(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir);
        return svnOperation.SVNOperation();
    }

    public SVNError[] Relocate(string dir, string svnDir = "", string correct_URL = "", string depth = "")
    {
        // The target is correct_URL when given, otherwise _URL with svnDir appended; for example,
        // _URL 'R/' and svnDir 'trunk' give 'R/trunk'.
        Relocate svnOperation = new Relocate(this, _svnName, _svnPath, _username, _password, _rev, string.IsNullOrEmpty(correct_URL) ? _URL + svnDir : correct_URL, dir);
        return svnOperation.SVNOperation();
    }

    public SVNError[] Switch(string dir, string svnDir = "", string correct_URL = "", bool files=false)
    {
        Switch svnOperation = new Switch(this, _svnName, _svnPath, _username, _password, _rev, string.IsNullOrEmpty(correct_URL) ? _URL + svnDir : correct_URL, dir);
        return svnOperation.SVNOperation();
    }

    public SVNError[] RevertNoDepth(string dir, string depth)
    {
        Revert svnOperation = new Revert(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, depth);
        return svnOperation.SVNOperation();
    }
    /// <summary>
    /// Full-depth revert, equivalent to RevertNoDepth(dir, "infinity").
    /// </summary>
    public SVNError[] Revert(string dir)
    {
        Revert svnOperation = new Revert(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, "infinity");
        
        return svnOperation.SVNOperation();
    }

    /// <summary>
    /// revision is parsed with int.Parse, so non-numeric text throws FormatException before svn
    /// runs, and '-1' makes Update omit --revision. The stored _rev is not used here.
    /// </summary>
    public SVNError[] UpdateDepth(string dir, string revision)
    {
        Update svnOperation = new Update(this, _svnName, _svnPath, _username, _password, int.Parse(revision), _URL, dir, "infinity");
        return svnOperation.SVNOperation();
    }

    public SVNError[] UpdateNoDepth(string dir, string revision, string depth)
    {
        Update svnOperation = new Update(this, _svnName, _svnPath, _username, _password, int.Parse(revision), _URL, dir, depth);
        return svnOperation.SVNOperation();
    }


    public InfoResult LastRepositoryInfo(string URL)
    {
        Info svnOperation = new Info(this, _svnName, _svnPath, _username, _password, _rev, _URL, string.Empty, true);
        svnOperation.SVNOperation();
        return svnOperation.ObtainResult();
    }

    public InfoResult Info(string dir)
    {
        Info svnOperation = new Info(this, _svnName, _svnPath, _username, _password, _rev, _URL, dir, false);
        svnOperation.SVNOperation();
        return svnOperation.ObtainResult();
    }

    public void InfoAsync(RepositoryPath rootpath, Action<InfoResult, RepositoryPath> callback)
    {
        Info svnOperation = new Info(this, _svnName, _svnPath, _username, _password, _rev, _URL, rootpath.absoluteRepositoryPath(), false);
        svnOperation.SVNAsynchronousOperationInfo(rootpath, callback);
    }

    /// <summary>
    /// Deletes the .svn folder of dir recursively when it exists, so IsCheckoutNeeded then reports
    /// true.
    /// </summary>
    public bool RemoveSVN(string dir)
    {
        var dirInfo = new DirectoryInfo(dir + "/.svn");
        if (dirInfo.Exists)
        {
            dirInfo.Delete(true);
        }
        return false;
    }
    /// <summary>
    /// A working copy is recognised only by a .svn folder directly inside dir.
    /// </summary>
    public bool IsCheckoutNeeded(string dir)
    {
        return !Directory.Exists(dir + "/.svn");

    }
    
    /// <summary>
    /// Stops svn processes by image name through ProcessManager; a Launch loop waiting on such a
    /// process then sees it exit and finishes reading.
    /// </summary>
    public void Interrupt()
	{
        ProcessManager.Instance.KillProcessByNameCMD ("svn.exe");
	}
    
    /// <summary>
    /// Appends are serialised with lock(this), forward slashes become backslashes, and failures are
    /// reported on the console instead of thrown.
    /// </summary>
    public void WritteInSVNLOG(string outputLog)
    {
		try
        {
            lock(this)
            {
                File.AppendAllText(UpdaterFileNames.svnlog.Replace("/", "\\"), outputLog + "\n");
            }
		}
		catch( Exception ex )
		{ 
			ConsoleAnimateText.Instance.LogError("SvnManager: Launch error ->" + ex.ToString()); 
		}
	}
}
