using System;
using System.IO;
using System.Text;
using System.Xml;
using UnityEngine;
using SystemCheckDLL;
using System.Collections.Generic;

/*******************************************************
 * It is created in order to read Cerberus web service *
 * objects                                             *
 *******************************************************/
public static class Cerberus
{
	///**
	// * The inactivity time out of the session.
	// */
	private const int timeOut = 3;


	///**
	// * The flag stating if the log has to be save or not.
	// */
	private static bool saveLog = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool active = true;

	
	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool download = false;

	
	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool update = false;

	
	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool force_installation = false;

	
	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool m_Close = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool requiresUserAuthorization = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool userAuthorizationError = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool restartWhenReady = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool deleteConflicts = false;

	

	///**
	// * This attribute contains the requiredVersionID value calculated by the software Cerberus.
	// */
	private static string requiredVersionID = string.Empty;
	


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool mute = false;


	///**
	// * This attribute contains the boolean value calculated by the software Cerberus.
	// */
	private static bool disablemute = false;
	
	///**
	// * This attribute contains the boolean value calculated by the system to keep the status ready
	// */
	private static bool _isReady = false;

	///**
	// * This attribute contains the boolean value calculated by the system to know if the update has been forced from the keyboard
	// */
    private static bool forceInstallationByKeyBoard = false;

	
	///**
	// * This attribute contains the batch value calculated by the software Cerberus.
	// */
	private static string batch = null;


	///**
	// * This attribute contains the HWID value calculated by the software Cerberus.
	// */
	private static string hwID = string.Empty;


	///**
	// * This attribute contains the SERIAL NUMBER value calculated by the software Cerberus.
	// */
	private static string serialNumber = string.Empty;
	


	///**
	// * This attribute contains the SIM_INFO value calculated by the software Cerberus.
	// */
	private static string simInfo = string.Empty;

	///**
	// * This is the value that indicates that the error code read from Cerberus is correct.
	// */
	private static readonly int[] okErrorCodes = new int[] {0, 1};


	/// <summary>
	/// Created on first use by CheckSim, GetHWID or GetSerial and then reused for every later call.
	/// </summary>
	private static JALTALORCerberusSRA.Net.Cerberus cerberin = null;

    private static AuthenticationType authenticationType = AuthenticationType.BIOMETRY_AND_ID;

	/*******************
	 * New attributes  *
	 * to allow updates*
	 *******************/
	private static LauncherWebServiceData launcherWebServiceData = new LauncherWebServiceData();

	/// <summary>
	/// Keys are the NAME texts of PARAMETER elements; each key collects every VALUE read under it,
	/// in document order.
	/// </summary>
	private static Dictionary<string, List<string>> valuesOfParameters = new Dictionary<string, List<string>>();


	//*****************************************************
	// reference to the repository manager object
	//*****************************************************
	private static RepositoryPathManager repositoryPathManager = null;
	


	public static string SimInfo
	{
		get
		{
			return simInfo;
		}
	}



	public static bool isReady
	{
		set{
			_isReady = value;
		}
		get{
			return _isReady;
		}
	}



	/// <summary>
	/// Appends rather than replaces, so a parameter repeated in the response keeps all of its
	/// values.
	/// </summary>
	private static void AddValueOfParameter(string parameterName, string parameterValue)
	{
		List<string> values = null;
		if(valuesOfParameters.ContainsKey(parameterName))
		{
			values = valuesOfParameters[parameterName];
		}else
		{
			values = new List<string>();
			valuesOfParameters[parameterName] = values;
		}
		values.Add(parameterValue);
	}
	
	private static void ClearValuesOfParameters()
	{
		valuesOfParameters.Clear();
	}

	/// <summary>
	/// Looks up the key "set_name", for example set "Sim" and name "Speed" give "Sim_Speed".
	/// Returns null, not an empty list, when the key is absent.
	/// </summary>
	public static List<string> GetValuesOfParameter(string parameterName, string parameterSet)
	{
		string key = parameterSet + "_" +parameterName;
		List<string> values = null;
		if(valuesOfParameters.ContainsKey(key))
		{
			values = valuesOfParameters[key];
		}
		return values;
	}

	/// <summary>
	/// Returns null when the parameter was not in the last response.
	/// </summary>
	public static List<string> GetValuesOfParameter(string parameterName)
	{
		string key = parameterName;
		List<string> values = null;
		if(valuesOfParameters.ContainsKey(key))
		{
			values = valuesOfParameters[key];
		}
		return values;
	}
	
	/// <summary>
	/// Joins each parameter's values with ", ", for example ["a","b","c"] gives "a, b, c". An empty
	/// value is skipped as a separator trigger, so ["", "b"] gives "b".
	/// </summary>
	public static Dictionary<string, string> GetListsOfParameters()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		List<string> keys = new List<string>(valuesOfParameters.Keys);
		foreach(string key in keys)
		{
			if(valuesOfParameters.ContainsKey(key))
			{
				string s = string.Empty;
				foreach(string str in valuesOfParameters[key])
				{
					if(!string.IsNullOrEmpty(s))
					{
						s += ", ";
					}
					s += str;
				}
				result[key] = s; 
			}
		}
		return result;
	}


	/// <summary>
	/// A parameter with exactly one value becomes a single-value Param; any other count, including
	/// zero, becomes an array Param.
	/// </summary>
	public static Param[] GetParameters()
	{
		List<Param> result = new List<Param>();
		List<string> keys = new List<string>(valuesOfParameters.Keys);
		foreach(string key in keys)
		{
			if(valuesOfParameters[key].Count == 1)
			{
				result.Add(new Param(key, valuesOfParameters[key][0]));
			}else
			{
				result.Add(new Param(key, valuesOfParameters[key].ToArray()));
			}
		}
		return result.ToArray();
	}


	//*****************************************
	// Sets the repository manager
	//*****************************************
	public static void SetRepositoryPathManager(RepositoryPathManager repositoryPathManager)
	{
		Cerberus.repositoryPathManager = repositoryPathManager;
	}

	/// <summary>
	/// Builds the plain check request without branch or downloaded revisions.
	/// </summary>
	public static string WriteCheckSimRequest()
	{
		StringBuilder builder = new StringBuilder();
		XmlWriter writer = XmlWriter.Create(builder);

		writer.WriteStartElement("CHECK_SIM_REQUEST");
		writer.WriteElementString("SOFTWARE_TYPE", UpdaterConfiguration.Instance.GetSoftwareType());
		writer.WriteElementString("TIME_OUT", timeOut.ToString());
		// Lower-cased so the service receives "true"/"false" rather than the .NET "True"/"False".
		writer.WriteElementString("SAVE_LOG", saveLog.ToString().ToLowerInvariant());
		
		writer.WriteElementString("SOFTWARE_VERSION", VersionReader.GetPublicVersion());
		writer.WriteElementString("INTERNAL_VERSION", VersionReader.GetInternalVersion());
		writer.WriteFullEndElement();

		writer.Close();
        //-----------------------------
        // START CHANGE XML
        //-----------------------------
        // to allow accentuation problems as the license manager have a UTF-8 config...
        //-----------------------------
        builder.Replace(Encoding.Unicode.WebName, Encoding.UTF8.WebName);
        //-----------------------------
        // END CHANGE XML
        //-----------------------------

		return builder.ToString();
	}

	/// <summary>
	/// Same as WriteCheckSimRequest plus BRANCH and, when a repository manager is set, one
	/// DOWNLOADED_ELEMENT per repository path.
	/// </summary>
	public static string WriteCheckSimLauncherRequest()
	{
		StringBuilder builder = new StringBuilder();
		XmlWriter writer = XmlWriter.Create(builder);

		writer.WriteStartElement("CHECK_SIM_REQUEST");
		writer.WriteElementString("SOFTWARE_TYPE", UpdaterConfiguration.Instance.GetSoftwareType());

        //----
        // If branch is -1, means it is not used and use only revisions in order to update. So CERBERUS
        // must know it.
		writer.WriteElementString("BRANCH", UpdaterConfiguration.Instance.Branch.ToString());
        //---
        writer.WriteElementString("TIME_OUT", timeOut.ToString());
		writer.WriteElementString("SAVE_LOG", saveLog.ToString().ToLowerInvariant());
		
		writer.WriteElementString("SOFTWARE_VERSION", VersionReader.GetPublicVersion());
		writer.WriteElementString("INTERNAL_VERSION", VersionReader.GetInternalVersion());

		//*****************************************
		// The downloaded version has to be written
		// in the request
		//*****************************************
		if(repositoryPathManager != null)
		{
			writer.WriteStartElement("DOWNLOADED_VERSION");
			foreach(RepositoryPath repositoryPath in repositoryPathManager.getlist())
			{
				writer.WriteStartElement("DOWNLOADED_ELEMENT");
				writer.WriteElementString("PATH", repositoryPath.getpath());
				writer.WriteElementString("URL", repositoryPath.getURL());
				writer.WriteElementString("REVISION", repositoryPath.getrevision());
                writer.WriteElementString("ERROR", repositoryPath.geterror());
				writer.WriteFullEndElement();
			}
			writer.WriteFullEndElement();
		}
		//*****************************************

		writer.WriteFullEndElement();

		writer.Close();
        //-----------------------------
        // START CHANGE XML
        //-----------------------------
        // to allow accentuation problems as the license manager have a UTF-8 config...
        //-----------------------------
        builder.Replace(Encoding.Unicode.WebName, Encoding.UTF8.WebName);
        //-----------------------------
        // END CHANGE XML
        //-----------------------------

        return builder.ToString();
	}

	/// <summary>
	/// In the editor the service is never called and a fixed response is returned instead.
	/// </summary>
	public static string CheckSim(string request)
	{
		if (UnityEngine.Application.isEditor)
		{
			return "<CHECK_SIM_RESPONSE><ACTIVE>true</ACTIVE><DOWNLOAD>true</DOWNLOAD><UPDATE>true</UPDATE><CLOSE>0</CLOSE><AUTHENTICATION_TYPE>0</AUTHENTICATION_TYPE><SVN_SIM_URL>svn://svn.example/SimesProductionCloneIntregation/branches/20140709_Preproduction_4_5_32bits</SVN_SIM_URL><SVN_SIM_REVISION>-1</SVN_SIM_REVISION><SVN_SIM_USERNAME>svnuser</SVN_SIM_USERNAME><SVN_SIM_PASSWORD>SVN_PASSWORD_PLACEHOLDER</SVN_SIM_PASSWORD><SVN_EXT_URL>false</SVN_EXT_URL><SVN_EXT_REVISION>150</SVN_EXT_REVISION><SVN_EXT_USERNAME>###(5 characters)###</SVN_EXT_USERNAME><SVN_EXT_PASSWORD>###(5 characters)###</SVN_EXT_PASSWORD><SIM_INFO><SERIAL_NUMBER>Unity_Editor_SN</SERIAL_NUMBER><HWID>PDNTF00WD6DIK8</HWID><SIM_IP>192_168_1_122</SIM_IP><TEST_MODE></TEST_MODE></SIM_INFO><BATCH>del \"C:\\Simulators\\SimescarCorePreproduction\\Launcher_Data\\SVN.log\"</BATCH><INTERNAL_VERSION>2</INTERNAL_VERSION><RETURN_CODE>0</RETURN_CODE><RETURN_MESSAGE>Transacción OK</RETURN_MESSAGE><SW_TYPES><SW_TYPE_ID>0</SW_TYPE_ID><SW_TYPE_ID>1</SW_TYPE_ID><SW_TYPE_ID>2</SW_TYPE_ID><SW_TYPE_ID>3</SW_TYPE_ID><SW_TYPE_ID>4</SW_TYPE_ID><SW_TYPE_ID>5</SW_TYPE_ID><SW_TYPE_ID>6</SW_TYPE_ID><SW_TYPE_ID>7</SW_TYPE_ID><SW_TYPE_ID>8</SW_TYPE_ID><SW_TYPE_ID>9</SW_TYPE_ID><SW_TYPE_ID>10</SW_TYPE_ID></SW_TYPES><CONFIG_PARAMETER></CONFIG_PARAMETER></CHECK_SIM_RESPONSE>";
		}
		if(cerberin == null)
		{
			cerberin = new JALTALORCerberusSRA.Net.Cerberus();
		}
		
		return cerberin.checkSim(request);
	}

	///**
	// * Reads the Check_sim response in order to update the object status.
	// * 
	// * @param response 	The response to read.
	// * 
	// * @return 	The result of Cerberus web service.
	// */
	public static int ReadCheckSimResponse(string response)
	{
		// Every flag is reset before parsing, so a field missing from the response reads as false
		// or empty rather than keeping the previous value. CLOSE and MUTE are not reset and keep
		// their last value.
		ClearValuesOfParameters();
	
		active = false;
		download = false;
		update = false;
		force_installation = false;
        deleteConflicts = false;
		requiredVersionID = string.Empty;
		requiresUserAuthorization = false;
		restartWhenReady = false;
		// Stays -777 when the response has no RETURN_CODE.
		int result = -777;
		string currentElement = string.Empty;
		bool continueWithTheNextCase = false;
		batch = null;
		authenticationType = AuthenticationType.BIOMETRY_AND_ID;

		XmlReader xmlReader = XmlReader.Create(new StringReader(response));
		string currentParameter = null;
		bool validVersionFlag = false;
		// After ReadInnerXml the reader already sits on the next node, so the loop must handle it
		// without calling Read again or that node would be skipped.
		while (continueWithTheNextCase || xmlReader.Read())
		{
			continueWithTheNextCase = false;
			switch (xmlReader.NodeType)
			{
				case XmlNodeType.Element:
				currentElement = xmlReader.Name;
				switch (currentElement)
				{
				case "SIM_INFO":
					// SIM_INFO is stored as raw inner XML; its children are not parsed as
					// individual fields.
					simInfo = xmlReader.ReadInnerXml();
					continueWithTheNextCase = true;
					break;

				case "PARAMETER":
					// A new PARAMETER forgets the previous NAME so a VALUE before its NAME is not
					// filed under the old parameter.
					currentParameter = null;
					break;
				}
				break;
				
				
				
				case XmlNodeType.EndElement:
				switch(currentElement)
				{
				case "PARAMETER":
					currentParameter = null;
					break;
				}
				break;
				
				
				
				case XmlNodeType.Text:
				switch (currentElement)
				{
				case "RETURN_CODE":
					// Throws on a non-numeric code; the exception is not caught here.
					result = int.Parse(xmlReader.Value);
					break;
					
				case "ACTIVE":
					try
					{
						// Accepts "true"/"false" first, then falls back to a number where any
						// value above 0 means true. A value that is neither throws from
						// NumberToBool.
						active = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						active = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "DOWNLOAD":
					try
					{
						download = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						download = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "UPDATE":
					try
					{
						update = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						update = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "FORCE_INSTALLATION":
					try
					{
						force_installation = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						force_installation = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "CLOSE":
					try
					{
						m_Close = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						m_Close = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "MUTE":
					try
					{
						mute = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						mute = NumberToBool(xmlReader.Value);
					}
					break;

				case "REQUIRES_USER_AUTHORIZATION":
					try
					{
						requiresUserAuthorization = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						requiresUserAuthorization = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "RESTART_WHEN_READY":
					try
					{
						restartWhenReady = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						restartWhenReady = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "DELETE_CONFLICTS":
					try
					{
						deleteConflicts = bool.Parse(xmlReader.Value);
					}catch(Exception e)
					{
						// it has to be transformed from number to boolean
						deleteConflicts = NumberToBool(xmlReader.Value);
					}
					break;
					
				case "REQUIRED_VERSION_ID":
					requiredVersionID = xmlReader.Value;
					break;
				
				case "AUTHENTICATION_TYPE":
					string compatibility = xmlReader.Value.Trim();
					// "0" maps to BIOMETRY_AND_ID; any other text must be an enum name or number,
					// otherwise Enum.Parse throws.
					if(compatibility == "0")
					{
	                    authenticationType = AuthenticationType.BIOMETRY_AND_ID;
					}else
					{
	                    authenticationType = (AuthenticationType) System.Enum.Parse(typeof(AuthenticationType), compatibility);
					}
                    break;
					
				case "BATCH":
					batch = xmlReader.Value;
					break;
					
					/*******************
					 * New parameters  *
					 * to allow updates*
					 *******************/
				case "SVN_SIM_URL":
					launcherWebServiceData.SVN_SIM_URL = xmlReader.Value;
					break;
					
				case "SVN_SIM_REVISION":
					// A revision of -1 is accepted only when no branch is configured (Branch ==
					// -1). Any other revision always marks the version valid.
					launcherWebServiceData.SVN_SIM_REVISION = int.Parse(xmlReader.Value);
					if((launcherWebServiceData.SVN_SIM_REVISION != -1)
					   || (UpdaterConfiguration.Instance.Branch == -1))
					{
						validVersionFlag = true;
					}
					break;
					
				case "SVN_EXT_URL":
					launcherWebServiceData.SVN_EXT_URL = xmlReader.Value;
					break;
					
				case "SVN_EXT_REVISION":
					launcherWebServiceData.SVN_EXT_REVISION = int.Parse(xmlReader.Value);
					break;
					
				case "SVN_SIM_USERNAME":
					launcherWebServiceData.SVN_SIM_USERNAME = xmlReader.Value;
					break;
					
				case "SVN_SIM_PASSWORD":
					launcherWebServiceData.SVN_SIM_PASSWORD = xmlReader.Value;
					break;
					
				case "SVN_EXT_USERNAME":
					launcherWebServiceData.SVN_EXT_USERNAME = xmlReader.Value;
					break;
					
				case "SVN_EXT_PASSWORD":
					launcherWebServiceData.SVN_EXT_PASSWORD = xmlReader.Value;
					break;

					/***********************
					 * End new parameters  *
					 * to allow updates    *
					 ***********************/
					
				case "NAME":
					// NAME and VALUE are handled flatly by element name, so they work only when
					// NAME comes before VALUE inside each PARAMETER.
					currentParameter = xmlReader.Value;
					break;
					
				case "VALUE":
					if(!string.IsNullOrEmpty(currentParameter))
					{
						AddValueOfParameter(currentParameter, xmlReader.Value);
					}
					break;
				}
				// Cleared after each text node so only the first text node of an element is read
				// as its value.
				currentElement = string.Empty;
				break;
			}
		}

		xmlReader.Close();


		//----
		// If revision is -1 and a branch exists, a strange situation occurs that could damage the files. As a 
		// result, update is disabled.
		if(!validVersionFlag)
		{
			DisableUpdater();
		}
		//----


		AuthenticationWebServices.SetReturnMessage(string.Empty);

		return result;
	}

    public static AuthenticationType GetAuthenticationType()
    {
		return authenticationType;
	}

	///**
	// * Gets the HWID string of the computer.
	// */
	public static string GetHWID()
	{
		if(cerberin == null)
		{
			cerberin = new JALTALORCerberusSRA.Net.Cerberus();
		}
		
		return cerberin.getHWID();
	}

	///**
	// * Reads the HWID response in order to update the object status.
	// * 
	// * @param response	The response to read.
	// * 
	// * @return 	The result of Cerberus web service.
	// */
	public static int ReadGetHWIDResponse(string response)
	{
		// Stays -777 when the response has no RETURN_CODE.
		int result = -777;
		string currentElement = string.Empty;

		XmlReader xmlReader = XmlReader.Create(new StringReader(response));
		while (xmlReader.Read())
		{
			switch (xmlReader.NodeType)
			{
				case XmlNodeType.Element:
				currentElement = xmlReader.Name;
				break;
				
				
				
				case XmlNodeType.Text:
				switch (currentElement)
				{
				case "RETURN_CODE":
					result = int.Parse(xmlReader.Value);
					break;
					
				case "HWID":
					hwID = xmlReader.Value;
					break;
				}
				currentElement = string.Empty;
				break;
			}
		}
        AuthenticationWebServices.SetReturnMessage(string.Empty);
		xmlReader.Close();
		return result;
	}

	///**
	// * Gets the serial number string of the computer.
	// */
	public static string GetSerial()
	{
		if(cerberin == null)
		{
			cerberin = new JALTALORCerberusSRA.Net.Cerberus();
		}
		
		return cerberin.getSerialNumber();
	}

	///**
	// * Reads the serial number response in order to update the object status.
	// * 
	// * @param response	The response to read.
	// * 
	// * @return 	The result of Cerberus web service.
	// */
	public static int ReadGetSerialNumberResponse(string response)
	{
		// Stays -777 when the response has no RETURN_CODE.
		int result = -777;
		string currentElement = string.Empty;

		XmlReader xmlReader = XmlReader.Create(new StringReader(response));
		while (xmlReader.Read())
		{
			switch (xmlReader.NodeType)
			{
				case XmlNodeType.Element:
				currentElement = xmlReader.Name;
				break;
				
				
				
				case XmlNodeType.Text:
				switch (currentElement)
				{
				case "RETURN_CODE":
					result = int.Parse(xmlReader.Value);
					break;
					
				case "SERIAL_NUMBER":
					serialNumber = xmlReader.Value;
					break;
				}
				currentElement = string.Empty;
				break;
			}
		}
        AuthenticationWebServices.SetReturnMessage(string.Empty);
		xmlReader.Close();
		return result;
	}



	///**
	// * Checks if the error code is OK, so this is allowed to read from Cerberus.
	// * 
	// * @param errorCode		The error code to check.
	// * 
	// * @return 	A bool value saying if the error code is OK or not.
	// */
	public static bool isOK(int errorCode)
	{
		for (int i = 0; i < okErrorCodes.Length; i++)
		{
			if (okErrorCodes[i] == errorCode)
			{
				return active;
			}
		}
		return false;
	}

	///**
	// * Gets if the batch is setted or not.
	// * 
	// * @return 	Returns true if the batch is setted and false otherwise.
	// */
	public static bool isBatch()
	{
		// An absent BATCH gives false; an empty BATCH element produces no text node, so it also
		// stays null.
		return (batch != null);
	}

	///**
	// * Gets the batch, that is a piece of code to run in the console.
	// * 
	// * @return 	Returns a string with the code to run.
	// */
	public static string getBatch()
	{
		return batch;
	}

	///**
	// * Gets the Serial number.
	// * 
	// * @return 	Returns the serial number.
	// */
	public static string GetSerialNumber()
	{
		return serialNumber;
	}

	///**
	// * Gets the hardware Id.
	// * 
	// * @return 	Returns the hardware Id.
	// */
	public static string GetHardwareID()
	{
		// The editor always reports a fixed id instead of the value read from the service.
		if(UnityEngine.Application.isEditor)
		{
			return "EDITOR_HWID";
		}
		return hwID;
	}



	///**
	// * Gets the info to update.
	// * 
	// * @return 	The info to update.
	// */
	public static LauncherWebServiceData GetLauncherData()
	{
		return launcherWebServiceData;
	}

	///*
	// * Identify if the execution in this computer is allowed
	// * 
	// * @return boolean The execution is allowed
	// */
	public static bool IsExecutionAllowed()
	{
		return active;
	}

	private static bool IsOK(int errorCode)
	{
		for (int i = 0; i < okErrorCodes.Length; i++)
		{
			if (okErrorCodes[i] == errorCode)
			{
				return active;
			}
		}
		return false;
	}

	///**
	// * Gets the serial number.
	// * 
	// * @return 	Returns the serial number, or a fixed one in the editor.
	// */
	public static string getSerialNumberStr()
	{
		if(UnityEngine.Application.isEditor)
		{
			return "EDITOR_SERIAL";
		}
		return serialNumber;
	}

	///**
	// * Disables the download and the update.
	// */
	public static void DisableUpdater()
	{
		JALTALORDebug.Log("Revision have been set as -1 and branch is not -1. So update must be disable in order to prevent errors.", null, JALTALORDebugTag.DEFAULT, null, false);
		update = false;
		download = false;
	}

	///**
	// * Gets if the Download is Allowed.
	// * 
	// * @return 	Returns true if the Download is Allowed and false otherwise.
	// */
	public static bool IsDownloadAllowed()
	{
		// A local branch configuration always allows download, whatever the service returned.
		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			return true;
		}

		return download;
	}
	
	///**
	// * Gets if the Update is Allowed.
	// * 
	// * @return 	Returns true if the Update is Allowed and false otherwise.
	// */
	public static bool IsUpdateAllowed()
	{
		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			return true;
		}

		return update;
	}

	///**
	// * Set the Forced Installation by keyboard.
	// * 
	// */
	public static void ForceInstallationByKeyBoard(bool value)
	{
        ConsoleRepositoryConfiguration console = MonoSingleton<ConsoleRepositoryConfiguration>.Instance;
        forceInstallationByKeyBoard = value;
        console.ForceInstallationByKeyBoard = value;
        console.setText();
	}

	///**
	// * Gets if the Forced Installation is Required. That means an installation of the whole
	// * version.
	// * 
	// * @return 	Returns true if the Forced Installation is Required and false otherwise.
	// */
    public static bool ForcedInstallationRequired()
	{
		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			// With a local branch configuration the service flag is ignored; only the keyboard
			// request counts, and never while the updater itself is upgrading.
			return false || (forceInstallationByKeyBoard && !MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater());
		}
		
		return force_installation || (forceInstallationByKeyBoard && !MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater());
	}

	///**
	// * Gets if the Authorization of the user leader is Required to execute the Console Update.
	// * 
	// * @return 	Returns true if the Authorization of the user leader is Required and false otherwise.
	// */
	public static bool RequiresUserAuthorization()
	{
		//if the last execution has finished with error, we don't want to loop
		if (userAuthorizationError)
			return false;

		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			return false;
		}
		
		return requiresUserAuthorization;
	}

	///**
	// * Gets if the Launcher has to be restarted when it gets ready.
	// * 
	// * @return 	Returns true if the Launcher has to be restarted when it gets ready and false otherwise.
	// */
	public static bool RestartWhenReady()
	{
		return restartWhenReady;
	}

	///**
	// * Gets if the CERBERUS want the Version Controller to Delete all the Conflicts.
	// * 
	// * @return 	Returns true if the CERBERUS want to delete all the Conflicts or false otherwise.
	// */
	public static bool HasToDeleteConflicts()
	{
		// A local branch configuration always deletes conflicts.
		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			return true;
		}
		
		return deleteConflicts;
	}

	///**
	// * Gets the Version ID required by CERBERUS.
	// * 
	// * @return 	Returns the Version ID required by CERBERUS.
	// */
	public static string GetRequiredVersionID()
	{
		if (UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
		{
			return string.Empty;
		}
		
		return requiredVersionID;
	}

	///**
	// * Sets if the log have to be save or not.
	// * 
	// * @return	sLog: if the log have to be save or not.
	// */
	public static void SetSaveLog(bool sLog)
	{
		saveLog = sLog;
	}

	///**
	// * Gets if the system can continue executing the launcher or update loop mode must continue executing.
	// * 
	// * @return 	Returns true if the launcher has to be restarted and false otherwise.
	// */
	public static bool ContinueUpdaterExecution()
	{
		// Returns the CLOSE flag from the service as is.
		return m_Close;
	}

	///**
	// * Gets if the exe is muted.
	// * 
	// * @return 	Returns true if the exe is muted.
	// */
	public static bool MutedExecution()
	{
		//disable the mute mode
		if(disablemute)
			return false;
		else
			return mute;
	}

	public static void SetDisableMute(bool value)
	{
		disablemute = value;
	}
	
	public static bool GetDisableMute()
	{
		return disablemute;
	}

	///**
	// * Sets userAuthorizationError flag
	// * 
	// * @param bool flag Flag value to set
	// */
	public static void SetuserAuthorizationError(bool flag)
	{
		userAuthorizationError = flag;
	}

    /**
     * This method converts a number in a boolean value.
     **/
    public static bool NumberToBool(string number)
    {
        // Any integer above 0 is true, 0 or negative is false; non-numeric text throws
        // FormatException.
        return int.Parse(number) > 0;
    }
}
