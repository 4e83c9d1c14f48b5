/// <summary>
/// Names the lookup keys for configuration settings, fake web service exchanges and web service
/// response elements, so each key text is written in one place. Every member is a public const
/// string, so its value is copied into each calling assembly when that assembly compiles, and a
/// changed value only reaches callers after they are rebuilt. The sealed class declares nothing
/// else, and callers use the constants without creating an instance.
/// </summary>
public sealed class ConfigurationParamKeys
{
    /// <summary>
    /// The value, not the constant name, is what callers look up, so renaming a constant is
    /// harmless while editing its text changes the key every caller uses.
    /// </summary>
    public const string CONFIG_KEY_BRANCH = "Configuration_Branch";
    public const string CONFIG_KEY_SOUND_MODE = "Configuration_SoundMode";
    public const string CONFIG_KEY_HARDWARE_VERSION = "Configuration_HardwareVersion";
    public const string CONFIG_KEY_TELEMETRY_PATH = "Configuration_TelemetryPath";
    public const string CONFIG_KEY_CLOSE_POPUP_DEFAULT_TIMEOUT = "Configuration_ClosePopupDefaultTimeout";
    public const string CONFIG_KEY_ENABLE_CARDYNAMICS_SETTINGS = "Configuration_EnableCarDynamicsSettings";
    public const string CONFIG_KEY_ENABLE_WEBSERVICES = "Configuration_EnableWebservices";
    public const string CONFIG_KEY_WEBSERVICES_TIMEOUT = "Configuration_WebserviceTimeOut";
    public const string CONFIG_KEY_HIGH_CPU = "Configuration_HighCPU";
    public const string CONFIG_KEY_INPUT_MODULE = "Configuration_InputModule";
    /// <summary>
    /// Has its own value, distinct from CONFIG_KEY_INPUT_MODULE's, so the two input module settings
    /// are stored apart.
    /// </summary>
    public const string CONFIG_KEY_INPUT_MODULE2 = "Configuration_InputModule2";
    public const string CONFIG_KEY_PANEL_ASPECT_RATIO = "Configuration_PanelAspectRatio";
    public const string CONFIG_KEY_PANEL_ORTHOGRAPHIC_SIZE = "Configuration_PanelOrthographicSize";
    public const string CONFIG_KEY_PANEL_X = "Configuration_PanelX";
    public const string CONFIG_KEY_PANEL_Y = "Configuration_PanelY";
    public const string CONFIG_KEY_SIMULATOR_ID = "Configuration_SimulatorID";
    public const string CONFIG_KEY_MOTION_PLATFORM = "Configuration_Motion";
    public const string CONFIG_KEY_TRAFFIC = "Configuration_Traffic";
    public const string CONFIG_KEY_SIMULATION_TIME = "Configuration_SimulationTime";
    public const string CONFIG_KEY_DEMO_TIME = "Configuration_DemoTime";
    public const string CONFIG_KEY_INACTIVITY_TIME = "Configuration_InactivityTime";
    public const string CONFIG_KEY_AUTHENTICATION_KEY = "Configuration_AuthenticationKey";
    public const string CONFIG_KEY_DEBUG = "Configuration_Debug";
    public const string CONFIG_KEY_SHOW_VERSION = "Configuration_ShowVersion";
    /// <summary>
    /// This value has no Configuration_ prefix, and neither do the available exercises,
    /// authentication type and both Editor keys below, so any code that selects keys by that prefix
    /// skips them.
    /// </summary>
    public const string CONFIG_KEY_TRACK_IR_PATH_KEY = "TrackIRPathKey";
    public const string CONFIG_KEY_NETWORK_TYPE = "Configuration_NetworkType";
    public const string CONFIG_KEY_AVAILABLE_EXERCISES = "AvailableExercises";
    public const string CONFIG_KEY_DO_NOT_RESTART_ON_FINISH = "Configuration_doNotRestartOnFinish";

    public const string CONFIG_KEY_MONITORS = "Configuration_Monitors";
    public const string CONFIG_KEY_NET_MODE = "Configuration_NetMode";
    public const string CONFIG_KEY_NET_ADDRESS = "Configuration_NetAddress";
    public const string CONFIG_KEY_NET_PORT = "Configuration_NetPort";

    public const string CONFIG_KEY_ENABLE_HEAD_TRACKING = "Configuration_EnableHeadTracking";
    public const string CONFIG_KEY_QUALITY = "Configuration_Quality";

    public const string CONFIG_KEY_LANGUAGE = "Configuration_Language";
    public const string CONFIG_KEY_AVAILABLE_LANGUAGES = "Configuration_AvailableLanguages";

    public const string CONFIG_KEY_COUNTRY = "Configuration_Country";
    public const string CONFIG_KEY_COUNTRIES = "Configuration_AvailableCountries";

    public const string CONFIG_KEY_PRODUCT = "Configuration_ProductModel";
    public const string CONFIG_KEY_PRODUCT_ROOT = "Configuration_ProductRoot";
    public const string CONFIG_KEY_PRODUCTS = "Configuration_AvailableProductModels";

    public const string CONFIG_KEY_SCENERYS = "Configuration_AvailableScenarios";
    /// <summary>
    /// Unlike the keys around it, this one is named EXERCISE_KEY and its value is upper case with
    /// no prefix.
    /// </summary>
    public const string EXERCISE_KEY_SCENERY = "SCENARIO";

    public const string CONFIG_KEY_PROXY_ATLAS_IMPL = "Configuration_ProxyAtlasImpl";

    public const string CONFIG_KEY_INITIAL_FSM_PATH = "Configuration_DefaultInitialFSM";
    public const string CONFIG_KEY_LOGIN_FSM_PATH = "Configuration_DefaultLoginFSM";

    public const string CONFIG_KEY_BUNDLE_MANIFEST_PATH = "Configuration_BundleManifest_Path";

    public const string CONFIG_KEY_COMPATIBLE_BUNDLE_PRODUCTS = "Configuration_Compatible_Bundle_Products";

    /// <summary>
    /// Differs from KEY_AUTHENTICATIONTYPE below, whose value is AUTHENTICATION_TYPE; the two texts
    /// differ in case and underscores and never match each other.
    /// </summary>
    public const string CONFIG_KEY_AUTHENTICATION_TYPE = "AuthenticationType";

    /// <summary>
    /// These two values use a Debug_ prefix instead of Configuration_.
    /// </summary>
    public const string CONFIG_KEY_NET_WHITE_LIST = "Debug_NetworkWhiteList";
    public const string CONFIG_KEY_LOCALIZATION_DEBUG = "Debug_LocalizationTraceAll";

    public const string CONFIG_KEY_FAKE_GET_ADVERTISERS_REQUEST_KEY = "";
    public const string CONFIG_KEY_FAKE_GET_ADVERTISERS_RESPONSE_KEY = "";
    public const string CONFIG_KEY_FAKE_NOTIFY_VIEWING_REQUEST_KEY = "";
    public const string CONFIG_KEY_FAKE_NOTIFY_VIEWING_RESPONSE_KEY = "";

    public const string CONFIG_KEY_CONNECTION_MANAGER = "Configuration_ConnectionManager";
    public const string CONFIG_KEY_REPLAY_FILE = "Configuration_ReplayFile";

    /// <summary>
    /// Both constants here lack the CONFIG_KEY_ prefix, and their values start with Editor rather
    /// than Configuration_.
    /// </summary>
    public const string KEY_HARDWARE_ID = "EditorHardwareID";
    public const string KEY_SERIAL_NUMBER = "EditorSerialNumber";

    /// <summary>
    /// The two vehicle bundle keys differ only in their Graphics and Physics endings.
    /// </summary>
    public const string KEY_VEHICLEBUNDLE_GRAPHICS_SUFFIX = "Configuration_VehicleBundle_GraphicsSuffix";
    public const string KEY_VEHICLEBUNDLE_PHYSICS_SUFFIX = "Configuration_VehicleBundle_PhysicsSuffix";
    
    public const string CONFIG_KEY_FORCE_SINGLE_INSTANCE = "Configuration_ForceSingleInstance";

	//
	// Keys for the web services
	//
    
    public const string KEY_FakeGetAdvertisersRequestKey = "fakeEndRequest";
    /// <summary>
    /// These fake exchange keys all have camel-case values that start with fake and end in Request
    /// or Response, unlike the upper-case names that start at KEY_CHECKSIMRESPONSE.
    /// </summary>
    public const string KEY_FakeGetAdvertisersResponseKey = "fakeEndResponse";
    public const string KEY_FakeNotifyViewingsRequestKey = "fakeNotifyViewingsRequest";
    public const string KEY_FakeNotifyViewingsResponseKey = "fakeNotifyViewingsResponse";
    public const string KEY_FakeLoginRequestKey = "fakeLoginRequest";
    public const string KEY_FakeLoginResponseKey = "fakeLoginResponse";
    public const string KEY_FakeLogoutRequestKey = "fakeLogoutRequest";
    public const string KEY_FakeLogoutResponseKey = "fakeLogoutResponse";
    public const string KEY_FakeBeginRequestKey = "fakeBeginRequest";
    public const string KEY_FakeBeginResponseKey = "fakeBeginResponse";
    public const string KEY_FakeEndRequestKey = "fakeGetAdvertisersRequest";
    public const string KEY_FakeEndResponseKey = "fakeGetAdvertisersResponse";
    public const string KEY_FakeSaveStudentPictureRequestKey = "fakeSaveStudentPictureRequest";
    public const string KEY_FakeSystemCheckRequestKey = "fakeSystemCheckRequest";
    public const string KEY_FakeSystemCheckResponseKey = "fakeSystemCheckResponse";
    /// <summary>
    /// The check-sim, serial number and HWID keys list all six requests first and then the six
    /// responses in the same order, each call with a Launcher variant.
    /// </summary>
    public const string KEY_FakeCheckSimRequestKey = "fakeCheckSimRequest";
    public const string KEY_FakeCheckSimLauncherRequestKey = "fakeCheckSimLauncherRequest";
    public const string KEY_FakeGetSerialNumberLauncherRequestKey = "fakeGetSerialNumberLauncherRequest";
    public const string KEY_FakeGetSerialNumberRequestKey = "fakeGetSerialNumberRequest";
    public const string KEY_FakeGetHWIDLauncherRequestKey = "fakeGetHWIDLauncherRequest";
    public const string KEY_FakeGetHWIDRequestKey = "fakeGetHWIDRequest";
    public const string KEY_FakeCheckSimResponseKey = "fakeCheckSimResponse";
    public const string KEY_FakeCheckSimLauncherResponseKey = "fakeCheckSimLauncherResponse";
    public const string KEY_FakeGetSerialNumberLauncherResponseKey = "fakeGetSerialNumberLauncherResponse";
    public const string KEY_FakeGetSerialNumberResponseKey = "fakeGetSerialNumberResponse";
    public const string KEY_FakeGetHWIDLauncherResponseKey = "fakeGetHWIDLauncherResponse";
    public const string KEY_FakeGetHWIDResponseKey = "fakeGetHWIDResponse";
    /// <summary>
    /// From here every value is upper case.
    /// </summary>
    public const string KEY_CHECKSIMRESPONSE = "CHECK_SIM_RESPONSE";
    public const string KEY_GETSERIALNUMBERRESPONSE = "GET_SERIAL_NUMBER_RESPONSE";
    public const string KEY_GETHWIDRESPONSE = "GET_HWID_RESPONSE";
    public const string KEY_ERRORRESPONSE = "CHECKSIMNET4_RESPONSE";
    /// <summary>
    /// SMKDiagnosticTool.ReadCheckParametersResponse compares each element name with this value and
    /// reads that element's text with int.Parse as its return code, so text that is not an integer
    /// throws a FormatException there.
    /// </summary>
    public const string KEY_RETURNCODE = "RETURN_CODE";
    public const string KEY_RETURNMESSAGE = "RETURN_MESSAGE";
    public const string KEY_SERIALNUMBER = "SERIAL_NUMBER";
    public const string KEY_HWID = "HWID";
    public const string KEY_ACTIVE = "ACTIVE";
    public const string KEY_AUTHENTICATIONTYPE = "AUTHENTICATION_TYPE";
    /// <summary>
    /// Same text as the BATCH field name of LauncherWebServiceData.
    /// </summary>
    public const string KEY_BATCH = "BATCH";
    public const string KEY_UPDATE = "UPDATE";
    public const string KEY_SIMINFO = "SIM_INFO";
}
