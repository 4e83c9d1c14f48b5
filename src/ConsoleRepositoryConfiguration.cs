/*
 * Gathers updater and repository settings pushed in through write-only properties, formats them
 * into one text block with setText, and draws that block plus a red list of logged messages in a
 * scrolling GUI area. Callers set the properties and then call setText to refresh the snapshot.
 * Nothing is re-read each frame, so a property change shows only after the next setText. Log and
 * ClearConsole manage the message list apart from the snapshot. OnGUI draws only when
 * enableConsole is set and the UpdaterStatus that Start fetches reports showAdditionaltext.
 */
using UnityEngine;

/// <summary>
/// CONSOLE DEVELOPER
/// --> Print important parameters about Update process
/// </summary>
public class ConsoleRepositoryConfiguration : MonoSingleton<ConsoleRepositoryConfiguration>
{
	/// <summary>
	/// Fetched in Start and read by ViewConsole, so OnGUI relies on Start having run first.
	/// </summary>
	UpdaterStatus status;
	/// <summary>
	/// Optional; when set, its enabled flag follows the console's visibility in both Start and
	/// EnableConsole.
	/// </summary>
	public GUITexture background = null;
	/// <summary>
	/// Screen-space area of the console, computed once in Start from RectSize.
	/// </summary>
	Rect consoleRect;

	//Exist Branch?
	private int _branch = -1;

	//Repository Revisions
	private string _simulatorURL = string.Empty;
	private string _updaterURL = string.Empty;
	private string _simulatorRevision = string.Empty;
	private string _UpdaterRevision = string.Empty;

	//Console Repository
	private string _Download = string.Empty;
	/// <summary>
	/// These flag fields hold the text of bool.ToString, so they print True or False; an empty
	/// string means that setter was never called.
	/// </summary>
	private string _Update = string.Empty;
	private string _Active = string.Empty;
	private string _ForceInstallation = string.Empty;
	/// <summary>
	/// Starts as lowercase false, while its setter writes bool.ToString, which gives True or False.
	/// </summary>
	private string _ForceInstallationByKeyBoard = "false";
	private string _RequiresUserAuthorization = string.Empty;
	private string _Close = string.Empty;
	private string _RequiredVersion = string.Empty;
	private string _AuthenticationType = string.Empty;
	private string _EnableWebservices = string.Empty;
	private string _SoftwareType = string.Empty;

	/// <summary>
	/// setText prints this only when it is not empty.
	/// </summary>
	private string _826Error = string.Empty;
	//Config
	private bool _ConfigParsed = true;
	private bool _ExistConfig = true;

	//SimulatorConfiguration
	private string[] _availableLanguages = new string[] { "Not Ready" };	
	/// <summary>
	/// Each list starts as a single placeholder entry and is replaced whole by its setter; setters
	/// must not pass null, since printArray reads Length.
	/// </summary>
	private string[] _availableCountries = new string[] { "Not Ready" };	
	private string[] _availableProducts = new string[] { "Not Ready" };	
	private string[] _availableExercises = new string[] { "Not Ready" };	
	private string[] _availableScenarios = new string[] { "Not Ready" };	
	private string[] _availableVehicles = new string[] { "Not Ready" };

	//2.4 ERRORS List
	System.Collections.Generic.List<string> _FailureList = new System.Collections.Generic.List<string>();


	/// <summary>
	/// Snapshot built by setText; OnGUI appends FailureRepo to it when drawing.
	/// </summary>
	private string consoleText = string.Empty;
	/// <summary>
	/// Bold red rich-text block rebuilt by Log from _FailureList and emptied by ClearConsole.
	/// </summary>
	private string FailureRepo = string.Empty;
	public int bufferLimit = 48;
	public int fontSize = 11;
	/// <summary>
	/// Console area as fractions of the screen: x and y give the top-left corner, z the width and w
	/// the height. On a 1920x1080 screen the defaults give a rect at (961.92, 270) of size 480 x
	/// 810.
	/// </summary>
	public Vector4 RectSize = new Vector4(0.501f, 0.25f, 0.25f, 0.75f);

	GUIStyle consoleStyle = new GUIStyle();
	bool enableConsole = true;
	string ConsoleTitle = "<b><size=16>Repository Status:</size></b>";
	/// <summary>
	/// Kept across frames so the user's scroll offset survives each OnGUI call.
	/// </summary>
	Vector2 scrollPosition = Vector2.zero;

	#region Properties
	//Branch
	public int branch
	{
		set
		{
			_branch = value;
		}
	}
	//Simulator
	public string simulatorURL
	{
		set
		{
			_simulatorURL = value;
		}
	}
	//Updater
	public string updaterURL
	{
		set
		{
			_updaterURL = value;
		}
	}
	//Simulator
	public string simulatorRevision
	{
		set
		{
			_simulatorRevision = value;
		}
	}
	//Updater
	public string UpdaterRevision
	{
		set
		{
			_UpdaterRevision = value;
		}
	}
	//SimulatorDownload
	public bool Download
	{
		set
		{
			_Download = value.ToString();
		}
	}
	//Update Allowed
	public bool UpdateAllowed
	{
		set
		{
			_Update = value.ToString();
		}
	}
	//SimulatorActive
	public bool Active
	{
		set
		{
			_Active = value.ToString();
		}
	}
	//Simulator Force Installation
	public bool ForceInstallation
	{
		set
		{
			_ForceInstallation = value.ToString();
		}
	}
	//Simulator Force Installation
	public bool ForceInstallationByKeyBoard
	{
		set
		{
			_ForceInstallationByKeyBoard = value.ToString();
		}
	}
	//Simulator Requires User Authorization
	public bool RequiresUserAuthorization
	{
		set
		{
			_RequiresUserAuthorization = value.ToString();
		}
	}
	//SimulatorClose
	public bool Close
	{
		set
		{
			_Close = value.ToString();
		}
	}

	//RepositorySimulatorExe
	public string RequiredVersion
	{
		set
		{
			_RequiredVersion = value;
		}
	}
	//Authentication
	public string AuthenticationType
	{
		set
		{
			_AuthenticationType = value;
		}
	}
	//Webservices
	public string EnableWebservices
	{
		set
		{
			_EnableWebservices = value;
		}
	}
	//SimulatorType
	public string SoftwareType
	{
		set
		{
			_SoftwareType = value;
		}
	}

	//Simulator 826 Disabled
	public string Eight26Error
	{
		set
		{
			_826Error = value;
		}
	}

	//ConfigParsed
	public bool ConfigParsed
	{
		set
		{
			_ConfigParsed = value;
		}
	}

	//ExistConfig
	public bool ExistConfig
	{
		set
		{
			_ExistConfig = value;
		}
	}

	//Languages
	public string[] availableLanguages
	{
		set
		{
			_availableLanguages = value;
		}
	}
	//Countries
	public string[] availableCountries
	{
		set
		{
			_availableCountries = value;
		}
	}
	//Products
	public string[] availableProducts
	{
		set
		{
			_availableProducts = value;
		}
	}
	//Exercises
	public string[] availableExercises
	{
		set
		{
			_availableExercises = value;
		}
	}
	//Scenarios
	public string[] availableScenarios
	{
		set
		{
			_availableScenarios = value;
		}
	}
	//Vehicles
	public string[] availableVehicles
	{
		set
		{
			_availableVehicles = value;
		}
	}

	//Console State
	public bool ViewConsole
	{
		get
		{
			// Reads the UpdaterStatus fetched in Start, so it needs Start to have run.
			return status.showAdditionaltext;
		}
	}
	#endregion
	/// <summary>
	/// Add Messages to Log
	/// </summary>
	public void Log(string message, bool bold = false, bool italic = false)
	{


		// Each non-empty message stays in the list, and the whole red block is rebuilt from it, so
		// the cost grows with the number of messages.
		// Null or empty messages are dropped and leave the block unchanged.
		if (!string.IsNullOrEmpty(message))
		{
			_FailureList.Add(message);

            // Build Failure List
            FailureRepo = string.Empty;
            for (int i = 0; i < _FailureList.Count; i++)
            {
                // Each entry becomes one line, wrapped in bold and red rich-text tags and followed
                // by a newline.
                FailureRepo += "<b><color=Red>" + _FailureList[i] + "</color></b>";
                FailureRepo = FailureRepo + "\n";
            }

		}
	}
	/// <summary>
	/// Clear Console Buffer
	/// </summary>
	public void ClearConsole()
	{
		// Empties both the list and the rendered block, so the next Log starts a fresh block.
		_FailureList.Clear();
		FailureRepo = string.Empty;
	}

	/// <summary>
	/// Hides or shows both the drawn console and the optional background; OnGUI still also requires
	/// ViewConsole.
	/// </summary>
	public void EnableConsole(bool view)
	{
		enableConsole = view;

		if (background != null)
			background.enabled = view;
	}

	/// <summary>
	/// Rebuilds the whole snapshot from the current field values, in the printed order; call it
	/// after setting properties, because OnGUI only draws the last snapshot.
	/// </summary>
	public void setText()
	{
		// The two leading newlines push the values down beneath the title caption that OnGUI draws
		// at the same top edge.
		consoleText = "\n\n";
		consoleText = consoleText + "DataPath: " + Application.dataPath  + "\n";
		// Prints -1 until the branch setter is called.
		consoleText += "Branch: " + _branch + "\n";
		consoleText = consoleText + "Simulator -> Revision: " + _simulatorRevision + "\tURL: " + _simulatorURL + "\n";
		consoleText = consoleText + "Updater -> Revision: " + _UpdaterRevision + "\tURL: " + _updaterURL + "\n";
		// Each section ends with a separator line of 30 dashes.
		consoleText = consoleText + new string('-', 30) + "\n";
		// These seven flags share one line, separated by three spaces, and the Close entry ends
		// it.
		consoleText = consoleText + "Download: " + _Download + "   ";
		consoleText = consoleText + "Update: " + _Update + "   ";
		consoleText = consoleText + "Active: " + _Active + "   ";
		consoleText = consoleText + "Force Installation: " + _ForceInstallation + "   ";
		consoleText = consoleText + "Force Installation by KeyBoard: " + _ForceInstallationByKeyBoard + "   ";
		consoleText = consoleText + "Requires User Authorization: " + _RequiresUserAuthorization + "   ";
		consoleText = consoleText + "Close: " + _Close + "   \n";
		consoleText = consoleText + new string('-', 30) + "\n";
		consoleText = consoleText + "Required Version: " + _RequiredVersion + "   \n";
		consoleText = consoleText + "Authentication Type: " + _AuthenticationType + "   \n";
		consoleText = consoleText + "Enable Webservices: " + _EnableWebservices + "   \n";
		consoleText = consoleText + "SoftwareType: " + _SoftwareType + "   \n";
		consoleText = consoleText + new string('-', 30) + "\n";

		//Config
		consoleText = consoleText + "Exist Config.xml: " + _ExistConfig.ToString() + "\n";
		consoleText = consoleText + "Config.xml Parsed: " + _ConfigParsed.ToString() + "\n";
		if (!string.IsNullOrEmpty(_826Error))
			consoleText = consoleText + "Error 8.26: " + _826Error + "\n";
		consoleText = consoleText + new string('-', 30) + "\n";

		consoleText = consoleText + "AvailableLanguages: " + printArray(_availableLanguages) + "\n";
		consoleText = consoleText + "AvailableCountries: " + printArray(_availableCountries) + "\n";
		consoleText = consoleText + "AvailableProducts: " + printArray(_availableProducts) + "\n";
		consoleText = consoleText + "AvailableExercises: " + printArray(_availableExercises) + "\n";
		consoleText = consoleText + "AvailableScenarios: " + printArray(_availableScenarios) + "\n";
		consoleText = consoleText + "AvailableVehicles: " + printArray(_availableVehicles) + "\n";
		// Two separators end the snapshot, right before the failure block that OnGUI appends.
		consoleText = consoleText + new string('-', 30) + "\n";
		consoleText = consoleText + new string('-', 30) + "\n";
	}

	/// <summary>
	/// Joins the items with a comma and a space and no trailing separator, so a, b, c; an empty
	/// array gives an empty string.
	/// </summary>
	private string printArray(string[] array)
	{
		string returnedString = string.Empty;
		for (int i = 0; i < array.Length; i++)
		{
			returnedString += array[i];
			if ((i + 1) != array.Length)
				returnedString += ", ";
		}
		return returnedString;
	}

	// Use this for initialization
	void Start()
	{
		// Stored for ViewConsole, which OnGUI reads every frame.
		status = MonoSingleton<UpdaterStatus>.Instance;

		consoleStyle.fontSize = fontSize;

		// Computed once here, so the area does not follow later changes in screen size.
		consoleRect = new Rect(RectSize.x * Screen.width, RectSize.y * Screen.height, RectSize.z * Screen.width, RectSize.w * Screen.height);
		consoleStyle.alignment = TextAnchor.UpperLeft;
		consoleStyle.normal.textColor = Color.white;

		// Brings the background in line with enableConsole at startup.
		if (background != null)
			background.enabled = enableConsole;
	}
	void OnGUI()
	{
		// Both the local switch and the updater's showAdditionaltext must be true.
		if (enableConsole && ViewConsole)
		{
			GUIContent content = new GUIContent(consoleText + FailureRepo);

			// The content height is measured with consoleStyle at the console width and then
			// rounded, so the view scrolls only when the text is taller than consoleRect.
			scrollPosition = GUI.BeginScrollView(consoleRect, scrollPosition,
				new Rect(0, 0, consoleRect.width, Mathf.Round(consoleStyle.CalcHeight(content, consoleRect.width))));

			//A Little Box Description to ScrollView
			GUI.Box(new Rect(0, 0, consoleRect.width, Mathf.Round(consoleStyle.CalcHeight(content, consoleRect.width))), ConsoleTitle);

			// The Box and the TextArea use the same measured height, so the caption box spans the
			// full scroll content behind the text.
			GUI.TextArea(new Rect(0, 0, consoleRect.width, Mathf.Round(consoleStyle.CalcHeight(content, consoleRect.width))), consoleText + FailureRepo, this.consoleStyle);

			GUI.EndScrollView();
		}

	}
}
