/*
 * Loads and checks the updater configuration and the application's key files. LoadConfigFile
 * fetches the UpdaterConfiguration singleton and checks that each recovery file exists, with the
 * two .txt files excepted. It then parses the application XML; if anything is missing or
 * unreadable, it deletes that XML, deprecates the application directory and flags the files as
 * wrong. Afterwards it warns about a local-branch setup and rejects empty credentials. Most
 * problems are reported through TreatUpdaterError. Only an UpdaterException reaches OnEnter, which
 * reports it without calling FinishAction.
 */
using System;
using System.IO;
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Load necessary configuration files")]
	public class LoadConfiguration : UpdaterAction
	{
		/// <summary>
		/// Set from the singleton in LoadConfigFile. When it is null, the method returns after its
		/// error handling and skips the later checks.
		/// </summary>
		protected UpdaterConfiguration updaterConfig;		
		
		public LoadConfiguration(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			try
			{
				LoadConfigFile();
				
				// Reached only when LoadConfigFile does not throw. An UpdaterException jumps to
				// the catch and leaves the action unfinished.
				FinishAction();
			}
			catch(UpdaterException uex)
			{
				LogError("Error UpdaterController Loading Config files: "+uex.ToString());
				TreatUpdaterError((int)UpdaterException.Error.configFailed);				
			}
			
		}
		
		
		private void LoadConfigFile()
		{
			ConsoleRepositoryConfiguration consoleRepository=MonoSingleton<ConsoleRepositoryConfiguration>.Instance;
			FileManagerFacade fileManager=FileManagerFacade.Instance;
			bool failed=false;
			string path;
			
			try
			{
				updaterConfig=UpdaterConfiguration.Instance;
				// A null singleton marks the configuration as unparsed in the console, sets failed
				// and reports configFailed.
				if(updaterConfig==null)
				{
					consoleRepository.ConfigParsed=false;
					consoleRepository.setText();
					Log("UpdaterStatus: LoadConfigfile. Error Parsing File.");
					failed=true;
					TreatUpdaterError((int)UpdaterException.Error.configFailed);
				}
				else
				{
					if(ObjectUtil.IsNotNull(RecoveryFilesManager.Instance))
					{
						bool wrongfiles=false;
						Log("Reading important Files (Exceptions: 'Application.txt' and 'config.txt':");
                        // Any missing file sets wrongfiles, except paths containing the
                        // Application.txt or config.txt names. Each path is lowercased before the
                        // existence check.
                        foreach(string file in RecoveryFilesManager.Instance.RecoveryFilesAbsolutePath())
						{
							string cmp=file.ToLower();
							if(!fileManager.existFile(cmp) && !cmp.Contains(RecoveryFilesManager.ApplicationTXTFile.ToLower()) && !cmp.Contains(RecoveryFilesManager.ConfigTXTFile.ToLower()))
							{
								LogError("Warning: "+cmp+" is not found. It must be recovered.");
								wrongfiles=true;
							}
						}  

						// APPLICATION XML:
						path=Application.dataPath+"/../Application/simescar_data/configuration/Application.xml";
						
						console.Log("Application File: "+path);
                        try
                        {


                            // Parses the XML with the configuration key name. Any failure deletes
                            // the file and marks the files as wrong.
                            ParamUtils.LoadParamFile(path, RecoveryFilesManager.ConfigurationKeyName);
                        }
                        catch(Exception e)
                        {
						console.Log("Error reading Application File: "+path);
                           
						fileManager.DeleteFile(path);
						console.LogError(e.ToString());
						wrongfiles=true;

                        }

						// Wrong files block launching through AppErrorFiles, deprecate the
						// application directory, report applicationincorrectfiles and set
						// Cerberus's user authorization error.
						if(wrongfiles)
						{
							UpdaterStatus.Instance.AppErrorFiles=true;
							fileManager.DeprecateDirectory(RepositoryStructure.Instance.GetApplicationPath());
							TreatUpdaterError((int)UpdaterException.Error.applicationincorrectfiles);
							Cerberus.SetuserAuthorizationError(true);
						}
					}
				}
			}
			catch(Exception ex)
			{
				// Exceptions whose text mentions ProductModel.xml are ignored and loading
				// continues. Any other is reported and rethrown as an UpdaterException for
				// OnEnter.
				if (!ex.ToString().Contains("ProductModel.xml")) 
				{
					LogError("Configuration load failed: "+ex.ToString());
					LogError("The error Code is: "+ (int)UpdaterException.Error.configFailed);
					
					TreatUpdaterError((int)UpdaterException.Error.applicationincorrectfiles);
					
					
					throw new UpdaterException();
				}
			}	
			
			if(ObjectUtil.IsNull(updaterConfig))
				return;
			
			if(!failed)
			{
				LogOk("Configuration file loaded successfully.");
				LogOk("Configuration settings loaded successfully.", true);
			}
			else
			{
				LogError("UpdaterStatus: Configuration.Load has failed.");
				TreatUpdaterError((int)UpdaterException.Error.configFailed);
			}
	 		

			// A local-branch configuration only raises a notification; loading continues.
			if(updaterConfig.UseLocalBranchConfiguration())
			{
					UpdaterErrorManager updaterErrorManager=MonoSingleton<UpdaterErrorManager>.Instance;   
			updaterErrorManager.ErrorNotification("Branch is set to -1 at 'Config.xml'. \nThis is a testing-only configuration.\nPlease, use:\n   -'Branch = 0' (production environment)\n"+
			"-'Branch = 1' (support environment)\n-'Branch = 3' (develop environment)\n\nKeep DownloadCache folder closed during the execution in order to avoid 8.26 installation error.");
			        
			}
			Log("Configuration Loaded Successfully!");
			
			// Empty credentials report configFailed, but KeepOnAction below still runs.
			if (string.IsNullOrEmpty(updaterConfig.username) || string.IsNullOrEmpty(updaterConfig.password)) 
			{
				failed=true;
				LogError("Load configuration failed: username or password are wrong");
				
				MonoSingleton<ConsoleRepositoryConfiguration>.Instance.Log("Load configuration failed: username or password are wrong");
				TreatUpdaterError((int)UpdaterException.Error.configFailed);
			}
			
			KeepOnAction();
	 			
		}
			 
	}

}
