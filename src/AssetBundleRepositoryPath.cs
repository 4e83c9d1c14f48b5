using System.IO;

/// <summary>
/// Repository path of the AssetBundles root. Its subfolders (common and the bundle folders) are
/// repository paths of their own, so this one is checked out with depth "files" and holds, moves,
/// deletes and recovers only the files directly in it; the subfolders are never touched.
/// </summary>
public class AssetBundleRepositoryPath : RepositoryPath
{
	public AssetBundleRepositoryPath(string path, RepositoryPathManager mana, string correct_URL, 
	                                 string correct_revision, string old, string temp)
	:base (path, mana, correct_URL, correct_revision, old, temp)
	{
	}

	public override bool UpdateDepth()
	{
		return false;
	}

	public override void clearWorkingCopy()
	{
		filemanager.ClearWorkingCopy(absoluteRepositoryPath(), false);
	}

	/// <summary>
	/// Deletes the working copy's .svn and files, which counts as a move error like the base.
	/// </summary>
	public override void DeletePath()
	{
		filemanager.DeleteDirectory(getSVNFolder());
		DeleteFiles(absoluteRepositoryPath());
		manager.thereIsAnErrorMoving();
	}

	public override bool CheckSumRepository()
	{
		string[] vers = filemanager.readFile(absoluteRepositoryPath() + "\\SMKVersion.txt");
		if (vers.Length > 1 && !string.IsNullOrEmpty(vers[1]))
		{
			return filemanager.compareCheckSum(vers[1], absoluteRepositoryPath(), false);
		}
		return true;
	}

	/// <summary>
	/// Step 1: the working copy's files go to temp; its .svn stays. The version file is copied
	/// back, as in the base.
	/// </summary>
	public override bool moveDirectoryWithoutSVN()
	{
		bool res = !checkRepositoryError;
		DeleteFiles(oldDirectory + path);
		if (!manager.isTempFolderValid())
		{
			DeleteFiles(tempDirectory + path);
			if (res && (res = MoveFiles(absoluteRepositoryPath(), tempDirectory + path)))
			{
				string version = (tempDirectory + path + "\\SMKVersion.txt").Replace("/", "\\");
				if (filemanager.existFile(version))
				{
					readSMKVersionFile(version);
					filemanager.copyFile(version, absoluteRepositoryPath() + "\\SMKVersion.txt");
				}
				console.Log("AssetBundleRepositoryPath: moveDirectoryWithoutSVN --> Success moving files to temp " + absoluteRepositoryPath());
			}
		}
		if (!res)
		{
			manager.thereIsAnErrorMoving();
			console.LogError(">>>> ERROR: Moving files of " + path + " . Old files must be recovered");
		}
		return res;
	}

	/// <summary>
	/// Step 2: when temp holds files of this path, the installed files go to old and the temp
	/// files are installed.
	/// </summary>
	public override bool moveDirectoryTemp()
	{
		console.Log("Starts step 2 of 3 '" + getpath() + "' move");
		bool res = true;
		if (filemanager.ObtainFilesInADirectory(tempDirectory + path).Length > 0)
		{
			res = MoveFiles(absoluteExecutablePath(), oldDirectory + path)
				&& MoveFiles(tempDirectory + path, absoluteExecutablePath());
			if (!res)
			{
				manager.thereIsAnErrorMoving();
				console.LogError("AssetBundleRepositoryPath: moveDirectoryTemp>>>> ERROR: Moving files of " + path + " . Old files must be recovered");
			}
			else
			{
				filemanager.setNowDirectoryCreationDate(absoluteExecutablePath());
				filemanager.setolderthan(svnFolder, absoluteExecutablePath());
			}
		}
		console.Log("Ends step 2 of 3 '" + getpath() + "' move");
		return res;
	}

	public override void deleteOld()
	{
		DeleteFiles(manager.getExecutableRootPath() + "\\old" + path);
	}

	/// <summary>
	/// Puts the files kept in old back in place of the installed ones and drops the temp files.
	/// </summary>
	public override bool recoverOldDirectories()
	{
		bool res = true;
		if (filemanager.ObtainFilesInADirectory(oldDirectory + path).Length > 0)
		{
			DeleteFiles(absoluteExecutablePath());
			res = MoveFiles(oldDirectory + path, absoluteExecutablePath());
		}
		DeleteFiles(tempDirectory + path);
		if (!res)
		{
			manager.thereIsAFatalErrorMoving();
			console.LogError("AssetBundleRepositoryPath: recoverOldDirectories>>>> FATAL ERROR: Recovering " + path + ".", true);
			fatalError = true;
		}
		return res;
	}

	private void DeleteFiles(string directory)
	{
		if (filemanager.existDirectory(directory))
		{
			filemanager.deleteFilesInaDirectory(directory);
		}
	}

	private bool MoveFiles(string sourcePath, string targetPath)
	{
		if (!filemanager.CreateDirectory(targetPath))
		{
			return false;
		}
		foreach (string file in filemanager.ObtainFilesInADirectory(sourcePath))
		{
			if (!filemanager.MoveFile(file, targetPath + "\\" + Path.GetFileName(file)))
			{
				return false;
			}
		}
		return true;
	}
}
