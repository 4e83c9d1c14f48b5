/*
 * Lazily created singleton that wraps System.IO to move, copy, clear and timestamp directory
 * trees, and to build SHA-256 checksums of their contents, logging problems through the console
 * instance captured at construction. Many methods catch exceptions and turn them into a false,
 * empty or no-op result, so callers learn of failure from return values and the log. Moving a
 * directory first creates the missing parts of the target path. It then either moves the directory
 * whole or merges its contents recursively through MoveFile, falling back to DirectoryCopy or
 * copyFile when a move throws. Directory and file timestamps are set as markers that the
 * isOlderThan methods later compare. A checksum is the concatenation of per-file hashes, which can
 * be stored in and compared against a file named CheckSumTempFile.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// contine todos los procesos para las operaciones con la fuente de distribucion
/// </summary>
public class FileManagerFacade
{
	/// <summary>
	/// Console instance taken once in the constructor and used by most methods for logging.
	/// </summary>
	private ConsoleAnimateText console;
	/// <summary>
    /// Variable que guarda la instancia de la clase.
    /// </summary>
    private static FileManagerFacade instance;
	private FileManagerFacade ()
   	{
		console = ConsoleAnimateText.Instance;
   	}

   	/// <summary>
    /// Retorna una instancia de la clase
    /// </summary>
   	public static FileManagerFacade Instance
    {
        get
        {
            // Created on first access; every later call returns the same object.
            if (instance == null)
            {
                instance = new FileManagerFacade();
            }
            return instance;
        }                
    }

	/// <summary>
	/// Adds the repository paths.
	/// </summary>
	/// <returns>The repository paths.</returns>
	private List<string> AddIntermediateRepositoryPaths(List<string> repositoryPaths, string baseDir)
	{
		List<string> repositoryList = new List<string>();
		// Union merges each path's result, dropping prefixes already collected from an earlier
		// path while keeping first-seen order.
		foreach(string s in repositoryPaths)
		{
			repositoryList=repositoryList.Union(AddIntermediateRepositoryPaths(s,baseDir)).ToList();
		}
		return repositoryList;
	}
	public List<string> AddIntermediateRepositoryPaths(string repositoryPath, string repositoryBasePath)
	{
		List<string> repositoryList = new List<string>();
		
		List<string> paths = new List<string>();
		// The base goes first, so every cumulative prefix built below starts from it.
		paths.Add(repositoryBasePath);
		// Splitting on the base as well as both separator kinds removes the base from the relative
		// part. For base "C:" and path "C:\a/b", the list becomes ["C:", "a", "b"].
		paths.AddRange(repositoryPath.Split(new string[]{repositoryBasePath,"\\","/"},StringSplitOptions.RemoveEmptyEntries));
		
		string tmpPath = null;
		for(int i=0;i<paths.Count;i++)
		{
			string p = paths[i];
			// When the base is empty, the first segment starts the prefix instead of being joined
			// to an empty string. This is the case when MoveDirectory passes string.Empty.
			if (string.IsNullOrEmpty(tmpPath))
			{
				tmpPath = p;
			}else
			{
				tmpPath=tmpPath+"\\"+p;				
			}
			
			// Only prefixes that are not on disk are returned. In the example, if "C:\a" exists,
			// the result is just ["C:\a\b"].
			if (!repositoryList.Contains(tmpPath) && !Directory.Exists(tmpPath))
			{
				repositoryList.Add(tmpPath);				
			}
		}
		
		return repositoryList;
	}

	/// <summary>
	/// Creates the repository intermediate paths.
	/// </summary>
	/// <returns>The repository intermediate paths.</returns>
	/// <param name="path">Path.</param>
	public string[] IntermediatePaths(string path)
	{
		// Separators of either kind are treated alike, and empty segments are dropped.
		string[] paths = path.Split(new string[]{"\\","/"},StringSplitOptions.RemoveEmptyEntries);
		string[] result = new string[paths.Length];
		string fixpath = string.Empty;
		for(int i=0;i<paths.Length;i++)
		{
			// Each entry is a cumulative prefix that begins with a backslash. "a/b" yields ["\a",
			// "\a\b"].
			result[i]=fixpath+"\\"+paths[i];
			fixpath = fixpath+"\\"+paths[i];
		}
		return result;
	}

	/// <summary>
	/// Creates the directory.
	/// </summary>
	/// <returns><c>true</c>, if directory was created, <c>false</c> otherwise.</returns>
	/// <param name="path">Path.</param>
	private bool CreateDirectory(string path, string rootPath)
	{
		// The missing prefixes come back shallowest first, so each parent is created before its
		// child.
		List<string> paths = AddIntermediateRepositoryPaths(path, rootPath);
		foreach(string p in paths)
		{
			// element aggregation
			string d = rootPath+p;
			if (!string.IsNullOrEmpty(d))
			{
				// check again
				if (!Directory.Exists(path))
				{
					try
					{
						Directory.CreateDirectory(d);
					}catch(Exception e)
					{
						// The first failure ends the loop, and deeper prefixes are not attempted.
						console.LogError("FileManager ERROR: CreateDirectory: "+e+", "+e.StackTrace, false, null, false);
						//stop the process if we will fail
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Moves the directory.
	/// </summary>
	/// <returns><c>true</c>, if directory was moved, <c>false</c> otherwise.</returns>
	/// <param name="sourcePath">Source path.</param>
	/// <param name="targetPath">Target path.</param>
	public bool MoveDirectory(string sourcePath, string targetPath, bool old = false, bool retry = true)
	{
		if (!Directory.Exists(sourcePath))
		{
			//the source path does not exist
			console.LogError("FileManager ERROR MoveDirectory: Cannot found directory "+ sourcePath, false, null, false);
			return false;
		}
		// With an empty root, the prefixes come only from targetPath itself.
		if(!CreateDirectory(targetPath, string.Empty))
		{
			console.LogError("FileManager ERROR MoveDirectory: Cannot create directory "+ sourcePath, false, null, false);
			return false;
		}
		
		//creamos un objeto dir
		DirectoryInfo dir = new DirectoryInfo(sourcePath);
		// Source existence was already checked above, so this branch is reached unless the
		// directory vanished in between.
		if (dir.Exists)
		{
			ConsoleRepositoryConfiguration CRC = ConsoleRepositoryConfiguration.Instance;
			//first attempt: trying to move directory
			if (!Directory.Exists(targetPath))
			{
				try
				{
					//Log
					console.Log("FileManager MoveDirectory: "+sourcePath+" to "+targetPath, false, false, string.Empty);
					// A whole-tree move, taken only when the target path is not present at this
					// point.
					dir.MoveTo(targetPath);	
				}catch(Exception e)
				{
					console.LogError("FileManager ERROR MoveDirectory: "+e+", "+e.StackTrace, false, null, false);
					// The exception text is also handed to the repository configuration, which
					// refreshes its display.
					CRC.Eight26Error = e.ToString();
					CRC.setText();
					// A sharing violation on a ".tsn" file, or old=true, retries the same move once.
					// Any other failure copies the tree instead, and the source stays in place.
					if (retry && (old || (e.ToString().ToLower().Contains("sharing violation") && e.ToString().ToLower().Contains(".tsn"))))
					{
						// retry is passed as false, so a failed move is retried at most once; old
						// is also reset to false.
						return MoveDirectory(sourcePath,targetPath, false, false);
					}else{
						// The fallback copy leaves the source tree in place.
						return DirectoryCopy(sourcePath,targetPath, true);
					}
				}
			}else
			{
				//the directory exists, so we should aggregate files
				DirectoryInfo[] dirs = dir.GetDirectories();
				// Subdirectories are merged first, each by a recursive MoveDirectory. The first
				// one that fails stops the merge and leaves the source partly moved.
				foreach (DirectoryInfo subdir in dirs)
				{
					if (!MoveDirectory(sourcePath+"/"+subdir.Name, targetPath+"/"+subdir.Name, false))
					{
						return false;
					}		
				}
				FileInfo[] files = dir.GetFiles();
				foreach (FileInfo file in files)
				{
					// A file that fails to move falls back to a copy. If that fails too, the move
					// stops and the source stays in place.
					if (!MoveFile(sourcePath+"/"+file.Name, targetPath+"/"+file.Name, old) && !copyFile(sourcePath+"/"+file.Name, targetPath+"/"+file.Name))
					{
						return false;
					}
				}	
				try
				{
					// The source is removed only after every subdirectory and file has been
					// handled. The recursive delete also clears files that were copied rather than
					// moved.
					dir.Delete(true);	
				}catch(Exception e)
				{
					console.LogError("FileManager ERROR MoveDirectory: "+e+", "+e.StackTrace, false, null, false);
					CRC.Eight26Error = e.ToString();
					CRC.setText();
					return false;
				}
			}
		}else
		{
			//we have an issue here
			return false;	
		}
		return true;
	}

	/// <summary>
	/// Returns true when the file ends up at the target or when the source is missing. Returns
	/// false when the move and its copy fallback both fail, or when old is true and the move
	/// throws.
	/// </summary>
	public bool MoveFile(string sourcePath, string targetPath, bool old = false)
	{
		FileInfo fi = new FileInfo(sourcePath);
		if (fi.Exists)
		{
			try
			{
				// Copy-then-delete handles an existing target, since FileInfo.MoveTo will not
				// replace a file that is already there.
				if (File.Exists(targetPath))
				{
					//rewrite it
					fi.CopyTo(targetPath, true);
					fi.Delete();
				}else
				{
					fi.MoveTo(targetPath);
				}
			}catch(Exception e)
			{
				console.LogError("FileManager ERROR MoveFile: "+e+", "+e.StackTrace, false, null, false);
				// In these cases the source file is left untouched. A locked ".tsn" file counts as
				// moved; with old=true the failure is reported.
				if (old || (e.ToString().ToLower().Contains("sharing violation") && e.ToString().ToLower().Contains(".tsn")))
				{
					//we do nothing
					return !old;
				}else{
					// The fallback copy overwrites the target, and its result becomes the method's
					// result even if deleting the source then fails.
					bool ok = copyFile(sourcePath, targetPath);
					try
					{
						// The source is deleted only once it has been copied.
						if (ok)
						{
							fi.Delete();
						}
					}catch(Exception ex){
						console.LogError("FileManager ERROR MoveFile exeption deleting old file: "+ex+", "+ex.StackTrace, false, null, false);
					}
					return ok;
				}
			}
		}
		// A missing source is treated as already moved.
		return true;
	}

	public void ClearWorkingCopy(string absoluterepositoryPath, bool deleteDir = true)
	{
		// Only the top level of the given directory is touched. Failed deletions are silently
		// skipped.
		if (Directory.Exists(absoluterepositoryPath))
		{
			string[] files = Directory.GetFiles(absoluterepositoryPath);
			foreach(string f in files)
			{
				//if not. svn
				if (f.Contains(".svn")
					|| f.Contains("SMKVersion.txt"))
				{
					//we don't erase them
				}else{
					try
					{
						File.Delete(f);
					}catch{}
				}
			}
			
			
			//removing sub directories
			if (deleteDir)
			{
				string[] subfolders = Directory.GetDirectories(absoluterepositoryPath);
				foreach(string sf in subfolders)
				{
					// Subfolders whose path contains ".svn" are kept; all others are deleted with
					// their contents.
					if (sf.Contains(".svn"))
					{
					
					}else{
						try
						{
							Directory.Delete(sf, true);
						}catch{}
						
					}
					
				}
			}
		}
	}
	
	public void createintermediatefolders(string absoluterepositoryPath)
	{
		
		string fpath = absoluterepositoryPath;
        if (!string.IsNullOrEmpty(fpath)) //sin esto revienta
        {
            if (!Directory.Exists(fpath))
            {
                console.Log("Creating path "+fpath, false, false, string.Empty);
                try
                {
                    // CreateDirectory also creates any missing parents. A failure is only logged,
                    // and the caller gets no result.
                    Directory.CreateDirectory(fpath);
                }catch(Exception e)
                {
                    console.LogError("FileManager ERROR createintermediatefolders: "+e, false, null, false);
                }
            }
        }
	}
	
	public void DeprecateDirectory(string directory)
	{
		try{	
			string fileVersion = directory+@"\SMKVersion.txt";
			// Both paths are normalised to backslashes before the existence check and the rename.
			fileVersion = fileVersion.Replace("/", @"\");
			string renamedFile = directory+@"\DEPRECATED_SMKVersion.txt";
			renamedFile = renamedFile.Replace("/", @"\");
			
			console.Log("DeprecateDirectory: Deleting Version File: " + fileVersion, false, false, string.Empty);
			// MoveFile with old=false also overwrites an older DEPRECATED_ file, if one exists.
			if(existFile(fileVersion))
				this.MoveFile(fileVersion, renamedFile,false);	

			// establecemos con fecha de 90 el directorio
			DateTime ninetyDate = new DateTime(1990, 1, 1);
			// Both timestamps are pushed to a fixed past date, so the directory compares as older
			// in isOlderThan.
			Directory.SetLastWriteTime(directory, ninetyDate);
			Directory.SetCreationTime(directory, ninetyDate);
			
			
		}catch(Exception e)
		{
			console.LogError("DeprecateDirectory failed:", false, null, false);
			console.LogError(e.ToString(), false, null, false);
		}
	}
	
	public void setolderthan(string sourcedir, string targetdir)
	{
		DateTime t = Directory.GetLastWriteTime(sourcedir); 
		// The target's last-write time becomes the source's plus five seconds. With a source at
		// 10:00:00, the target gets 10:00:05.
		DateTime t2 = t.AddSeconds(5); 
		Directory.SetLastWriteTime(targetdir, t2);
	}
	
	public bool createFile(string path, string name, string content="")
	{
		try
		{
			console.LogWarning("FileManager createFile: trying to create "+path+"\\"+name, false, false);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			// The stream is closed right away, and WriteAllText then replaces any earlier content,
			// so an existing file is overwritten.
			FileStream fs = File.Create(path+"\\"+name);
			fs.Close();
			File.WriteAllText(path+"\\"+name, content);
			return true;
		}catch(Exception e)
		{
			console.LogError("FileManager ERROR createFile: "+e, false, null, false);
			return false;
		}
	}
	
	
	
	public void setolderthanFile(string sourcedir, string filepath)
	{
		
		DateTime t = Directory.GetCreationTime(sourcedir); 
		// The file's last-write time becomes the directory's creation time plus one minute.
		DateTime t2 = t.AddMinutes(1); 
		File.SetLastWriteTime(filepath, t2);
	}
	
	public void setNowDirectoryCreationDate(string Path)
	{
		Directory.SetCreationTime(Path, DateTime.Now);
	}
	
	public void seterror(string targetdir)
	{
		// Marks the directory with a fixed early last-write time.
		DateTime t = new DateTime(1710,10,10); 
		Directory.SetLastWriteTime(targetdir, t);
	}
	
	public bool isOlderThan(string sourcedir, string targetdir)
	{
		DateTime t = Directory.GetCreationTime(targetdir); 
		DateTime t2 = Directory.GetLastWriteTime(sourcedir);
		// True when the target was created before the source was last written.
		return t.CompareTo(t2) < 0;
	}
	
	public bool isOlderThanFile(string sourcedir, string targetfile)
	{
		DateTime t = File.GetLastWriteTime(targetfile);
		DateTime t2 = Directory.GetLastWriteTime(sourcedir);
		ConsoleAnimateText CA = ConsoleAnimateText.Instance;
		CA.Log(targetfile+": "+t, false, false, string.Empty);
		CA.Log(sourcedir+": "+t2, false, false, string.Empty);
		// True when the file was last written before the directory. Both times are logged first.
		return t.CompareTo(t2) < 0;
	}
	
	public bool existDirectory(string path)
	{
		try{
			// An invalid path gives false rather than throwing.
			return Directory.Exists(path);
		}catch{
			return false;
		}
	}
	
	public bool CreateDirectory(string path)
	{
		try{
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			
			return true;
		}
		catch{
			return false;
		}
	}
	
	public bool DeleteDirectory(string path)
	{
		try{
            ConsoleAnimateText.Instance.Log("DeleteDirectory: Deleting " + path, false, false, string.Empty);
            // The delete is recursive. Any failure, including a missing directory, returns false.
            Directory.Delete(path.Replace(@"/",@"\"), true);
			return true;
		}
		catch{
			return false;
		}
	}
	
	public bool existFile(string path)
	{
		try{
			return File.Exists(path);
		}catch{
			return false;
		}
	}
	
	public string[] readFile(string path)
	{
		// No exception is caught here, so a missing or unreadable file throws to the caller.
		string content = File.ReadAllText(path);
		// Removing "\r" lets CRLF and LF files split the same way. "a\r\nb\n" gives ["a", "b",
		// ""], with a trailing empty entry.
		content = content.Replace("\r", string.Empty);
		string[] delimeter = new string[] {"\n"};
 		return content.Split(delimeter, StringSplitOptions.None);
	}
	
	public bool copyFile(string sourcepath, string destinationpath)
	{
		try{
			//destination is overwritten
			File.Copy(sourcepath, destinationpath, true);
			return true;
		}catch{
			return false;
		}
	}
	
	public bool DeleteFile(string path)
	{
		try{
			if (existFile(path))
			{
				File.Delete(path);
				return true;
			}
			else
			{

				// A missing file returns false, the same as a failed delete.
				return false;
			}
		}
		catch{
			return false;
		}
	}
	
	public string[] ObtainFilesInADirectory(string path, string pattern = "", SearchOption searchoption = SearchOption.AllDirectories)
	{
		//pattern for files with a specific extension ("*.txt")
		if (string.IsNullOrEmpty(pattern))
		{
			try
			{
				// Without a pattern, only top-level files are listed and searchoption is ignored.
				return Directory.GetFiles(path);
			}catch{
				return new string[]{};
			}
		}else
		{
			try
			{
				// The pattern is a wildcard such as "*.txt". AllDirectories is the default here.
				return Directory.GetFiles(path, pattern, searchoption);
			}catch{
				// Any error, including a missing directory, yields an empty array.
				return new string[]{};
			}		
		}

	}
	
	public string[] ObtainSubDirectories(string path)
	{
		try
		{
			return Directory.GetDirectories(path);
		}catch
		{
			return new string[]{};
		}
	}

	
	public void deleteFilesInaDirectory(string path, string filter="")
	{
		try
		{
			DirectoryInfo di = new DirectoryInfo(path);
			foreach(FileInfo file in di.GetFiles())
			{
				if (string.IsNullOrEmpty(filter))
				{
					file.Delete();
				}else
				{
					// The filter is a plain substring of the file name, not a wildcard. "log"
					// matches both "a.log" and "logbook.txt".
					if (file.Name.Contains(filter))
					{
						file.Delete();
					}
				}
			}
			
			
		}catch(SystemException e){
			// The try wraps the whole loop, so the first failed delete leaves the remaining files
			// untouched.
			console.LogError("ERROR deleteFilesInaDirectory: "+e+", "+e.StackTrace, false, null, false);
		}
	}
	
	
	public bool DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
	{
		try
		{

            if (!Directory.Exists(sourceDirName))
            {
                Debug.LogWarning("<color=red>"+sourceDirName+" no se encuentra el directorio</color>");
                return false;
            }
			// Get the subdirectories for the specified directory.
			DirectoryInfo dir = new DirectoryInfo(sourceDirName);
			
			if (!dir.Exists)
			{
				console.LogError("ERROR DirectoryCopy: Directory "+dir.FullName+" does not exist.", false, null, false);
				return false;	
			}
			
			// If the destination directory doesn't exist, create it. 
			if (!Directory.Exists(destDirName))
			{
				Directory.CreateDirectory(destDirName);
			}

			// Get the files in the directory and copy them to the new location.
			FileInfo[] files = dir.GetFiles();
			foreach (FileInfo file in files)
			{
				if (string.IsNullOrEmpty(file.Name))
				{
						continue;
				}
				string temppath = Path.Combine(destDirName, file.Name);
				// Existing files at the destination are overwritten.
				file.CopyTo(temppath, true);
			}
			
			// If copying subdirectories, copy them and their contents to new location. 
			if (copySubDirs)
			{
				DirectoryInfo[] dirs = dir.GetDirectories();
				foreach (DirectoryInfo subdir in dirs)
				{
					string temppath = Path.Combine(destDirName, subdir.Name);
					// One failing subdirectory returns false at once, and whatever was already
					// copied stays at the destination.
					if (!DirectoryCopy(subdir.FullName, temppath, copySubDirs))
					{
						return false;
					}
				}
			}
		}catch(SystemException e){
			// Only SystemException is caught, which covers the IO and access errors these calls
			// throw.
			console.LogError("ERROR DirectoryCopy: "+e+", "+e.StackTrace, false, null, false);
			return false;
		}
		return true;
	}
	
	public bool compareCheckSum(string checksumcontent, string folder, bool recursive=true)
	{
		try
		{
			if (!existDirectory(folder))
			{
				return false;	
			}
			// An empty expected checksum counts as a match without hashing the folder.
			if(!string.IsNullOrEmpty(checksumcontent))
			{
				string svnchecksum = checksumcontent;
				string localChecksum = GetDirectoryCheckSum(folder,recursive);
				console.Log("Checking CheckSum: comparing checksum...", false, false, string.Empty);
				console.Log("Checking CheckSum: check sum content: "+checksumcontent, false, false, string.Empty);
				// Both strings are concatenated hashes, so they match only when the same files
				// have the same contents and are listed in the same order.
				return svnchecksum.Equals(localChecksum);
			}else
			{
				console.Log("Checking CheckSum: content is empty, so it is valid.", false, false, string.Empty);
				return true;
			}
			

		}catch(Exception e)
		{
			console.LogError("ERROR Checking CheckSumFile: "+e+", "+e.StackTrace, false, null, false);
			return false;	
		}
	}
	
	public bool compareCheckSum(string tempfolder)
	{
		try
		{
			// The checksum file is read from the process working directory, not from the folder
			// being checked.
			if (!existFile("CheckSumTempFile") || !existDirectory(tempfolder))
			{
				return false;	
			}
			
			string svnchecksum = File.ReadAllText("CheckSumTempFile");
			string localChecksum = GetDirectoryCheckSum(tempfolder);
			
			return svnchecksum.Equals(localChecksum);
			


		}catch(Exception e)
		{
			console.LogError("ERROR Checking CheckSumFile: "+e+", "+e.StackTrace, false, null, false);
			return false;	
		}
	}
	
	public bool createCheckSumFile(string path, string pathtobechecked)
	{
		try{
			//pathtobechecked is only the variable with rights
			if (!existDirectory(pathtobechecked))
			{
				console.LogError("Filemanager: ERROR creating CheckSumFile: Path "+pathtobechecked+" does not exist.", false, null, false);
				return false;
			}
			// The file is written under path. compareCheckSum(string) and deleteCheckSumFile use
			// the bare name, relative to the working directory.
			return createFile(path, "CheckSumTempFile", GetDirectoryCheckSum(pathtobechecked));
			
		}catch(SystemException e){
			console.LogError("Filemanager: ERROR creating CheckSumFile: "+e+", "+e.StackTrace, false, null, false);
			return false;
		}
	}
	
	public bool deleteCheckSumFile()
	{
		return DeleteFile("CheckSumTempFile");
	}
	

	
	public string GetDirectoryCheckSum(string directory, bool recursive=true)
	{

		string result = "";
		DirectoryInfo dirInfo;
		try{
			dirInfo = new DirectoryInfo(directory);
		}catch(Exception e)
		{
			console.LogError("ERROR GetDirectoryCheckSum: "+e+", "+e.StackTrace, false, null, false);
			// An unusable path yields an empty string, which compareCheckSum then compares like
			// any other value.
			return result;
		}
		
		
		FileInfo[] fileInfo = dirInfo.GetFiles();
		DirectoryInfo[] directories =  dirInfo.GetDirectories();
		
		if (recursive){
			// Subdirectories whose name contains ".svn" are skipped. Each remaining one is hashed
			// recursively before this directory's own files, so their hashes come first.
			foreach(DirectoryInfo nextDir in directories)
			{
				if (!nextDir.Name.Contains(".svn"))
				{
					
					result += GetDirectoryCheckSum(nextDir.FullName); //recursive processing of directories					
				}		
			}
		}
		
		
		foreach(FileInfo fileinfo in fileInfo)
		{
			// Version files are left out, so rewriting them does not change the checksum.
			if (fileinfo.Name.Contains("SMKVersion.txt"))
			{
				
			}else
			{
				// Each file adds 64 hex characters. A directory with two hashed files and one
				// hashed subfile yields 192 characters, with the subfile's hash first.
				result+=GetChecksum(fileinfo);
			}
		}
		return result;
	}
	
	public string GetChecksum(FileInfo fileinfo)
	{
		string reval = string.Empty;
		// Opened for reading only, so read-only files and files other readers hold open are summed too.
		using (FileStream fs = fileinfo.OpenRead())
		{
			fs.Position = 0;
			SHA256Managed manager = new SHA256Managed();
			byte[] hashValue = manager.ComputeHash(fs);
			fs.Close();
			// BitConverter gives dash-separated upper-case pairs; with the dashes removed, the
			// 32-byte SHA-256 hash becomes 64 characters.
			reval = BitConverter.ToString(hashValue).Replace("-", string.Empty);
		}				
		
		return reval;
	}
	
	public void writeinLogFile(string message)
	{
		// The log file is relative to the working directory and is created if missing. The message
		// is written with no newline added.
		FileStream fs = new FileStream("LogsASimFleetManager.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);
    	StreamWriter m_streamWriter = new StreamWriter(fs);
		m_streamWriter.Write(message);
      	m_streamWriter.Close();
		fs.Close();
	}

	public void OutPutLogManagement(string outputlogpath)
	{
        ConsoleAnimateText.Instance.Log("Output.log----------------->" + outputlogpath + " " + File.Exists(outputlogpath), false, false, string.Empty);
		// Going from 5 down to 0 frees each slot before the next file moves into it: slot 5 is
		// deleted, 4 becomes 5, and so on down to 1, which becomes 2.
		for(int i=5;i>=0;i--)
		{
			if (i>0&&File.Exists(outputlogpath.Replace(".txt",i+".txt")))
			{
				if (i==5)
				{
					DeleteFile(outputlogpath.Replace(".txt",i+".txt"));
				}else
				{
					// Every ".txt" in the path is replaced, so "out.txt" with i=2 becomes
					// "out2.txt" and moves to "out3.txt".
					File.Move(outputlogpath.Replace(".txt",i+".txt"), outputlogpath.Replace(".txt",(i+1).ToString()+".txt"));
				}
				
			}
			if (i==0&&File.Exists(outputlogpath))
			{
				// The current log is copied rather than moved into slot 1, which the shift above
				// has already freed.
				File.Copy(outputlogpath, outputlogpath.Replace(".txt", "1.txt"));
			}
		}
	}
	
	public int fileCount(string path)
	{
		DirectoryInfo di = new DirectoryInfo(path);
		// Counts only top-level files.
		return di.GetFiles().Length;
	}
	
	public int dirCountExceptSVN(string path)
	{
		DirectoryInfo di = new DirectoryInfo(path);
		int count=0;
		foreach(DirectoryInfo df in di.GetDirectories())
		{
			// Uses the full path, so when path itself contains ".svn" the count is zero.
			if (!df.FullName.Contains(".svn"))
			{
				count++;
			}
		}
		return count;
	}
	
}
