/*
 * Checks one folder of an SVN working copy against its expected URL, revision and error state, and
 * installs that folder into the executable tree. The comparisons run in the lock-guarded setters.
 * A mismatch raises a flag on this object and also reports to the shared RepositoryPathManager.
 * Installation runs in order: acceptMoveDirectory decides whether to move, moveDirectoryWithoutSVN
 * parks the folder content (without .svn) in the temp root, moveDirectoryTemp swaps the installed
 * folder out to the old root and the temp copy in, and deleteOld removes the old copy.
 * recoverOldDirectories undoes a failed swap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class RepositoryPath{
	protected string path;
	protected string URL;
	protected string correctURL;
	protected string revision;
	/// <summary>
	/// The value "-1" means any revision is accepted by setrevision, and the reported revision is
	/// then compared against currentrevision instead.
	/// </summary>
	protected string correctrevision;
	protected string currentrevision;
	/// <summary>
	/// Both error flags are only ever set to true in this class; nothing here clears them once a
	/// check has failed.
	/// </summary>
	protected bool checkRevisionError;
	protected bool checkRepositoryError;
	protected string error;
	protected RepositoryPathManager manager;
	protected ConsoleRepositoryConfiguration repoConfig;
	protected bool moving;
	/// <summary>
	/// Set only when recoverOldDirectories fails to restore the previous installation.
	/// </summary>
	protected bool fatalError;
    /// <summary>
    /// Starts true and is cleared only by seterror or checkerror for the one error code they single
    /// out.
    /// </summary>
    protected bool isInRepository = true;
	public List<string> parentPaths;
	/// <summary>
	/// svnFolder and targetSvnFolder hold the same path; tempSvnFolder is a sibling
	/// "&lt;folder&gt;_svn" where .svn is parked while the folder itself is moved.
	/// </summary>
	protected string svnFolder;
    protected string tempSvnFolder;
    protected string targetSvnFolder;
    /// <summary>
    /// Roots for the backup of the installed folder and for the staged copy; the relative path is
    /// appended to each, as in oldDirectory + path.
    /// </summary>
    protected string oldDirectory;
    protected string tempDirectory;
    protected ConsoleAnimateText console;
    protected FileManagerFacade filemanager = FileManagerFacade.Instance;
    /// <summary>
    /// Name of a list file inside the staged copy; each line names a file to carry over from the
    /// previous installation.
    /// </summary>
    protected string LocalFiles = "LocalFiles.info";

	/// <summary>
	/// manager must be assigned first, because absoluteRepositoryPath reads the repository root
	/// from it when the folders are created and the .svn paths are built.
	/// </summary>
	public RepositoryPath(string path, RepositoryPathManager mana, string correct_URL, string correct_revision, string old, string temp){
		this.manager = mana;
		this.path = path;
		this.parentPaths = filemanager.AddIntermediateRepositoryPaths(path, string.Empty);
		filemanager.createintermediatefolders (this.absoluteRepositoryPath());
		svnFolder = absoluteRepositoryPath() + "/.svn";
		tempSvnFolder = absoluteRepositoryPath() + "_svn";
		targetSvnFolder = absoluteRepositoryPath() + "/.svn";
		oldDirectory = old;
		tempDirectory = temp;
		console = ConsoleAnimateText.Instance;
		repoConfig = ConsoleRepositoryConfiguration.Instance;
		// An empty expected revision or URL leaves the field null, so the matching setter returns
		// early and reports nothing.
		if (!string.IsNullOrEmpty(correct_revision)){
			correctrevision = correct_revision;
		}
		if (!string.IsNullOrEmpty(correct_URL)){
			correctURL = correct_URL + path;
		}
    }

	public string getpath(){
		return path;
	}

	public void setpath(string path){
		this.path = path;
	}

	public String getURL(){
		return URL;
	}

	/// <summary>
	/// The URL is stored in the IP form from IPTranslator, so the comparison with the expected URL
	/// is made on that form. With no expected URL nothing is checked. A mismatch sets
	/// checkRevisionError here, but reports setRepositoryError to the manager.
	/// </summary>
	public void setURL(string URL){
		lock (this) {
			this.URL = IPTranslator.convertDNSURLtoIPURL (URL);
			if (string.IsNullOrEmpty (correctURL)) {
				return; 
			}
			if (string.IsNullOrEmpty (this.URL)) {
				console.LogWarning ("Warning: " + path + ": Revision: " + revision + ". Wrong URL '" + this.URL + "'");
				repoConfig.Log (path + ": Revision: " + revision + ". Wrong URL '" + this.URL + "'");
				checkRevisionError = true;
				manager.setRepositoryError ();
			}
			// The expected URL is the receiver, so a null converted URL is reported here too.
			if (!string.IsNullOrEmpty (correctURL) && !correctURL.Equals (this.URL)) {
				console.LogWarning ("Warning: " + path + ": Wrong URL '" + this.URL + "' correct URL:'" + correctURL + "'");
				repoConfig.Log (path + ": Wrong URL '" + this.URL + "' correct URL:'" + correctURL + "'");
				checkRevisionError = true;
				manager.setRepositoryError ();
			}
		}
	}

	/// <summary>
	/// Falls back to the reported URL when no expected one is known, so callers get some URL in
	/// either case.
	/// </summary>
	public String getcorrectURL(){
		if (!string.IsNullOrEmpty (correctURL)){
			return correctURL;
		}
		return URL;
	}	

	/// <summary>
	/// Appends path like the constructor does. It checks only when a URL has already been reported,
	/// so the comparison happens once, whichever of setURL or setcorrectURL runs second.
	/// </summary>
	public void setcorrectURL(string correctURL){
		lock (this) {
			this.correctURL = correctURL + path;
			if (string.IsNullOrEmpty (URL)) {
				return;
			}
			if (string.IsNullOrEmpty (URL)) {
				console.LogWarning ("Warning: " + path + ": Revision: " + revision + ". Wrong URL '" + URL + "'");
				repoConfig.Log (path + ": Revision: " + revision + ". Wrong URL '" + URL + "'");
				checkRepositoryError = true;
				manager.setRepositoryError ();
			}
			if (!string.IsNullOrEmpty (URL) && !string.IsNullOrEmpty(this.correctURL) && !URL.Equals (this.correctURL)) {
				console.LogWarning ("Warning: " + path + ": Wrong URL '" + URL + "' correct URL:'" + this.correctURL + "'");
				repoConfig.Log (path + ": Wrong URL '" + URL + "' correct URL:'" + this.correctURL + "'");
				checkRepositoryError = true;
				manager.setRepositoryError ();
			}
		}
	}

	public String getrevision(){
		return revision;
	}

	/// <summary>
	/// Example: expected "120" and reported "118" log a warning and raise the revision error;
	/// expected "-1" lets any non-empty revision pass here; with no expected revision nothing is
	/// checked.
	/// </summary>
	public void setrevision(string revision){
		lock (this) {
			this.revision = revision;
			if (string.IsNullOrEmpty (correctrevision)) {
				return;
			}
			if (string.IsNullOrEmpty (revision)) {
				console.LogWarning ("Warning: " + path + ": Wrong revision '" + revision + "'");
				repoConfig.Log (path + ": Wrong revision '" + revision + "'");
				checkRevisionError = true;
				manager.setRevisionError ();
			} else if (!string.IsNullOrEmpty (correctrevision) && !revision.Equals (correctrevision) && !(correctrevision.Equals ("-1"))) {
				console.LogWarning ("Warning: " + path + ": Wrong revision '" + revision + "' correct revision:'" + correctrevision + "'");
				repoConfig.Log (path + ": Wrong revision '" + revision + "' correct revision:'" + correctrevision + "'");
				checkRevisionError = true;
				manager.setRevisionError ();
			}	
       	}
	}

	public String getcorrectrevision(){
		return correctrevision;
	}

	/// <summary>
	/// As with the URL pair, the check runs only once a revision has been reported. With "-1" the
	/// revision is instead compared against currentrevision when that is known, e.g. revision "118"
	/// and current "120" raise the revision error.
	/// </summary>
	public void setcorrectrevision(string correctrevision){
		lock (this) {
			this.correctrevision = correctrevision;
			if (string.IsNullOrEmpty (revision)) {
				return;
			}
			if (string.IsNullOrEmpty (revision)) {
				console.LogWarning ("Warning: " + path + ": Wrong revision '" + revision + "'");
				repoConfig.Log (path + ": Wrong revision '" + revision + "'");
				checkRevisionError = true;
				manager.setRevisionError ();
			}
			if (!string.IsNullOrEmpty (revision) && !string.IsNullOrEmpty (correctrevision)) {
				if (!revision.Equals (correctrevision) && !(correctrevision.Equals ("-1"))) {
					console.LogWarning ("Warning: " + path + ": Wrong revision '" + revision + "' correct revision:'" + this.correctrevision + "'");
					repoConfig.Log (path + ": Wrong revision '" + revision + "' correct revision:'" + this.correctrevision + "'");
					checkRevisionError = true;
					manager.setRevisionError ();
				}
				if (correctrevision.Equals ("-1") && !string.IsNullOrEmpty (currentrevision) && !(currentrevision.Equals (revision))) {
					console.LogWarning ("Warning: " + path + ": Wrong revision '" + revision + "' current revision:'" + currentrevision + "'");
					repoConfig.Log (path + ": Wrong revision '" + revision + "' current revision:'" + currentrevision + "'");
					checkRevisionError = true;
					manager.setRevisionError ();
				}
			}	
		}
	}

	public String getcurrentrevision(){
		return currentrevision;
	}

	/// <summary>
	/// The value is stored only when the expected revision is "-1" and the argument is non-empty,
	/// so with a fixed expected revision getcurrentrevision stays null. revision is dereferenced
	/// here, so setrevision must already have run.
	/// </summary>
	public void setcurrentrevision(string currentrevision){
		lock (this) {
			if (!string.IsNullOrEmpty (correctrevision) && correctrevision.Equals ("-1") && !string.IsNullOrEmpty (currentrevision)) {
				this.currentrevision = currentrevision;
				console.Log ("RepositoryPath: " + path + " CurrentRepoRevision " + currentrevision); 
				if (!revision.Equals (currentrevision)) {
					console.LogSub (path + ": Revision '" + revision + "', Current Revision:'" + currentrevision + "'");
					repoConfig.Log (path + ": Revision '" + revision + "', Current Revision:'" + currentrevision + "'");
					checkRevisionError = true;
					manager.setRevisionError ();
				}
			}
		}
	}

	/// <summary>
	/// A fixed expected revision always counts as up to date. With "-1" or none, the two revisions
	/// are compared as integers, so "0120" and "120" match. A missing value gives false, and
	/// non-numeric text throws and is caught as false.
	/// </summary>
	public bool CurrentRevisionIsLastRevision(){
		try {
			console.Log ("IsHigherThanLatestRevision " + path + " currentrevision: " + currentrevision + " correctrevision: " + correctrevision + " revision: " + revision);
			if (!string.IsNullOrEmpty (correctrevision) && !(correctrevision.Equals ("-1"))) {
				return true;
			}
			if (!string.IsNullOrEmpty (currentrevision) && !string.IsNullOrEmpty (revision)) {
				return int.Parse (currentrevision) == int.Parse (revision);
			}
			return false;
		} catch (Exception e) {
			console.LogError (e.ToString ());
			return false;
		}
	}

	public string geterror(){
		return error;		
	}

	/// <summary>
	/// Storing null or empty just clears the error silently. Any other value is logged and raises
	/// the repository error on this object and on the manager; the one code tested below also marks
	/// the folder as outside the repository.
	/// </summary>
	public void seterror(string error){
		lock (this) {
			this.error = error;
			if (!string.IsNullOrEmpty (error)) {
				console.LogWarning ("Warning: " + path + ": error '" + error + "'");
				repoConfig.Log (path + ": error '" + error + "'");
                if (error.Equals("E155007"))
                {
                    console.LogWarning("Warning: Error svn. File: " + path + " is not included in the repository. ");
                    repoConfig.Log(path + ": error '" + error + " -> is not included in the repository.'");
                    isInRepository = false;
                }
				checkRepositoryError = true;
				manager.setRepositoryError ();
			}
		}
	}
    /// <summary>
    /// Re-reports the stored error without changing it. Both branches raise the repository error;
    /// only the singled-out code also clears isInRepository.
    /// </summary>
    public void checkerror()
    {
        if (!string.IsNullOrEmpty(error))
        {
            console.LogWarning("Warning: " + path + ": error '" + error + "'");
            repoConfig.Log(path + ": error '" + error + "'");
            if (!error.Equals("E155007"))
            {
                checkRepositoryError = true;
                manager.setRepositoryError();
            }
            else
            {
                console.LogWarning("Warning: Error svn. File: " + path + " is not included in the repository. ");
                repoConfig.Log(path + ": error '" + error + " -> is not included in the repository.'");
                isInRepository = false;
                checkRepositoryError = true;
                manager.setRepositoryError();
            }
        }
    }

	/// <summary>
	/// Removing the working copy is also reported to the manager as a moving error.
	/// </summary>
	public virtual void DeletePath(){
		filemanager.DeleteDirectory (this.absoluteRepositoryPath());
		manager.thereIsAnErrorMoving ();
	}
	/// <summary>
	/// Default hooks that always succeed; UpdateDepth and checkInstallation can be overridden in
	/// subclasses.
	/// </summary>
	public virtual bool UpdateDepth(){
		return true;
	}

	public string getrepositoryRootPath(){
		return manager.getRepositoryRootPath ();
	}

	public string getSVNFolder(){
		return svnFolder;
	}

	/// <summary>
	/// Example: root "C:/repo" and path "/Data/Maps" give "C:\repo\Data\Maps".
	/// </summary>
	public string absoluteRepositoryPath(){
		return (manager.getRepositoryRootPath () + this.path).Replace ("/","\\");
	}

	public string absoluteExecutablePath(){
		// TrimEnd with an empty array strips trailing white space. Doubled backslashes are then
		// collapsed, so root "C:\app\" and path "/Data" give "C:\app\Data" instead of
		// "C:\app\\Data".
		return (manager.getExecutableRootPath () + path.TrimEnd (new char[]{ }) ).Replace ("/","\\").Replace ("\\\\","\\");
	}

	public string absoluteRootPath(){
		return manager.getExecutableRootPath ();
	}

	public bool isIntheRepository(){
		return isInRepository;
	}

	public bool isCheckRevisionError(){
		return checkRevisionError;
	}

	public bool isCheckRepositoryError(){
		return checkRepositoryError;
	}

	/// <summary>
	/// A null stored revision throws inside the try and is logged and returned as false.
	/// </summary>
	public bool isRevision(string rev){
		try {
			return (revision.Equals (rev));
		} catch(Exception e) {
			ConsoleAnimateText.Instance.LogError("ERROR comparing revision: "+e.ToString()+".  File "+path+".");
			ConsoleRepositoryConfiguration.Instance.Log("ERROR comparing revision: "+e.ToString()+".  File "+path+".");
			return false;
		}		
	}

	/// <summary>
	/// This is a substring test, so a root URL matches every folder below it; a null stored URL
	/// throws and is caught as false.
	/// </summary>
	public bool containsURL(string URL){
		try {
			bool equal = this.URL.Contains (URL);
			if (!equal){
				ConsoleAnimateText.Instance.LogError("Error comparing URL root: "+this.URL+" and "+URL+" do not match.  File "+path+".");
				ConsoleRepositoryConfiguration.Instance.Log("Error comparing URL root: "+this.URL+" and "+URL+" do not match.  File "+path+".");
			}
			return equal;
		} catch(Exception e) {
			ConsoleAnimateText.Instance.LogError("ERROR comparing URL root: "+e.ToString()+".  File "+path+".");
			ConsoleRepositoryConfiguration.Instance.Log("ERROR comparing URL root: "+e.ToString()+".  File "+path+".");
			return false;
		}		
	}

	/// <summary>
	/// Decides whether this folder has to be installed, and sets `moving` and the manager's flag.
	/// With a version file on both sides, it is skipped when their first lines are the same version
	/// (equal once surrounding blanks are trimmed). With no repository version file, it is skipped
	/// when the .svn folder is not newer than the installed folder. A forced installation always
	/// moves. If reading fails, the catch falls back to the date rule.
	/// </summary>
	public virtual bool acceptMoveDirectory(){
		try {
			if ((filemanager.existFile ((absoluteRepositoryPath () + "\\SMKVersion.txt").Replace ("\\\\", "\\")) && filemanager.existFile ((absoluteExecutablePath () + "\\SMKVersion.txt").Replace ("\\\\", "\\"))) || Cerberus.ForcedInstallationRequired()) {
			    string versionRepo = (filemanager.readFile ((absoluteRepositoryPath () + "\\SMKVersion.txt").Replace ("\\\\", "\\")) [0]);
			    string versionLocal = (filemanager.readFile ((absoluteExecutablePath () + "\\SMKVersion.txt").Replace ("\\\\", "\\")) [0]);
			    console.Log("Accept move directory:");
			    console.Log("VersionFileRepo: "+versionRepo);
			    console.Log("VersionFileLocal: "+versionLocal);
			    // This log is informational only; the current simulator version plays no part in
			    // the decision.
			    if (!string.IsNullOrEmpty(UpdaterStatus.Instance.SimulatorCurrentVersion)){
			        console.Log("VersionCurrent: "+UpdaterStatus.Instance.SimulatorCurrentVersion);
			    }
			    if (versionRepo.Trim() == versionLocal.Trim() && !Cerberus.ForcedInstallationRequired ()) {
					console.LogWarning (">>>> SVN folder " + svnFolder + " is not going to be moved because " + absoluteExecutablePath () + " is already up to date.");
					moving = false;
					return false; 
				}
				moving = true;
				// Tells the manager that at least one folder will be moved in this run.
				manager.setAnyMoving ();	
			} else if (!filemanager.existFile ((absoluteRepositoryPath () + "\\SMKVersion.txt").Replace ("\\\\", "\\")) && !filemanager.isOlderThan (svnFolder, absoluteExecutablePath ()) && !Cerberus.ForcedInstallationRequired ()) {
				console.LogWarning (">>>> SVN folder " + svnFolder + " is not going to be moved because " + absoluteExecutablePath () + " is already up to date.");
				moving = false;
				return false; 
			} else {
				moving = true;
				manager.setAnyMoving ();
			}
			return true;

		} catch {
			if (!filemanager.isOlderThan (svnFolder, absoluteExecutablePath ()) && !Cerberus.ForcedInstallationRequired ()) {
				console.LogWarning (">>>> SVN folder " + svnFolder + " is not going to be moved because " + absoluteExecutablePath () + " is already up to date.");
				moving = false;
				return false;
			}
			moving = true;
			manager.setAnyMoving ();
			return true;
		}
	}

	public bool isMoving(){
		return moving;
	}

	public bool TempFolderIsValid(){
		return manager.isTempFolderValid();
	}

	/// <summary>
	/// Step 1 of the install. A folder with a repository error starts with res false, so it is
	/// never staged and is reported as a moving error. Leftovers in old, temp and the parked .svn
	/// from an earlier run are removed first.
	/// </summary>
	public virtual bool moveDirectoryWithoutSVN (){
		bool res = !checkRepositoryError;
		if (filemanager.existDirectory(oldDirectory + path)){
			filemanager.DeleteDirectory(oldDirectory + path);
		}
		if (filemanager.existDirectory(tempSvnFolder)){
			filemanager.DeleteDirectory(tempSvnFolder);
		}
		// A leftover staged copy is kept when the manager reports the temp folder as valid; in
		// that case the moves below are skipped and the existing staged copy is reused.
		if (filemanager.existDirectory(tempDirectory + path) && !manager.isTempFolderValid()){
		    console.Log("RepositoryPath: moveDirectoryWithoutSVN exist Directory "+tempDirectory + path +" and is valid.");
			filemanager.DeleteDirectory(tempDirectory + path);
		}
		if (res && !manager.isTempFolderValid()){
			// The three moves must run in this order: .svn goes aside, the rest of the folder goes
			// to temp, and .svn returns to the working-copy path. This way the staged copy carries
			// no SVN metadata while the working copy keeps it.
			if (filemanager.MoveDirectory(svnFolder.Replace("/","\\"), tempSvnFolder.Replace("/","\\"),false)){
				if (filemanager.MoveDirectory(absoluteRepositoryPath(), (tempDirectory + path).Replace("/","\\"),false)){
					if (filemanager.MoveDirectory(tempSvnFolder.Replace("/","\\"), svnFolder.Replace("/","\\"),false)){
						if (filemanager.existFile(tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"))){
							// The version found in the staged copy is published as the new
							// version, and the file is copied back into the working copy so later
							// checks there can still read it.
							readSMKVersionFile (tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"));
							filemanager.copyFile(tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"), absoluteRepositoryPath().Replace("/","\\").Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"));
						}
                        console.Log("RepositoryPath: moveDirectoryWithoutSVN --> Success moving to temp " + absoluteRepositoryPath());
						res = true;
					} else {
						console.LogError(">>>> ERROR: Moving " + tempSvnFolder + " to " + tempDirectory + path + " . Aborting movement.");
						res = false;
					}
				} else {
					console.LogError(">>>> ERROR: Moving " + absoluteRepositoryPath() + " to " + tempDirectory + path + " . Aborting movement.");
					res = false;
				}
			} else {
				console.LogError(">>>> ERROR: Moving " + svnFolder + " to " + tempSvnFolder + " . Aborting movement.");
				res = false;
			}
		}
		// Any failed move, or a repository error, is reported to the manager so the caller can
		// recover the old files.
		if (!res) {
			manager.thereIsAnErrorMoving ();
			console.LogError(">>>> ERROR: Moving " + path + " . Old files must be recovered");
		}
		return res;
	}

	/// <summary>
	/// Step 2 runs only when a staged copy exists. The installed folder is first moved to the old
	/// root; if that fails, it is moved back, marked through filemanager.seterror, and the method
	/// returns false at once.
	/// </summary>
	public virtual bool moveDirectoryTemp(){
		console.Log("Starts step 2 of 3 '" + getpath()+"' move");
		bool res = true;
		if (filemanager.existDirectory(tempDirectory + path)){
			if (filemanager.existDirectory(this.absoluteExecutablePath())){
				if (!(res = filemanager.MoveDirectory(this.absoluteExecutablePath(), oldDirectory + path,true))){
					console.LogError(">>>> ERROR: Moving " + this.absoluteExecutablePath() + " to " + oldDirectory + "\\" + path + " .");
					manager.thereIsAnErrorMoving ();
                    filemanager.MoveDirectory(oldDirectory + path, this.absoluteExecutablePath(),true);
					filemanager.seterror (this.absoluteExecutablePath ());
					return false;
				}
			}
			// Files named in the staged list, together with any the recovery manager holds for
			// this folder, are de-duplicated. Each is copied from the old installation into the
			// staged copy so local files survive the swap.
			if (filemanager.existFile(tempDirectory + path + "\\" + LocalFiles)){
				List<string> list = new List<string> ();
                if (ObjectUtil.IsNotNull(RecoveryFilesManager.Instance))
                {
                    list.AddRange(RecoveryFilesManager.Instance.RecoveryFilesOfAPath(absoluteExecutablePath()));
                }
				list.AddRange (filemanager.readFile (tempDirectory + path + "\\" + LocalFiles));
				list = list.Distinct().ToList();
				foreach (string file in list){
					// RecoveryData keeps only the file name, e.g. "Config/user.ini" becomes
					// "user.ini".
					string auxfile = file.Replace("\\","/");
					int index = auxfile.LastIndexOf("/");
					if (index >=0 && index+1 <= auxfile.Length){
						auxfile = auxfile.Remove(0, index+1);
					}
					console.LogOk("RepositoryPath: moveDirectoryTemp >>>> Fileaux: "+auxfile+".");
					if (filemanager.copyFile (oldDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\"), tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\"))){
						if (!filemanager.existDirectory(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData")){
							filemanager.CreateDirectory(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData");
						}
						if (filemanager.existFile(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"))){
							filemanager.DeleteFile(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"));
						}
						// After a successful carry-over, the old file is also backed up in
						// RecoveryData, replacing any earlier backup of the same name.
						if (!filemanager.copyFile (oldDirectory + path + "\\" + file.Replace("/","\\"), this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"))){
							console.LogOk("RepositoryPath: moveDirectoryTemp>>>> ERROR: Copying " +  oldDirectory + path + "\\" + file.Replace("/","\\") + " into recoverydata directory: " + this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"));
						}
					} else {
						console.LogWarning("RepositoryPath: moveDirectoryTemp>>>> ERROR: Copying " +  file + ".");
						if (filemanager.existFile (tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\"))){
							console.LogWarning ("RepositoryPath: moveDirectoryTemp>>>> File exists in temp: " + file + ".");
							if (!filemanager.existDirectory(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData")){
								filemanager.CreateDirectory(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData");
							}
							if (filemanager.existFile(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"))){
								filemanager.DeleteFile(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"));
							}
							if (!filemanager.copyFile (tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\"), this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"))){
								console.LogOk("RepositoryPath: moveDirectoryTemp>>>> ERROR: Copying " + tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\") + " into recoverydata directory: " + this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData".Replace("/","\\") + "\\" + auxfile.Replace("/","\\"));
							}
						} else if (filemanager.existDirectory(this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData")){
							console.LogWarning("RepositoryPath: moveDirectoryTemp>>>> File does not exist in temp: " +  file + ".");
							if (filemanager.copyFile (this.absoluteRootPath().Replace("/","\\") + "\\RecoveryData\\" + auxfile.Replace("/","\\"), tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + file.Replace("/","\\"))){
								console.LogOk("RepositoryPath: moveDirectoryTemp>>>> File " + file + " recovered from recoverydata directory.");
							}
						}
					}
				}
				// The list file is removed so it does not end up in the installed folder.
				filemanager.DeleteFile(tempDirectory + path + "\\" + LocalFiles);
			}
			if (filemanager.existDirectory(this.absoluteExecutablePath())){
				filemanager.DeleteDirectory(this.absoluteExecutablePath());
			}
			// On success, the installed folder gets a fresh creation date, and setolderthan is run
			// on the same two paths that acceptMoveDirectory later passes to isOlderThan.
			if (!(res = filemanager.MoveDirectory(tempDirectory + path, this.absoluteExecutablePath().TrimEnd(new char[] {}),false))){
				manager.thereIsAnErrorMoving ();
				console.LogError("RepositoryPath: moveDirectoryTemp>>>> ERROR: Moving2 " + path + " . Old files must be recovered");
			} else {
				filemanager.setNowDirectoryCreationDate (this.absoluteExecutablePath());
				filemanager.setolderthan (svnFolder, this.absoluteExecutablePath ());
			}
			// The staged copy is removed whether or not the final move succeeded.
			filemanager.DeleteDirectory(tempDirectory + path);
		}
		console.Log("Ends step 2 of 3 '" + getpath()+"' move");
		return res;
	}

	public virtual void deleteOld(){
		console.Log("Starts step 3 of 3'" + getpath()+"' copy");
		// This local variable shadows the field and always points at "<executable root>\old",
		// whatever old root was passed to the constructor.
		string oldDirectory = manager.getExecutableRootPath () + "\\old";
		if (filemanager.existDirectory(oldDirectory + path)){
			filemanager.DeleteDirectory(oldDirectory + path);
		}
		console.Log("Ends step 3 of 3 '" + getpath()+"' copy");
	}

	/// <summary>
	/// Rollback after a failed swap. The installed folder is deleted only when an old copy exists
	/// to replace it; the parked .svn is put back; the staged copy is dropped; then the old copy is
	/// moved into place.
	/// </summary>
	public virtual bool recoverOldDirectories(){
		bool res = true;
		if (filemanager.existDirectory(this.absoluteExecutablePath()) && filemanager.existDirectory(oldDirectory + path)){				
			filemanager.DeleteDirectory(this.absoluteExecutablePath());
		}
		// The .svn parked next to the folder is put back.
		if (filemanager.existDirectory(tempSvnFolder)){
			if (!(res = filemanager.MoveDirectory(tempSvnFolder, targetSvnFolder,false))){
				console.LogError("RepositoryPath: recoverOldDirectories>>>> ERROR: Recovering " + tempSvnFolder + ".");			
			}
		}
		if (filemanager.existDirectory(tempDirectory)){
			filemanager.DeleteDirectory(tempDirectory + path);		
		}
		if (!filemanager.existDirectory(this.absoluteExecutablePath()) && filemanager.existDirectory(oldDirectory + "\\" + path )){
			if (!(res = filemanager.MoveDirectory(oldDirectory + path, this.absoluteExecutablePath(),false))){
				console.LogError("RepositoryPath: recoverOldDirectories>>>> ERROR: Recovering " +  this.absoluteExecutablePath() + " from " + oldDirectory + path + " .");
			} else {
                filemanager.seterror (this.absoluteExecutablePath ());
            }
		}
		// A failure here means neither the new nor the old folder could be restored, so the
		// manager and this object both record a fatal error.
		if (!res){
			manager.thereIsAFatalErrorMoving();
			console.LogError("RepositoryPath: recoverOldDirectories>>>> FATAL ERROR: Recovering " + path + ".",true);
			fatalError = true;
		}
		return res;
	}

	public virtual void clearWorkingCopy(){
		filemanager.ClearWorkingCopy (absoluteRepositoryPath (),true);
	}


	/// <summary>
	/// A working copy that reported an error or has the wrong version file is deleted, which
	/// through DeletePath also reports a moving error.
	/// </summary>
	public virtual void deleteConflicts(){
		if (!string.IsNullOrEmpty (error) || !CorrectSMKVersionFile ()) {
			DeletePath ();
		}
	}
	public virtual bool checkInstallation(){
		return true;
	}

	/// <summary>
	/// Reports whether the staged copy has a version file, publishing its version when it does.
	/// </summary>
	public bool TryReadVersionTemp(){
		if (filemanager.existFile (tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"))) {
			readSMKVersionFile (tempDirectory.Replace("/","\\") + path.Replace("/","\\") + "\\" + "SMKVersion.txt".Replace("/","\\"));
			return true;
		}
		return false;
	}

	/// <summary>
	/// The parameter shadows the path field; only a non-empty version replaces
	/// UpdaterStatus.new_version.
	/// </summary>
	protected string readSMKVersionFile (string path){
		var version = VersionReader.ReadLatestPublic (path);
		if (!string.IsNullOrEmpty (version)) {
			UpdaterStatus.Instance.new_version = version;
		}
		return version;
	}

	/// <summary>
	/// With no required version every folder passes. Otherwise the first line of the working copy's
	/// version file must equal it exactly, without the trimming acceptMoveDirectory applies; a
	/// missing file or a read exception fails.
	/// </summary>
	public virtual bool CorrectSMKVersionFile(){
		try{
			if (string.IsNullOrEmpty(Cerberus.GetRequiredVersionID())){
				return true;
			}
            if (!filemanager.existFile(absoluteRepositoryPath() + "\\" + "SMKVersion.txt".Replace("\\\\", "\\"))){
                console.LogError("RepositoryPath: CorrectSMKVersion failed -> " + absoluteRepositoryPath() + " : smkversion file does not exist.");
                return false;
            }            
            if (filemanager.readFile((absoluteRepositoryPath() + "\\SMKVersion.txt").Replace("\\\\", "\\"))[0].Equals(Cerberus.GetRequiredVersionID()))
            {
                return true;
            }
            console.LogError("RepositoryPath: CorrectSMKVersion failed -> " + absoluteRepositoryPath() + " : smkversion is not correct.");
			return false;
		} catch(Exception e){
			console.LogError ("RepositoryPath: CorrectSMKVersion Exception -> " + absoluteRepositoryPath ());
			console.LogError (e.ToString());
			return false;
		}
	}

	/// <summary>
	/// A folder counts as empty when it holds no files and no subfolders other than .svn.
	/// </summary>
	public bool isSVNEmpty(){
		return (!((filemanager.fileCount(absoluteRepositoryPath()) > 0) || (filemanager.dirCountExceptSVN(absoluteRepositoryPath()) > 0)));
	}

    /// <summary>
    /// The second line of the version file, when present and non-blank, is the checksum compared
    /// against the working copy; a file with one line or a blank second line passes.
    /// </summary>
    public virtual bool CheckSumRepository()
    {
        string[] vers = FileManagerFacade.Instance.readFile(absoluteRepositoryPath() + "\\SMKVersion.txt");
        if (vers.Length > 1 && !string.IsNullOrEmpty(vers[1]))
        {
            return filemanager.compareCheckSum(vers[1], absoluteRepositoryPath(),true);
        }
        return true;
    }
    
}
