/*
 * Keeps a set of repository folders that are checked and maintained together against one expected
 * URL and revision. The constructor turns a list of root path strings into RepositoryPath objects,
 * picking the updater or asset-bundle subtype by matching the root string. Each path object gets a
 * reference to this manager and reports problems back by setting its shared flags, which callers
 * later read. The manager also prunes directories outside the tracked roots under the executable
 * and repository roots, and handles the "old" and "temp" staging folders and their checksum file.
 */
using System.Collections.Generic;
using System.Linq;
using System;

public class RepositoryPathManager
{
    private string correct_URL;
    private string correct_revision;
    /// <summary>
    /// Starts true and only becomes false through invalidateTempFolder or a failed CheckTempFolder;
    /// deleteTempfolders removes the temp folder only when this is false or a move error was
    /// reported.
    /// </summary>
    private bool tempfolderisvalid = true;
    private FileManagerFacade filemanager = FileManagerFacade.Instance;

    /// <summary>
    /// Status flags set by their setter methods and read back by the matching getters; no shown
    /// method resets them, so once raised they stay raised for this instance.
    /// </summary>
    private bool changed, checkedURL, goCerberus, checkRevisionError, checkRepositoryError, errormoving, fatalerrormoving, anymoving, launcherinstallation;
    private string repositoryRootPath;
    private string executableRootPath;
    private string oldDirectory, tempDirectory;
    RepositoryPath[] MainList;
    RepositoryStructure repositoryStructure = RepositoryStructure.Instance;
    /// <summary>
    /// Root path strings that define the tracked areas; isObsoleteFile and
    /// deleteObsoleteDirectories read it, so adding entries through JoinPaths widens what is kept.
    /// </summary>
    List<string> rootPaths;
    ConsoleAnimateText console;
    ConsoleRepositoryConfiguration consolerepo;
    CacheCleaner cachecleaner = CacheCleaner.Instance;

    /// <summary>
    /// init sets the flag returned by isInitialized; None yields no paths; otherwise updater
    /// chooses between only the updater path and the general paths plus the bundles path.
    /// </summary>
    public RepositoryPathManager(string URL, string revision, bool updater, bool init, bool None = false)
    {
        List<RepositoryPath> list = new List<RepositoryPath>();
        // The URL is stored after passing through IPTranslator.convertDNSURLtoIPURL, and the
        // converted form is what each path object and AllPathsHaveSameURLRoot compare against.
        correct_URL = IPTranslator.convertDNSURLtoIPURL(URL);
        correct_revision = revision;
        executableRootPath = repositoryStructure.GetRootPath(false, false);
        repositoryRootPath = repositoryStructure.GetRootPath(false, true);
        oldDirectory = executableRootPath + "\\old";
        tempDirectory = executableRootPath + "\\temp";
        console = MonoSingleton<ConsoleAnimateText>.Instance;
        consolerepo = MonoSingleton<ConsoleRepositoryConfiguration>.Instance;

        if (init)
        {
            goCerberus = true;
        }

        if (None)
        {
            rootPaths = new List<string>();
        }
        else
        {
            if (!updater)
            {
                rootPaths = new List<string>(repositoryStructure.GetPaths(true));
                rootPaths.Add(repositoryStructure.GetBundlesPath(true));
            }
            else
            {
                rootPaths = new List<string>();
                rootPaths.Add(repositoryStructure.GetUpdaterPath(true));
            }
        }
        // Removes duplicate roots so the same folder never gets two path objects, for example when
        // the bundles path is also listed among the general paths.
        rootPaths = rootPaths.Distinct().ToList();

        RepositoryPath path;
        foreach (string pathaux in rootPaths)
        {
            // The updater check comes first, so a root equal to both the updater and bundles path
            // becomes an UpdaterRepositoryPath.
            if (repositoryStructure.GetUpdaterPath(true).Equals(pathaux))
            {
                path = new UpdaterRepositoryPath(pathaux, this, correct_URL, correct_revision, oldDirectory, tempDirectory);
            }
            else if (repositoryStructure.GetBundlesPath(true).Equals(pathaux))
            {
                path = new AssetBundleRepositoryPath(pathaux, this, correct_URL, correct_revision, oldDirectory, tempDirectory);
                console.Log("RepositoryPathManager: AssetBundleRepository Added.");
            }
            else
            {
                path = new RepositoryPath(pathaux, this, correct_URL, correct_revision, oldDirectory, tempDirectory);
            }
            list.Add(path);
        }
        MainList = list.ToArray();
    }

    /// <summary>
    /// Replaces the expected URL and revision, pushes both to every path and has each path re-check
    /// itself; it also clears the flag that isInitialized returns.
    /// </summary>
    public void SetAndCheckURLAndRevision(string correctURL, string correctRevision)
    {
        correct_URL = IPTranslator.convertDNSURLtoIPURL(correctURL);
        correct_revision = correctRevision;
        goCerberus = false;
        // The log prints the URL as passed in, not the converted value stored in correct_URL.
        console.Log("RepositoryPathManager: SetAndCheckURLAndRevision -- " + correctURL+" -- "+correctRevision+"  -- starts -- NoCerberus: "+!Cerberus.isReady);
        for (int i = 0; i < MainList.Length; i++)
        {
            console.Log("RepositoryPathManager: SetAndCheckURLAndRevision -- path "+ i+" of " +MainList.Length);
            MainList[i].setcorrectURL(correct_URL);
            MainList[i].setcorrectrevision(correct_revision);
            MainList[i].checkerror();
        }
        console.Log("RepositoryPathManager: SetAndCheckURLAndRevision -- ends");
    }


    public bool isInitialized()
    {
        return goCerberus;
    }

    public string getRepositoryRootPath()
    {
        return repositoryRootPath;
    }

    public string getExecutableRootPath()
    {
        return executableRootPath;
    }

    /// <summary>
    /// Returns a new list, so adding or removing items in it leaves MainList unchanged; use
    /// eraseItem or JoinPaths for that.
    /// </summary>
    public List<RepositoryPath> getlist()
    {
        return MainList.ToList();
    }

    public string getRevision()
    {
        return correct_revision;
    }

    public string getURL()
    {
        return correct_URL;
    }

    /// <summary>
    /// Only the path objects receive the revision; correct_revision is left as is, so getRevision
    /// still returns the earlier value.
    /// </summary>
    public void setCorrectRevision(string revision)
    {
        foreach (RepositoryPath path in MainList)
        {
            path.setcorrectrevision(revision);
        }
    }


    public void setRevisionError()
    {
        checkRevisionError = true;
    }

    public RepositoryPath[] GetPathsWithWrongRevision()
    {
        return MainList.Where(p => p.isCheckRevisionError()).ToArray();

    }
    public RepositoryPath[] GetPathsWithWrongURL()
    {
        return MainList.Where(p => p.isCheckRepositoryError()).ToArray();

    }
    /// <summary>
    /// Returns null, not an empty array, when no required version ID is set, so callers must check
    /// for null.
    /// </summary>
    public RepositoryPath[] GetPathsWithWrongSMKVersion()
    {
        if (!string.IsNullOrEmpty(Cerberus.GetRequiredVersionID()))
        {
            return MainList.Where(p => !p.CorrectSMKVersionFile()).ToArray();
        }
        return null;
    }
    public void setRepositoryError()
    {
        checkRepositoryError = true;
    }

    /// <summary>
    /// Logs the error on every call while the flag is set, including the call made inside
    /// iscoherent.
    /// </summary>
    public bool isCheckRevisionError()
    {
        if (checkRevisionError)
        {
            console.LogError(">>>> ERROR: At least one path hasn't its current revision set correctly.");
        }
        return checkRevisionError;
    }

    public bool isCheckRepositoryError()
    {
        if (checkRepositoryError)
        {
            console.LogError(">>>> ERROR: At least one path has an error.");
        }
        return checkRepositoryError;
    }
    /// <summary>
    /// An empty rev or "-1" means no fixed revision: the first path whose revision is read becomes
    /// the reference. For example, with paths at "120", "120" and "121", the reference is "120" and
    /// the third path fails, is logged to both consoles and stops the loop. An empty path list
    /// returns true.
    /// </summary>
    public bool AllPathsHaveSameRevision(string rev = "")
    {
        string revision = rev;
        if (revision.Equals("-1"))
        {
            revision = string.Empty;
        }
        foreach (RepositoryPath path in MainList)
        {
            try
            {
                if (string.IsNullOrEmpty(revision))
                {
                    revision = path.getrevision();
                }
            }
            catch
            {
                revision = path.getrevision();
            }

            if (!path.isRevision(revision))
            {
                console.LogError(">>>> ERROR: Path " + path.getpath() + " hasn't the same Revision. Revision: " + revision + ".Path Revision: " + path.getrevision() + ".");
                consolerepo.Log(">>>> ERROR: Path " + path.getpath() + " hasn't the same Revision. Revision: " + revision + ".Path Revision: " + path.getrevision() + ".");
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each path must contain the converted URL; the first path that does not is logged and ends
    /// the check with false.
    /// </summary>
    public bool AllPathsHaveSameURLRoot()
    {
        foreach (RepositoryPath path in MainList)
        {
            if (!path.containsURL(correct_URL))
            {
                console.LogError(">>>> ERROR: Each Path hasn't the same URL root. Path: " + path + " does not contain correctURL: " + correct_URL + " - Its URL is: " + path.getURL());
                consolerepo.Log(">>>> ERROR: Each Path hasn't the same URL root. Path: " + path + " does not contain correctURL: " + correct_URL + " - Its URL is: " + path.getURL());
                return false;
            }
        }
        return true;
    }

    public bool AllPathsHaveCorrectSMKVersionFile()
    {
        foreach (RepositoryPath path in MainList)
        {
            if (!path.CorrectSMKVersionFile())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// nomatterswichrevision ignores the manager's revision-error flag, but isCheckRevisionError is
    /// still called first and still logs. The version-file check only runs when a required version
    /// ID is set. The &amp;&amp; chain stops at the first false result, so later checks and their
    /// logging are skipped once the revision check fails.
    /// </summary>
    public bool iscoherent(bool nomatterswichrevision = false, string revision = "")
    {
        bool correctSMK = true;
        bool check = isCheckRevisionError();
        if (nomatterswichrevision)
        {
            check = false;
        }
        if (!string.IsNullOrEmpty(Cerberus.GetRequiredVersionID()))
        {
            correctSMK = AllPathsHaveCorrectSMKVersionFile();
        }
        return AllPathsHaveSameRevision(revision) && AllPathsHaveSameURLRoot() && !check && !isCheckRepositoryError() && correctSMK;

    }

    /// <summary>
    /// Returns false as soon as any path accepts a directory move, and true otherwise, including
    /// when there are no paths.
    /// </summary>
    public bool isCoherentInstallation()
    {
        bool coherentinstallation = true;
        foreach (RepositoryPath path in MainList)
        {
            if (path.acceptMoveDirectory())
            {
                coherentinstallation = false;
                break;
            }
        }
        return coherentinstallation;

    }

    public void SetCheckedURL()
    {
        checkedURL = true;
    }

    public bool isCheckedURL()
    {
        return checkedURL;
    }

    public void setAnyMoving()
    {
        anymoving = true;
    }

    public bool hasToMove()
    {
        return anymoving;
    }

    /// <summary>
    /// List.Remove drops only the first matching entry, and an item not in the array leaves
    /// MainList unchanged.
    /// </summary>
    public void eraseItem(RepositoryPath path)
    {
        List<RepositoryPath> listaux = MainList.ToList();
        listaux.Remove(path);
        MainList = listaux.ToArray();
    }

    public void thereIsAnErrorMoving()
    {
        errormoving = true;
    }

    public bool IsThereAnErrorMoving()
    {
        return errormoving;
    }

    public void thereIsAFatalErrorMoving()
    {
        fatalerrormoving = true;
    }

    public bool IsThereAFatalErrorMoving()
    {
        return fatalerrormoving;
    }

    public void setChangedRepository()
    {
        changed = true;
    }

    public bool isChangedRepository()
    {
        return changed;
    }

    public void SetInstallLauncher()
    {
        launcherinstallation = true;
    }

    public bool IsLauncherInstallationNeeded()
    {
        return launcherinstallation;
    }

    /// <summary>
    /// An attempt to delete the old folder is always made. The temp folder and the checksum file
    /// are deleted only when the temp folder was marked invalid or a move error was reported. The
    /// two results map to the enum, and the default value is returned when neither deletion
    /// succeeded.
    /// </summary>
    public deleteTempFolderResult deleteTempfolders()
    {
        bool deleteoldfolder = filemanager.DeleteDirectory(oldDirectory);
        bool deletetempfolder;
        if (!tempfolderisvalid || IsThereAnErrorMoving())
        {
            deletetempfolder = filemanager.DeleteDirectory(tempDirectory);
            filemanager.deleteCheckSumFile();
        }
        else
        {
            deletetempfolder = false;
        }


        if (deleteoldfolder && deletetempfolder)
        {
            return deleteTempFolderResult.oldandtempDirectoryDeleted;
        }
        if (deleteoldfolder)
        {
            return deleteTempFolderResult.oldDirectoryDeleted;
        }
        if (deletetempfolder)
        {
            return deleteTempFolderResult.tempDirectoryDeleted;
        }
        return default(deleteTempFolderResult);

    }

    public void ClearWorkingCopy()
    {
        foreach (RepositoryPath repositorypath in MainList)
        {
            repositorypath.clearWorkingCopy();
        }

    }

    /// <summary>
    /// Walks each top-level subdirectory of the repository root with addpath set, so obsolete
    /// folders are only queued in the cache cleaner, not deleted; the queue is cleared first so
    /// earlier entries do not carry over.
    /// </summary>
    private void deleteObsoleteRepositoryInstallation()
    {
        string[] subdirs = filemanager.ObtainSubDirectories(repositoryRootPath);
        cachecleaner.clearfilestodelete();
        foreach (string subdir in subdirs)
        {
            deleteObsoleteDirectoriesExeRec(subdir, repositoryRootPath, true);
        }
    }


    /// <summary>
    /// Files lying directly in the repository root are deleted, then every root except the bundles
    /// root is pruned under both the executable root and the repository root, with direct deletion.
    /// The cache cleaner then handles the paths queued earlier by checkInstallation.
    /// </summary>
    public void deleteObsoleteDirectories()
    {
        filemanager.deleteFilesInaDirectory(repositoryRootPath, "");
        foreach (string path in rootPaths)
        {
            if (repositoryStructure.GetBundlesPath(true).Equals(path))
            {
                continue;
            }
            console.Log("RepositoryPathManager: deleteObsoleteDirectories path: "+path);
            deleteObsoleteDirectoriesExeRec(executableRootPath + path, executableRootPath);
            deleteObsoleteDirectoriesExeRec(repositoryRootPath + path, repositoryRootPath);

        }
        cachecleaner.deleteObsoletePaths();
    }

    /// <summary>
    /// An obsolete folder is queued or deleted. A folder at or under a tracked root is kept and not
    /// descended into. A folder above a tracked root has its own files deleted and its subfolders
    /// checked recursively. The bundles folder is the exception: its files are kept and its ".svn"
    /// subfolders are skipped. Any exception ends that branch without a message.
    /// </summary>
    public void deleteObsoleteDirectoriesExeRec(string path, string root, bool addpath = false)
    {
        ObsoleteResult result = isObsoleteFile(path, root);
        if (result == ObsoleteResult.isObsolete)
        {
            if (addpath)
            {
                console.LogWarning(">>>> Adding obsolete directory " + path + " to the cleaner.");
                cachecleaner.addObsoletePath(path);
            }
            else
            {
                console.LogWarning(">>>> Deleting obsolete directory " + path + ".");
                filemanager.DeleteDirectory(path);
            }
        }
        else if (result != ObsoleteResult.rootBelongsToPath)
        {
            try
            {
                // Both forms of the bundles path and the current path are lower-cased, with
                // backslashes, so slash style and letter case do not affect the match.
                string bundlePath = repositoryStructure.GetBundlesPath(false, true).Replace("/", "\\").ToLower();
                string bundlePath2 = repositoryStructure.GetBundlesPath(false).Replace("/", "\\").ToLower();
                string currentPath = path.Replace("/", "\\").ToLower();
                console.Log("deleteObsoleteDirectoriesExeRec: bundlepath is " + bundlePath + ". pathaux is: " + currentPath);
                if (!bundlePath.Equals(currentPath) && !bundlePath2.Equals(currentPath))
                 {
                     console.Log("RepositoryPathManager: Deleting files at path: " + path);
                     filemanager.deleteFilesInaDirectory(path, "");
                     string[] subdirs = filemanager.ObtainSubDirectories(path);
                     foreach (string subdir in subdirs)
                     {
                         deleteObsoleteDirectoriesExeRec(subdir, root, addpath);
                     }
                 }
                 else
                 {
                     string[] subdirs = filemanager.ObtainSubDirectories(path);
                     foreach (string subdir in subdirs)
                     {
                         if (subdir.ToLower().Contains(".svn"))
                         {
                             continue;
                         }
                         console.Log("RepositoryPathManager: Checking AssetBundle path: " + subdir);
                         deleteObsoleteDirectoriesExeRec(subdir, root, addpath);
                     }
                 }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// rootBelongsToPath means the path equals a tracked root or lies inside one, and it ends the
    /// search. pathBelongsToRoot means the path is an ancestor of a tracked root, and the search
    /// continues. If no root matches either way, the result stays isObsolete. The bundles root is
    /// never used here.
    /// </summary>
    public ObsoleteResult isObsoleteFile(string path, string root)
    {
        console.Log("isBosolete: start " + path);
        ObsoleteResult s = ObsoleteResult.isObsolete;
        foreach (string Pathelem in rootPaths)
        {
            if (Pathelem.Equals(repositoryStructure.GetBundlesPath(true)))
            {
                continue;
            }
            if (pathBelongsToPath(root + Pathelem, path))
            {
                s = ObsoleteResult.rootBelongsToPath;
                break;
            }
            if (pathBelongsToPath(path, root + Pathelem))
            {
                s = ObsoleteResult.pathBelongsToRoot;
            }
        }
        console.Log("isBosolete: " + s + " " + path);
        return s;
    }

    /// <summary>
    /// Returns the index of the n-th occurrence of t, or -1 if there are fewer than n; n of zero or
    /// less always gives -1.
    /// </summary>
    private int GetNthIndex(string s, char t, int n)
    {
        int count = 0;
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == t)
            {
                count++;
                if (count == n)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// True when path2 is path1 or lies below it, compared component-wise after turning slashes
    /// into backslashes. Example: for "C:\app\data" and "C:\app\data\x", lastindex is 7, and the
    /// text from 7 up to the third backslash is "data", which equals the last component, so the
    /// result is true. For "C:\app\database" the substring check passes, but the tail "database"
    /// differs from "data", so the result is false. String.Contains is case-sensitive.
    /// </summary>
    private bool pathBelongsToPath(string path1, string path2)
    {
        string pathaux1 = path1.Replace("/", "\\");
        pathaux1 = pathaux1.Replace("\\\\", "\\");
        string pathaux2 = path2.Replace("/", "\\");
        pathaux2 = pathaux2.Replace("\\\\", "\\");
        int lastindex = pathaux1.LastIndexOf("\\") + 1;

        if (pathaux2.Contains(pathaux1))
        {
            string nameofdir = pathaux1.Substring(lastindex);
            string stringaux;
            // When path2 is deeper, only its component at the same depth as path1's last component
            // is taken; otherwise the rest of path2 after lastindex is compared.
            if (pathaux1.Count(t => t.ToString() == "\\") < pathaux2.Count(t => t.ToString() == "\\"))
            {
                stringaux = pathaux2.Substring(lastindex, GetNthIndex(pathaux2, '\\', pathaux1.Count(t => t.ToString() == "\\") + 1) - lastindex);
            }
            else
            {
                 stringaux = pathaux2.Substring(lastindex);
            }
            
            return nameofdir.Equals(stringaux);
        }
        return false;

    }

    public void deleteConflicts()
    {
        foreach (RepositoryPath repositorypath in MainList)
        {
            repositorypath.deleteConflicts();
        }

    }

    /// <summary>
    /// Every path is checked even after one fails, so each path's checkInstallation side effects
    /// happen; obsolete repository folders are then queued for the cache cleaner.
    /// </summary>
    public bool checkInstallation()
    {
        bool correct = true;
        foreach (RepositoryPath repositorypath in MainList)
        {
            if (!repositorypath.checkInstallation())
            {
                correct = false;
            }
        }
        deleteObsoleteRepositoryInstallation();
        return correct;

    }

    /// <summary>
    /// Entries are appended as they are, with no Distinct and no subtype selection; the added root
    /// strings take part in the next obsolete-directory scan.
    /// </summary>
    public void JoinPaths(List<RepositoryPath> pathlist, List<string> files)
    {
        List<RepositoryPath> listaux = MainList.ToList();
        listaux.AddRange(pathlist);
        rootPaths.AddRange(files);
        MainList = listaux.ToArray();
    }



    /// <summary>
    /// Returns the live list, so changes made by the caller change what this manager treats as
    /// tracked roots.
    /// </summary>
    public List<string> getPaths()
    {
        return rootPaths;
    }

    public void invalidateTempFolder()
    {
        tempfolderisvalid = false;
    }

    public bool isTempFolderValid()
    {
        return tempfolderisvalid;
    }

    /// <summary>
    /// The checksum file is looked up as "CheckSumTempFile" directly in the executable root, after
    /// slashes are normalized to backslashes.
    /// </summary>
    public bool existChecksum()
    {
        return filemanager.existFile( executableRootPath.Replace("/", "\\") + "\\CheckSumTempFile");
    }

    /// <summary>
    /// Compares the temp folder against the stored checksum. On a mismatch it marks the folder
    /// invalid before calling deleteTempfolders, and that order is what makes the temp folder and
    /// checksum file get deleted.
    /// </summary>
    public void CheckTempFolder()
    {
        bool isvalid = false;
        console.LogWarning("RepositoryPathManager: chekSum operation, this can take a while...");
        isvalid = filemanager.compareCheckSum(tempDirectory);
        console.LogWarning("RepositoryPathManager: chekSum operation, Finished!");
        tempfolderisvalid = isvalid;
        if (!tempfolderisvalid)
        {
            deleteTempfolders();
        }
    }


    /// <summary>
    /// Skipped when a move error was reported, because deleteTempfolders will then remove the temp
    /// folder; a failed creation is only logged.
    /// </summary>
    public void CreateCheckSumTempFile()
    {
        if (!IsThereAnErrorMoving())
        {
            bool isgenerated = false;
            console.LogWarning("RepositoryPathManager: Creating chekSum file, this can take a while...");
            isgenerated = filemanager.createCheckSumFile(executableRootPath, tempDirectory);
            console.LogWarning("RepositoryPathManager: Creating chekSum finished!");
            if (isgenerated)
            {
                console.LogOk("RepositoryPathManager: chekSum file created succesfully!");
            }
            else
            {
                console.LogError("RepositoryPathManager: chekSum file creation error.");
            }
        }
    }

    /// <summary>
    /// Only runs when the checksum file exists; paths are tried in order, and the first one that
    /// reads a temp version ends the loop.
    /// </summary>
    public void TryToReadNewVersion()
    {
        if (existChecksum())
        {
            console.Log("RepositoryPathManager: trying to read new version");
            foreach (RepositoryPath path in MainList)
            {
                if (path.TryReadVersionTemp())
                {
                    break;
                }
            }
        }
    }

}
