/// <summary>
/// Holds string constants for product-level settings, each value being Product_ followed by a name,
/// while ConfigurationParamKeys keeps the Configuration_ keys. All members are public const
/// strings, so each value is copied into callers when they compile, and a changed value only
/// reaches them after they are rebuilt. The sealed class declares nothing else.
/// </summary>
public sealed class ProductParamKeys
{
    public const string PRODUCT_ID = "Product_Id";
    public const string PRODUCT_KEY = "Product_Key";
    /// <summary>
    /// These FSM prefab keys are separate from ConfigurationParamKeys' default initial and login
    /// FSM keys, whose values start with Configuration_Default.
    /// </summary>
    public const string PRODUCT_SIMULATOR_FSM_PREFAB_NAME = "Product_SimulatorFsmPrefabName";
    public const string PRODUCT_LOGIN_FSM_PREFAB_NAME = "Product_LoginFsmPrefabName";
    public const string PRODUCT_LOGO_FILENAME = "Product_LogoFileName";
    public const string PRODUCT_SPRITE_FILENAME = "Product_SpriteFileName";
    public const string PRODUCT_ICON_FILENAME = "Product_IconFileName";
    public const string PRODUCT_MENU_FILEPATH = "Product_MenuFilePath";
    /// <summary>
    /// The two keys after this one shorten Instructor to Inst in both name and value, so search for
    /// InstVehicle when tracing them.
    /// </summary>
    public const string PRODUCT_INSTRUCTOR_VEHICLE = "Product_InstructorVehicle";
    public const string PRODUCT_INSTVEHICLE_TRANSMISSION = "Product_InstVehicle_Transmission";
    public const string PRODUCT_INSTVEHICLE_BILLBOARD = "Product_InstVehicle_Billboard";
    public const string PRODUCT_INFRACTIONS_FILENAME = "Product_InfractionsFileName";
    public const string PRODUCT_UPDATER_PATH = "Product_UpdaterPath";
    public const string PRODUCT_CONNECTION_MANAGER_PATH = "Product_ConnectionManagerPath";
    public const string PRODUCT_CONNECTION_MANAGER_NAME = "Product_ConnectionManagerName";
    public const string PRODUCT_LOCUTION_PREFIX = "Product_LocutionPrefix";
    public const string PRODUCT_ATLAS_PREFIX = "Product_AtlasPrefix";
    public const string PRODUCT_ATLAS_AULA_PREFIX = "Product_AtlasAulaPrefix";
    public const string PRODUCT_TAKE_STUDENT_PICTURE = "Product_TakeStudentPicture";
    public const string PRODUCT_EXIT_IF_NOSESSION_SCHEDULED = "Product_ExitIfNoSessionScheduled";
    public const string PRODUCT_RETURN_TO_MAINMENU_WHEN_END = "Product_ReturnToMainMenuWhenEnd";
    public const string PRODUCT_NOTIFY_NOMORE_DEMOS_ALLOWED = "Product_NotifyNoMoreDemosAllowed";
    public const string PRODUCT_SHOW_INFRACTION_DESCRIPTIONS = "Product_ShowInfractionDescriptions";
    public const string PRODUCT_REJECT_UNSUBSCRIBED_STUDENTS  = "Product_RejectUnsubscribedStudents";
    public const string PRODUCT_ENABLE_WEBCAM = "Product_EnableWebcam";
    /// <summary>
    /// Both values end in ProfileType although the constant names end in TYPE; callers look up the
    /// value text.
    /// </summary>
    public const string PRODUCT_STUDENT_TYPE = "Product_StudentProfileType";
    public const string PRODUCT_INSTRUCTOR_TYPE = "Product_InstructorProfileType";
    public const string PRODUCT_SHOW_TRANSMISSION_TYPE = "Product_ShowTransmissionType";
    public const string PRODUCT_SHOW_LOAD = "Product_ShowLoad";
    public const string PRODUCT_SHOW_LOAD_TYPE = "Product_ShowLoadType";
    public const string PRODUCT_WELCOME_MESSAGES = "Product_WelcomeMessages";
    public const string PRODUCT_GOODBYE_MESSAGES = "Product_GoodbyeMessages";
    public const string PRODUCT_FREE_EXERCISE_PREFABNAME = "Product_FreeExercisePrefabName";
    public const string PRODUCT_RUN_EXERCISE_FOR_DEMO = "Product_RunExerciseForDemo";
    public const string PRODUCT_DEMO_EXERCISE_PREFABNAME = "Product_DemoExercisePrefabName";
    public const string PRODUCT_DEMO_BLOCK_ID = "Product_DemoBlockID";
    public const string PRODUCT_DEMO_EXERCISE_ID = "Product_DemoExerciseID";
    public const string PRODUCT_CALIBRATION_BLOCK = "Product_CalibrationBlock";
    public const string PRODUCT_SHORT_CALIBRATION_BLOCK = "Product_ShortCalibrationBlock";
    public const string PRODUCT_CPFDIGITS = "Product_CPFDigits";
    public const string PRODUCT_CONFIGURATION_PARAMS = "Product_ConfigurationParams";
    /// <summary>
    /// These three values carry the Product_ prefix and differ from ConfigurationParamKeys'
    /// Configuration_AvailableLanguages, Configuration_AvailableCountries and AvailableExercises,
    /// so product lists and configuration lists sit under separate keys.
    /// </summary>
    public const string PRODUCT_AVAILABLE_LANGUAGES = "Product_AvailableLanguages";
    public const string PRODUCT_AVAILABLE_COUNTRIES = "Product_AvailableCountries";
    public const string PRODUCT_AVAILABLE_EXERCISES = "Product_AvailableExercises";
}
