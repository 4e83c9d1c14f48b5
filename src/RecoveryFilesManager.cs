/*
 * Holds the list of recovery files, read once from recoveryfiles.xml through XmlSerializer, and
 * serves it through a lazily created shared instance. The path helpers prefix entries with the
 * updater configuration's root_path, turn forward slashes into backslashes, collapse doubled
 * backslashes in one pass and lower-case the result, so callers compare paths in that one form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class RecoveryFilesManager
{
	private static RecoveryFilesManager instance;

	/// <summary>
	/// Files of the list that LoadConfiguration does not require to exist.
	/// </summary>
	public static string ApplicationTXTFile = "Application.txt";
	public static string ConfigTXTFile = "config.txt";

	/// <summary>
	/// Root element of the simulator's Application.xml parameter file.
	/// </summary>
	public static string ConfigurationKeyName = "Configuration";
	
	/// <summary>
	/// Filled by XmlSerializer through the public RecoveryFiles property, since the serializer
	/// ignores private fields.
	/// </summary>
	private string[] _RecoveryFiles;

	public static RecoveryFilesManager Instance
	{
		get
		{
			if(instance == null) 
			{
				try 
				{
					// ReadXmlConfigFile logs and returns null on any failure, so instance stays
					// null and the next access reads the file again. The path is relative to the
					// working directory.
					instance = ReadXmlConfigFile(".\\Launcher_Data\\configuration\\recoveryfiles.xml");	
				} 
				catch(Exception ex) 
				{
					ConsoleAnimateText.Instance.LogError(ex.ToString());
					return null;
				}
			}
			
			return instance;
		}
	}

	private static RecoveryFilesManager ReadXmlConfigFile(string path) 
	{
		try 
		{
			RecoveryFilesManager readedManager = null;

			// In the editor the file is plain XML; in a build it is decrypted to a string before
			// it is deserialized.
			if(Application.isEditor)
			{
				using (FileStream fs = new FileStream(path, FileMode.Open))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(RecoveryFilesManager));
					readedManager =  (RecoveryFilesManager) serializer.Deserialize(fs);
				}
			}
			else
			{	
				string recoveryString = Encryption.ReadEncryptedFile_ToString(path);
				StringReader textReader = new StringReader(recoveryString);
				XmlSerializer serializer = new XmlSerializer(typeof(RecoveryFilesManager));
				readedManager = (RecoveryFilesManager) serializer.Deserialize(textReader);
				textReader.Close();
			}

			return readedManager;
		} 
		catch(Exception ex) 
		{
			JALTALORDebug.LogError(ex.ToString());
			return null;
		}
	}

	/// <summary>
	/// Serialized as a RecoveryFiles element holding one File element per entry, inside a root
	/// element that the serializer names RecoveryFilesManager by default.
	/// </summary>
	[XmlArray, XmlArrayItem("File")]
	public string[] RecoveryFiles 
	{
		get 
		{
			return _RecoveryFiles;
		}
		set 
		{
			_RecoveryFiles = value;
		}
	}

	public string[] RecoveryFilesAbsolutePath()
	{
		List<string> mDirectories = new List<string>();
		UpdaterConfiguration mConfigurationUpdater = UpdaterConfiguration.Instance;
		
		if(mConfigurationUpdater.IsNotNull()) 
		{
			foreach(string mRelativeDirectory in this.RecoveryFiles)
			{
				// Example: root_path "C:/App/" and entry "Data/Saves" give "C:/App/\Data/Saves",
				// then "C:\App\\Data\Saves", then "c:\app\data\saves".
				string mNewDirectory = (mConfigurationUpdater.root_path + "\\" + mRelativeDirectory).Replace("/","\\").Replace("\\\\","\\").ToLower();
				mDirectories.Add(mNewDirectory);
			}
		}

		return mDirectories.ToArray();
	}

	public string[] RecoveryFilesOfAPath(string relativePath)
	{
		List<string> mDirectories = new List<string>();
		UpdaterConfiguration mConfigurationUpdater = UpdaterConfiguration.Instance;
		
		// Given the same slash and case treatment as the entries so the match below compares like
		// with like; "Data/" becomes "data\" and turns "c:\app\data\saves" into "c:\app\saves".
		string cmpRelPath = relativePath.Replace("/","\\").Replace("\\\\","\\").ToLower();

		if(mConfigurationUpdater.IsNotNull()) 
		{
			foreach(string mRelativeDirectory in this.RecoveryFiles)
			{
				string mNewDirectory = (mConfigurationUpdater.root_path + "\\" + mRelativeDirectory).Replace("/","\\").Replace("\\\\","\\").ToLower();

				if(mNewDirectory.Contains(cmpRelPath))
				{
					// Only the first occurrence of the normalised relative path is removed.
					mDirectories.Add(mNewDirectory.Remove(mNewDirectory.IndexOf(cmpRelPath, StringComparison.Ordinal), cmpRelPath.Length));
				}
			}
		}

		return mDirectories.ToArray();
	}

	public string[] RecoveryRootsFiles()
	{
		List<string> mDirectories = new List<string>();
		UpdaterConfiguration mConfigurationUpdater = UpdaterConfiguration.Instance;
		
		if(mConfigurationUpdater.IsNotNull()) 
		{
			foreach(string mRelativeDirectory in this.RecoveryFiles)
			{
				// Keeps only entries with no slash of either kind, that is, names directly under
				// the root, returned as written without root_path or lower-casing.
				if(!mRelativeDirectory.Contains("/") && !mRelativeDirectory.Contains("\\"))
				{
					mDirectories.Add(mRelativeDirectory);
				}
			}
		}
		
		return mDirectories.ToArray();
	}
}
