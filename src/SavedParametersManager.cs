using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Security;

using UnityEngine;

/// <summary>
/// Saves parameters to JALTALORConfiguration/SavedData/SavedParameters.xml, relative to the working
/// directory, and reads them back together with PlayerPrefs. Keys are stored as "Tag_Name".
/// </summary>
public class SavedParametersManager
{
	public const string CONFIGURATION_ID = "Configuration";
	public const string WEBCAM_ID = "Webcam";
	public const string MENU_ID = "Menu";
	public const string DISTRIBUTION_ID = "Distribution";

	public static void SaveParameters(string tag, Dictionary<string, string> parameters)
	{
		Dictionary<string, string> new_parameters = new Dictionary<string, string>();
		string savedFile = "JALTALORConfiguration/SavedData/SavedParameters.xml";

		// The entries saved under other tags are written back with this tag's. A file that cannot
		// be read is rewritten with what was read of it.
		try
		{
			if(File.Exists(savedFile))
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(savedFile);

				foreach(XmlNode node in doc.SelectNodes("parameters/parameter"))
				{
					string name = node.Attributes["name"].Value;

					if(!name.ToLower().StartsWith(tag.ToLower() + "_"))
					{
						new_parameters[name] = node.Attributes["value"] != null ? node.Attributes["value"].Value : node.InnerText;
					}
				}
			}
		}
		catch(Exception)
		{
		}

		foreach(string mKey in parameters.Keys)
		{
			// Example: tag "Webcam" and key "Width" give "Webcam_Width".
			new_parameters[tag + "_" + mKey] = parameters[mKey];
		}

		// The file is rewritten as a whole, so this tag's entries not passed in this call are gone
		// afterwards.
		SaveParameters(new_parameters);
	}

	public static void SaveParameters(Dictionary<string, string> parameters, bool isLauncher = false)
	{
		string rootpath = string.Empty;

		if(isLauncher)
		{
			// The launcher writes under an "Application/" prefix, a path ReadFileParameters never
			// reads.
			rootpath = "Application/";
			
			if(!Directory.Exists(rootpath))
			{
				Directory.CreateDirectory(rootpath);
			}
		}
		
		rootpath += "JALTALORConfiguration";
		
		if(!Directory.Exists(rootpath))
		{
			Directory.CreateDirectory(rootpath);
		}

		rootpath += "/SavedData";

		if(!Directory.Exists(rootpath))
		{
			Directory.CreateDirectory(rootpath);
		}

		rootpath += "/SavedParameters.xml";

		// The old file is deleted and fully rewritten, not appended to.
		if(File.Exists(rootpath))
		{
			File.Delete(rootpath);
		}

		using (StreamWriter outfile = new StreamWriter(rootpath))
		{
			outfile.WriteLine("<parameters>");
			
			foreach(string mKey in parameters.Keys)
			{
				// The value is written as escaped element text. ReadFileParameters returns that
				// text when there is no "value" attribute.
				outfile.WriteLine("<parameter name=\"" + SecurityElement.Escape(mKey) + "\">" + SecurityElement.Escape(parameters[mKey]) + "</parameter>");
			}
			
			outfile.WriteLine("</parameters>");
			outfile.Close();
		}
	}

	/// <summary>
	/// Uses the same path as the non-launcher SaveParameters.
	/// </summary>
	public static void SaveUpdaterParameters(Dictionary<string, string> parameters)
	{
		string rootpath = string.Empty;

		rootpath += "JALTALORConfiguration";
		
		if(!Directory.Exists(rootpath))
		{
			Directory.CreateDirectory(rootpath);
		}

		rootpath += "/SavedData";

		if(!Directory.Exists(rootpath))
		{
			Directory.CreateDirectory(rootpath);
		}

		rootpath += "/SavedParameters.xml";

		if(File.Exists(rootpath))
		{
			File.Delete(rootpath);
		}

		using (StreamWriter outfile = new StreamWriter(rootpath))
		{
			outfile.WriteLine("<parameters>");
			
			foreach(string mKey in parameters.Keys)
			{
				outfile.WriteLine("<parameter name=\"" + SecurityElement.Escape(mKey) + "\">" + SecurityElement.Escape(parameters[mKey]) + "</parameter>");
			}
			
			outfile.WriteLine("</parameters>");
			outfile.Close();
		}
	}
	
	/// <summary>
	/// Load parameters from configuration dictionary that are saved in XML file and environment.
	/// Read values from target tag: configuration, webcam, menu or distribution.
	/// A parameter must be present in Application Data folder or configuratorDictionary.
	/// 
	/// Priorities: environment(length=0 & dictionary(length>0)) > specific environment (length>0) > specific file, file (length>0)
	/// </summary>
	/// <param name="dictionary">Dictionary with parameters configuration.</param>
	/// <param name="targetTag">Define where it was stored. Takes values Configuration, WebCam.</param>
    /// <param name="keyDomains">Define the components of some keys: Master (i.e. Webcam_Width_Land_720_Master) (i.e. Webcam_Height_Land_720_Value). Key templates '[ specialKey => valueKey ] -> [...]_specialkey' by '[..._valueKey]'.</param>
	public static void LoadParameters(ref Dictionary<string, string> dictionary, string targetTag, Dictionary<string, string> keyDomains)
	{
		// Keys are only added or overwritten. Keys missing from the result stay as they were.
		Dictionary<string, string> configurationParameters = LoadParameters(dictionary, targetTag, keyDomains);

		foreach ( string key in configurationParameters.Keys )
		{
			dictionary[key] = configurationParameters[key];
		}
	}

	/// <param name="configurationParameters">Dictionary with parameters configuration.</param>
	/// <param name="targetTag">Define where it was stored. Takes values Configuration, WebCam. (optional)</param>
	/// <param name="keyDomains">Define the components of some keys: Master (i.e. Webcam_Width_Land_720_Master) (i.e. Webcam_Height_Land_720_Value). Key templates '[ specialKey => valueKey ] -> [...]_specialkey' by '[..._valueKey]'.</param>
	private static Dictionary<string, string> LoadParameters(Dictionary<string, string> configurationParameters, string targetTag, Dictionary<string, string> keyDomains)
	{
		//Save all keys
		List<string> Configuration_Variables_BaseConfig = new List<string>();
		// The candidate keys are the dictionary's keys plus, further down, every key found in the
		// file.
		foreach (string iConf_key in configurationParameters.Keys)
		{
			if (!Configuration_Variables_BaseConfig.Contains(iConf_key))
				Configuration_Variables_BaseConfig.Add(iConf_key);
		}
		Dictionary<string, string> FinalConfiguration_Variables = new Dictionary<string, string>();

		//Check if exists target file.
		Dictionary<string, string> targetFileData = ReadFileParameters(targetTag);
		//Check if exists target environment.
		Dictionary<string, string> targetEnvironmentData = ReadEnvironmentParameters(targetTag, Configuration_Variables_BaseConfig);

		//Save all keys
		foreach (string iConf_key in targetFileData.Keys)
		{
			if (!Configuration_Variables_BaseConfig.Contains(iConf_key))
				Configuration_Variables_BaseConfig.Add(iConf_key);
		}

		//Load according base config parameters.
		foreach (string iValue in Configuration_Variables_BaseConfig)
		{
			string iAvailableKey = null;
			string iFileValue = null;
			string iEnvironmentValue = null;
			string iAvailableFileValues = null;
			string iAvailableEnvironmentValues = null;

			//Definition of the target available values.
			if (keyDomains.ContainsKey(iValue))
			{
				iAvailableKey = keyDomains[iValue];
			}

			// The file value falls back to the dictionary's default.
			if (targetFileData.ContainsKey(iValue))
			{
				iFileValue = targetFileData[iValue];
			}
			else if (configurationParameters.ContainsKey(iValue))
			{
				iFileValue = configurationParameters[iValue];
			}
			
			if (targetEnvironmentData.ContainsKey(iValue))
			{
				iEnvironmentValue = targetEnvironmentData[iValue];
			}
			
			// A key listed in keyDomains names another key whose comma-separated value lists the
			// allowed values. That list is looked up in the file, then the dictionary, then the
			// environment.
			if (!String.IsNullOrEmpty(iAvailableKey))
			{
				if (targetFileData.ContainsKey(iAvailableKey))
				{
					iAvailableFileValues = targetFileData[iAvailableKey];
				}
				else if (configurationParameters.ContainsKey(iAvailableKey))
				{
					iAvailableFileValues = configurationParameters[iAvailableKey];
				}
				
				if (targetEnvironmentData.ContainsKey(iAvailableKey))
				{
					iAvailableEnvironmentValues = targetEnvironmentData[iAvailableKey];
				}
			}

			// Every candidate key gets an entry, an empty string when neither side has a value.
			FinalConfiguration_Variables[iValue] = GetFinalValueForKey(iFileValue, iEnvironmentValue, iAvailableFileValues, iAvailableEnvironmentValues);
		}

		return FinalConfiguration_Variables;
	}
	
	/// <summary>
	/// Gets the final value for key.
	/// 
	/// No errors, no available values for keys.
	/// Priorities: environment(length=0) > specific environment (length>0) > specific file, file (length>0)
	/// Priorities: environment(length=0) > specific environment (available) > specific file, file - environment (available) ; specific environment (not available) > specific file, file (available) (environment available and file not available)
	/// </summary>
	/// <returns>The final value for key.</returns>
	private static string GetFinalValueForKey(string fileValue, string environmentValue, string availableFileValues, string availableEnvironmentValues)
	{
		string FinalValue = string.Empty;
		
		//Exists environment value?
		bool iExistsEnvironmentValue = !String.IsNullOrEmpty(environmentValue);
		//Exists file value?
		bool iExistsFileValue = !String.IsNullOrEmpty(fileValue);
		//Exists key of file list values?
		bool iExistsAvailableEnvironmentValue = !String.IsNullOrEmpty(availableEnvironmentValues);
		//Exists key of file list values?
		bool iExistsAvailableFileValue = !String.IsNullOrEmpty(availableFileValues);
		//Define if environment value is available to use
		bool iIsEnvironmentAvailable = IsAvailableValue(environmentValue, availableEnvironmentValues);
		//Define if environment value is available to use
		bool iIsFileAvailable = IsAvailableValue(environmentValue, availableFileValues);
		
	 	//Ignore availability values
		if ( !iExistsEnvironmentValue && iExistsFileValue )
		{
			FinalValue = fileValue;
		}
		else if ( iExistsEnvironmentValue && !iExistsFileValue )
		{
			FinalValue = environmentValue;
		}
		//Availability values
		else if ( iExistsEnvironmentValue && iExistsFileValue && !iExistsAvailableEnvironmentValue && !iExistsAvailableFileValue)
		{
			FinalValue = environmentValue;	
		}
		else if ( iExistsEnvironmentValue && iExistsFileValue && !iExistsAvailableEnvironmentValue && iExistsAvailableFileValue && !iIsFileAvailable )
		{
			FinalValue = fileValue;	
		}
		else if ( iExistsEnvironmentValue && iExistsFileValue && !iExistsAvailableEnvironmentValue && iExistsAvailableFileValue && iIsFileAvailable )
		{
			FinalValue = environmentValue;	
		}
		else if ( iExistsEnvironmentValue && iExistsFileValue && iExistsAvailableEnvironmentValue && !iIsEnvironmentAvailable )
		{
			FinalValue = fileValue;
		}
		else if ( iExistsEnvironmentValue && iExistsFileValue && iExistsAvailableEnvironmentValue && iIsEnvironmentAvailable )
		{
			FinalValue = environmentValue;
		}

		// Empty when neither the environment nor the file has a value.
		return FinalValue;
	}
	
	/// <summary>
	/// Check the environment value is available; split by coma and check values.
	/// </summary>
	/// <returns><c>true</c>, if the value is available, <c>false</c> not available.</returns>
	private static bool IsAvailableValue(string value, string availableValues)
	{
		// An empty value or an empty list counts as available.
		if (String.IsNullOrEmpty(value) || String.IsNullOrEmpty(availableValues))
			return true;
		
		// Spaces are stripped and matching ignores case, so "EN, fr" accepts "en" and "fr".
		string[] iAvailableValues = availableValues.Replace(" ", string.Empty).Split(',');
		
		foreach (string iAvailableValue in iAvailableValues)
		{
			if (!String.IsNullOrEmpty(iAvailableValue) && iAvailableValue.ToLower().Equals(value.ToLower()))
				return true;
		}
		
		return false;
	}
	

	/// <summary>
	/// Read parameters from Application Data folder.
	/// Read values from target tag: configuration, webcam, menu or distribution.
	/// </summary>
	/// <returns>The configuration dictionary.</returns>
	/// <param name="targetTag">Define where it was stored. Takes values Configuration, WebCam.</param>
	public static Dictionary<string, string> ReadFileParameters(string targetTag)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		try
		{
			string rootpath = string.Empty;
			
			rootpath += "JALTALORConfiguration";
			
			if(!Directory.Exists(rootpath))
			{
				return parameters;
			}
			
			rootpath += "/SavedData";
			
			if(!Directory.Exists(rootpath))
			{
				return parameters;
			}
			
			rootpath += "/SavedParameters.xml";
			
			if(!File.Exists(rootpath))
			{
				return parameters;
			}
			
			StreamReader sr = new StreamReader(rootpath);
			StringReader reader = new StringReader(sr.ReadToEnd());
			sr.Close();
			string fileContents = reader.ReadToEnd();
			
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(fileContents);
			
			string nodePath = "parameters/parameter";
			XmlNodeList nodes = doc.SelectNodes(nodePath);
			
			for(int j = 0; j < nodes.Count; j++)
			{
				XmlNode node = nodes.Item(j);
				
				string nameattr = node.Attributes["name"].Value;
				string textreturn = string.Empty;
				
				if(node.Attributes["value"] != null)
				{
					textreturn = node.Attributes["value"].Value;
				} 
				else 
				{
					textreturn = node.InnerText;
				}
				
				if(!String.IsNullOrEmpty(textreturn))
				{
					// The tag is the text before the first underscore. Example: "Webcam_Width_720"
					// has tag "Webcam".
					int indexOfUnderscore = nameattr.IndexOf("_");
					
					if( indexOfUnderscore >= 0 && indexOfUnderscore < nameattr.Length)
					{
						string referencedTag = nameattr.Substring(0,indexOfUnderscore);
						if ( targetTag.ToLower().Equals(referencedTag.ToLower()) && !parameters.ContainsKey(nameattr))
						{
							// The entry is stored under the full name, tag prefix included.
							parameters.Add(nameattr, textreturn);
						}
					}
				}
			}
		}
		catch(Exception ex) 
		{
			// On any read or parse error, the entries read so far are returned.
			JALTALORDebug.LogError("Excepcion: " + targetTag + ", Excepcion: " + ex);
		}
		
		return parameters;
	}

	/// <summary>
	/// Read environment parameters from target tag. Save selected keys in target tag.
	/// </summary>
	/// <returns>Return names of environment vars.</returns>
	/// <param name="names">Names of environment vars.</param>
	public static Dictionary<string,string> ReadEnvironmentParameters(string targetTag, List<string> names)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		foreach (string iName in names)
		{
			string mValue = ReadEnvironmentParameter(targetTag, iName);
			
			// PlayerPrefs gives an empty string for a missing key, so empty values are treated as
			// unset.
			if (!String.IsNullOrEmpty(mValue))
			{
				parameters[iName] = mValue;
			}
		}
		return parameters;
	}

	/// <summary>
	/// Read a environment parameter from target tag.
	/// </summary>
	/// <param name="tag">Target tag i.e. Configuration</param>
	/// <param name="name">Name of the environment parameter i.e. Language</param>
	public static string ReadEnvironmentParameter(string tag, string name)
	{
		// The PlayerPrefs key uses the same "Tag_Name" form as the file.
		string dataString = PlayerPrefs.GetString(tag + "_" + name);
		return dataString;
	}

	/// <summary>
	/// Write a environment parameter in target tag.
	/// </summary>
	/// <param name="tag">Target tag i.e. Configuration</param>
	/// <param name="name">Name of the environment parameter i.e. Language</param>
	/// <param name="value">Value of tag name i.e. es</param>
	public static void WriteEnvironmentParameter(string tag, string name, string value)
	{
		PlayerPrefs.SetString(tag + "_" + name, value);
		JALTALORDebug.Log(">>>>>>>>>>>>>>>>>>>>>>Guardado " + tag + "_" + name + "=" + PlayerPrefs.GetString(tag + "_" + name));
	}
}
