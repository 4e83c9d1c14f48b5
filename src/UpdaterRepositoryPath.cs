/*
 * Specializes RepositoryPath for the updater's own install folder. acceptMoveDirectory decides
 * whether a move happens by checking the SVN folder against the updater_version.log marker with
 * isOlderThanFile, unless a forced installation is required. moveDirectoryWithoutSVN moves the
 * repository folder into tempDirectory+path while the SVN folder is parked and then put back.
 * moveDirectoryTemp copies local and cache files into that staged folder, replaces the executable
 * folder with it and writes a new version marker. Failed moves are reported to the manager through
 * thereIsAnErrorMoving.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using System.IO;


public class UpdaterRepositoryPath : RepositoryPath
{
	/// <summary>
	/// File name of the version marker: written inside the executable folder by moveDirectoryTemp,
	/// and looked up under the root by acceptMoveDirectory and checkInstallation.
	/// </summary>
	private string versionPath = "updater_version.log";

	public UpdaterRepositoryPath(string path, RepositoryPathManager mana, string correct_URL, 
	                             string correct_revision, string old, string temp)
	:base (path, mana, correct_URL, correct_revision, old, temp)
	{
	}

	public override bool acceptMoveDirectory()
	{
		// The move is declined only when isOlderThanFile returns false and no forced installation
		// is required. moving is set to match the return value, and setAnyMoving is called only
		// when the move goes ahead.
		if (this.filemanager.isOlderThanFile(getSVNFolder(), absoluteRootPath() + "\\" + versionPath) == false 
		    && !Cerberus.ForcedInstallationRequired())
		{
			console.LogWarning(">>>> SVN folder " + getSVNFolder() + 
			                   " is not going to be moved because " + absoluteExecutablePath() + 
			                   " is already up to date.");
			moving = false;
			return false;
		}
		moving = true;
		this.manager.setAnyMoving ();
		return true;
	}

	public override bool moveDirectoryWithoutSVN()
	{
		bool everythingOK = true;

		// Clears leftovers from earlier runs first: the old copy, any parked SVN folder, and the
		// tmp copy when the manager reports the tmp folder as not valid.
		if (filemanager.existDirectory(oldDirectory + path))
			filemanager.DeleteDirectory(oldDirectory + path);
		
		if (filemanager.existDirectory(tempSvnFolder)) 
			filemanager.DeleteDirectory(tempSvnFolder);
		
		// Si no existe tmp/svn o es antiguo se borra la carpeta root/tmp
		if (filemanager.existDirectory(tempDirectory + path) && !this.manager.isTempFolderValid ()) 
			filemanager.DeleteDirectory (tempDirectory + path);
		// Moviendo 
		if (everythingOK) {

			// Intercambio de SVN
			if (filemanager.MoveDirectory (svnFolder, tempSvnFolder)) {
				// Se mueve root/executablepath a root/tmp/executablepath
				if (filemanager.MoveDirectory (absoluteRepositoryPath (), tempDirectory + path)) {
					// Recupero el antiguo SVN 
					// Se renombra root/tmp/svn a root/svn
					if (filemanager.MoveDirectory (tempSvnFolder, svnFolder)) {
						// All three moves succeeded: the repository folder is now at
						// tempDirectory+path and the SVN folder is back at svnFolder.
						everythingOK = true;
					} else {
						console.LogError (">>>> ERROR: Moving " + tempSvnFolder + " to " 
						                  + tempDirectory + path + " . Aborting movement.");
						everythingOK = false;
					}
					
				} else {
					console.LogError (">>>> ERROR: Moving " + absoluteRepositoryPath () 
					                  + " to " + tempDirectory + path + " . Aborting movement.");
					everythingOK = false;
				}
			} else {
				console.LogError (">>>> ERROR: Moving " + svnFolder + " to " + tempSvnFolder + " . Aborting movement.");
				everythingOK = false;
			}
			
		}
		// A failed step stops the chain where it is, leaving each folder where the last successful
		// move put it, and the manager is told through thereIsAnErrorMoving.
		if (!everythingOK) {
			this.manager.thereIsAnErrorMoving ();
			console.LogError(">>>> ERROR: Moving " + path + " . Old files must be recovered"); 
		}
		return everythingOK;
	}

	public override bool moveDirectoryTemp()
	{
		// If tempDirectory+path is missing, no folders change, but everythingOK stays true, so the
		// version marker is still written below.
		bool everythingOK = true;
		// Si root/tmp/executablepath exist se mueve a root/executablepath
		if (this.filemanager.existDirectory(tempDirectory+path))
		{
			// Recuperando archivos de local files
			if(this.filemanager.existFile(tempDirectory+path+"\\"+LocalFiles))
			{
				// Names from RecoveryFilesManager, when it exists, are combined with those listed
				// in the staged LocalFiles file. Distinct ensures each name is copied only once
				// from the install root into the staged folder. A failed copy is logged but does
				// not fail the move.
				List<string> filesToRecovery = new List<string>();
				if(ObjectUtil.IsNotNull(RecoveryFilesManager.Instance)){
					filesToRecovery.AddRange(RecoveryFilesManager.Instance.RecoveryRootsFiles());
				}
				filesToRecovery.AddRange(this.filemanager.readFile(tempDirectory+path+"\\"+LocalFiles));
				filesToRecovery = filesToRecovery.Distinct().ToList();
				foreach(string fileR in filesToRecovery)
					if(!this.filemanager.copyFile(absoluteRootPath()+"\\"+fileR, tempDirectory+path+"\\"+fileR))
					{
						console.LogError(">>>> ERROR: Copying " + fileR + ". Old files must be recovered");
					}
				this.filemanager.DeleteFile(tempDirectory+path+"\\"+LocalFiles);
			}

			// Recuperando las cachés
			foreach(string ficheroCache in filemanager.ObtainFilesInADirectory(this.manager.getExecutableRootPath(), "", SearchOption.AllDirectories))
			{
				// A file qualifies when its path, with the executable root removed, contains
				// "localization" or "cache" in any case. It is copied from the same relative place
				// under the install root into the staged folder.
				if(ficheroCache.Replace(this.manager.getExecutableRootPath(), "").ToLower().Contains("localization") ||
				    ficheroCache.Replace(this.manager.getExecutableRootPath(), "").ToLower().Contains("cache"))
				{
					filemanager.copyFile(absoluteRootPath()+"\\"+ficheroCache.Replace(this.manager.getExecutableRootPath(), ""), 
					                     tempDirectory+path+"\\"+ficheroCache.Replace(this.manager.getExecutableRootPath(), ""));
				}
			}

			// Borrando carpeta de instalación antigua y moviendo la nueva
			if(this.filemanager.existDirectory(absoluteExecutablePath()))
				this.filemanager.DeleteDirectory(absoluteExecutablePath());

			// The old executable folder is deleted just before this move, so the move puts the
			// staged folder in its place.
			everythingOK = this.filemanager.MoveDirectory(tempDirectory+path,absoluteExecutablePath());
			if (!everythingOK) {
				this.manager.thereIsAnErrorMoving();
				console.LogError(">>>> ERROR: Moving " + path + " . Old files must be recovered");
			}
			else
				this.filemanager.setolderthan(svnFolder, this.absoluteExecutablePath());

			// Runs whether or not the move succeeded.
			this.filemanager.DeleteDirectory(tempDirectory+path);
		}

		if (everythingOK) {
			// Writes the current UpdaterVersion into the marker file in the new executable folder,
			// then calls setolderthanFile with the SVN folder and that file. SetInstallLauncher is
			// also called.
			this.filemanager.createFile(absoluteExecutablePath(), versionPath, 
			                            MonoSingleton<UpdaterStatus>.Instance.UpdaterVersion);

			this.filemanager.setolderthanFile(getSVNFolder(), absoluteExecutablePath() + "\\" + versionPath);
			this.manager.SetInstallLauncher ();

			// ScnUpdater.bat, when the new install has one, is copied to the process working
			// directory.
			if (this.filemanager.existFile(absoluteExecutablePath () + "\\ScnUpdater.bat"))
				this.filemanager.copyFile (absoluteExecutablePath () + "\\ScnUpdater.bat",
				                           ".\\ScnUpdater.bat");
		} 


		return everythingOK;
	}

	/// <summary>
	/// Returns false whenever the executable folder exists, after deleting that folder and the
	/// version marker under the root; otherwise returns true.
	/// </summary>
	public override bool checkInstallation()
	{
		// Solo se ejecuta si hay algún error
		if(this.filemanager.existDirectory(this.absoluteExecutablePath()))
		{
			ConsoleAnimateText console = MonoSingleton<ConsoleAnimateText>.Instance;
			this.filemanager.DeleteDirectory(this.absoluteExecutablePath());
			this.filemanager.DeleteFile(absoluteRootPath() + "\\" + versionPath);
			console.LogError("UpdaterRepositoryPath: "+this.absoluteExecutablePath() +" exists, an error has occurred. Deleting VersionLog.");
			return false; // si existe es que ha habido un error en la actualización
		}
		return true;
	}
	
	public override bool CorrectSMKVersionFile()
	{
		// Devuelve siempre TRUE porque este tiene formato
		return true;
	}

	public override void DeletePath()
	{
		// The SVN folder path has '/' turned into '\' before deletion. Files in the repository
		// path are then removed with an empty pattern argument.
		this.filemanager.DeleteDirectory(this.getSVNFolder().Replace("/", "\\"));
		this.filemanager.deleteFilesInaDirectory(this.absoluteRepositoryPath(), "");
	}

}
