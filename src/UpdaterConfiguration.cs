/*
 * Loads the terminal configuration once, keeps it as a shared static instance, and lets a second
 * set of saved parameters override many of its values when they are read. On first access,
 * Instance reads config.xml from the working directory. If that file is missing, it copies the one
 * under RecoveryData into place and reads that. If neither exists, it builds a default through the
 * factory. It then loads the saved-parameter dictionary into the static SimFleetConfiguration,
 * which most getters check before their own field. Path-related setters also push their value into
 * RepositoryStructure, so deserializing the file updates that structure as a side effect.
 * SaveXmlConfigFile writes the fields back, encrypting the file outside the editor just as
 * ReadXmlConfigFile decrypts it there.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

//!UpdaterConfiguration xml serializable configuration class.
/*!
  This class represeents the configuration data
  needed by the updater and the configurator for
  configure a terminal.
*/
public class UpdaterConfiguration
{

    /// <summary>
    /// Cached result of Instance. If ReadXmlConfigFile returns null, this stays null and the next
    /// access to Instance runs the whole lookup again, including reloading the saved parameters.
    /// </summary>
    private static UpdaterConfiguration instance;

    #region xml_attributes
    /// <summary>
    /// Saved-parameter overrides shared by every instance, keyed mostly as "Configuration_" plus a
    /// setting name. It is null until LoadSimFleetConfiguration succeeds, which is why every getter
    /// checks it for null before ContainsKey.
    /// </summary>
    public static Dictionary<string, string> SimFleetConfiguration;

    // 0 = false, 1 = true, -1 = not defined by user?
    private int _Branch = -1;

    // 0 = false, 1 = true
    private int _Debug;

    /// <summary>
    /// Default of -1 is what GetSoftwareType returns as the string "-1" when no product software
    /// type has been set and the file gives no value.
    /// </summary>
    private int _SoftwareType = -1;

    /// <summary>
    /// Has no public property, so XmlSerializer never writes or reads it; it lives only in memory
    /// through SetSoftwareType and takes precedence over _SoftwareType whenever it is non-empty.
    /// </summary>
    private string productSoftwareType = String.Empty;

    /// <summary>
    /// Although PublishState has no XmlElement attribute, it is a public read/write property, so
    /// XmlSerializer still reads and writes it as an element.
    /// </summary>
    private bool _PublishState = false;

    /// <summary>
    /// Raw stored value; the MaxThreads getter raises anything below 1 to 1, so a zero or negative
    /// value here never reaches callers.
    /// </summary>
    private int _MaxThreads = 20;

    // repository url
    private string _repository_url = String.Empty;

    // user for repository connection   
    private string _username = String.Empty;

    // password for repository connection
    private string _password = String.Empty;

    // repository's folder when project is stored
    private string _svn_path = String.Empty;

    // project's name (repository's folder)
    private string _svn_name = String.Empty;

    // local directory that be used to store the project on local computer
    private string _root_path = String.Empty;

    // application's name, must ended with '.exe' e.g. 'Product01.exe'
    private string _sim_name = String.Empty;

    // arguments that can be given to project to stand-alone run
    private string _sim_args = String.Empty;

    // kind of mode to run project internally on the local computer
    private bool _hide_windows = true;

    /// <summary>
    /// Each of the first five of these fields has a setter that also forwards the value to
    /// RepositoryStructure, and Language does the same; the rest only store the value.
    /// </summary>
    private string _ApplicationPath = String.Empty;
    private string _Bundles = String.Empty;
    private string _Common = String.Empty;
    private string _Country = String.Empty;
    private string _Language = String.Empty;
    private string _Product = String.Empty;
    private string _ProductRoot = String.Empty;
    private string _EnableWebservices = String.Empty;
    private string _WebserviceTimeOut = String.Empty;
    private string _Monitors = String.Empty;
    private string _ProxyAtlasImpl = String.Empty;
    private string _DefaultInitialFsm = String.Empty;

    private string _DefaultLoginFsm = String.Empty;

    /// <summary>
    /// Stays null unless the XML file supplies the array or it is set in code; the getter can
    /// return this null when no override key exists.
    /// </summary>
    private string[] _BundleManifestPath;

    private string _AuthenticationType = String.Empty;

    private string _NetMode = String.Empty;

    private string _NetAddress = String.Empty;

    private string _NetPort = String.Empty;

    private string _ForceSingleInstance = String.Empty;

    /// <summary>
    /// Hold raw XML elements copied from the config file as nodes, so their contents are kept as
    /// markup rather than parsed into typed values.
    /// </summary>
    private XmlNode _FakeCheckSimRequest;
    private XmlNode _FakeCheckSimResponse;
    private XmlNode _FakeSerialNumberRequest;
    private XmlNode _FakeSerialNumberResponse;
    private XmlNode _FakeHWIDRequest;
    private XmlNode _FakeHWIDResponse;

    private string[] _AvailableCountries;

    private string[] _AvailableLanguages;

    private string[] _AvailableProductModels;

    private string[] _AvailableScenerys;

    private string[] _AvailableExercises;

    private string[] _AvailableVehicles;

    /// <summary>
    /// Captured when the object is constructed; field initializers run before XmlSerializer calls
    /// any setter, so the path setters can rely on it during deserialization.
    /// </summary>
    private RepositoryStructure repositoryStructure = RepositoryStructure.Instance;

    #endregion xml_attributes

    #region public_properties
    /// <summary>
    /// Gets a UpdaterConfiguration instance.
    /// </summary>
    public static UpdaterConfiguration Instance
    {
        get
        {
            if (instance == null)
            {
                try
                {
                    // The relative path resolves against the process working directory, not the
                    // executable's folder.
                    if (FileManagerFacade.Instance.existFile(".\\config.xml"))
                    {
                        instance = ReadXmlConfigFile(".\\config.xml");
                    }
                    else
                    {
                        if (FileManagerFacade.Instance.existFile(".\\RecoveryData\\config.xml"))
                        {
                            // The recovery copy is first copied into place as .\config.xml, so
                            // this read and later lookups use the restored main file.
                            FileManagerFacade.Instance.copyFile(".\\RecoveryData\\config.xml", ".\\config.xml");
                            instance = ReadXmlConfigFile(".\\config.xml");
                        }
                        else
                        {
                            // Reached only when neither file exists; the defaults are built in
                            // memory and this branch writes nothing to disk.
                            instance = new UpdaterConfigurationFactory().CreateDefaultUpdaterConfiguration();
                        }
                    }
                }
                catch (Exception e)
                {
                    // On any exception during lookup, the repository console is marked as not
                    // parsed, its text is refreshed and the error is logged; instance keeps
                    // whatever value was assigned before the failure, possibly null.
                    ConsoleRepositoryConfiguration consoleRepositoryConfiguration = ConsoleRepositoryConfiguration.Instance;
                    consoleRepositoryConfiguration.ConfigParsed = false;
                    consoleRepositoryConfiguration.setText();
                    ConsoleAnimateText.Instance.LogError(e.ToString());
                }

                // Runs after both the success and the failure path, so overrides are loaded even
                // when the XML could not be read.
                LoadSimFleetConfiguration();
            }

            return instance;
        }
    }

    /// <summary>
    /// Replaces the static override dictionary with the saved "Configuration" parameters and logs
    /// every key and value. If the read throws, the earlier dictionary is kept, which is null the
    /// first time. It returns the static field either way, so callers can reload overrides at any
    /// time.
    /// </summary>
    public static Dictionary<string, string> LoadSimFleetConfiguration()
    {
        ConsoleAnimateText log = ConsoleAnimateText.Instance;

        try
        {
            SimFleetConfiguration = SavedParametersManager.ReadFileParameters("Configuration");
            // If ReadFileParameters returns null instead of throwing, the field becomes null and
            // this Keys access throws, which the catch below logs.
            log.Log("UpdaterConfiguration: Success loading simfleet configuration. " + SimFleetConfiguration.Keys.Count);
            foreach (string key in SimFleetConfiguration.Keys)
            {
                log.Log("UpdaterConfiguration: simfleet configuration: key-> " + key + " value -> " + SimFleetConfiguration[key]);
            }
        }
        catch (System.Exception e)
        {
            log.Log("UpdaterConfiguration: Error loading simfleet configuration. " + e.ToString());
        }

        return SimFleetConfiguration;
    }


    /// <summary>
    /// A value of -1, the field default, means the file did not set it; UseLocalBranchConfiguration
    /// tests for exactly that.
    /// </summary>
    [XmlElement]
    public int Branch
    {
        get
        {
            return this._Branch;
        }
        set
        {
            this._Branch = value;
        }
    }

    /// <summary>
    /// "True" to publish curriculum state, "False" to not publish.
    /// </summary>
    public bool PublishState
    {
        get
        {
            return this._PublishState;
        }
        set
        {
            this._PublishState = value;
        }
    }


    [XmlElement]
    public int Debug
    {
        get
        {
            return this._Debug;
        }
        set
        {
            // Only a value of 1 turns the extra status text on; any other value, including -1,
            // turns it off. The side effect also happens while the file is being deserialized.
            MonoSingleton<UpdaterStatus>.Instance.showAdditionaltext = (value==1);
            this._Debug = value;
        }
    }

    [XmlElement]
    public int SoftwareType
    {
        get
        {
            return this._SoftwareType;
        }
        set
        {
            this._SoftwareType = value;
        }
    }

    /// <summary>
    /// Maximum threads running simultaneous to download bundles.
    /// </summary>
    [XmlElement]
    public int MaxThreads
    {
        get
        {
            // For example, a stored 0 or -5 yields 1 and a stored 20 yields 20. Saving serializes
            // through this getter, so a stored 0 is written back to the file as 1.
            return Mathf.Max(_MaxThreads, 1);
        }
        set
        {
            this._MaxThreads = value;
        }
    }

    [XmlElement]
    public string repository_url
    {
        get
        {
            return this._repository_url;
        }
        set
        {
            this._repository_url = value;
        }
    }


    [XmlElement]
    public string username
    {
        get
        {
            return this._username;
        }
        set
        {
            this._username = value;
        }
    }


    [XmlElement]
    public string password
    {
        get
        {
            return this._password;
        }
        set
        {
            this._password = value;
        }
    }

    [XmlElement]
    public string svn_path
    {
        get
        {
            return this._svn_path;
        }
        set
        {
            this._svn_path = value;
        }
    }


    [XmlElement]
    public string svn_name
    {
        get
        {
            return this._svn_name;
        }
        set
        {
            this._svn_name = value;
        }
    }


    [XmlElement]
    public string root_path
    {
        get
        {
            return this._root_path;
        }
        set
        {
            this._root_path = value;
        }
    }


    [XmlElement]
    public string sim_name
    {
        get
        {
            return this._sim_name;
        }
        set
        {
            this._sim_name = value;
        }
    }


    [XmlElement]
    public string sim_args
    {
        get
        {
            return this._sim_args;
        }
        set
        {
            this._sim_args = value;
        }
    }


    [XmlElement]
    public bool hide_windows
    {
        get
        {
            return this._hide_windows;
        }
        set
        {
            this._hide_windows = value;
        }
    }


    [XmlElement]
    public string ApplicationPath
    {
        get
        {
            return this._ApplicationPath;
        }
        set
        {
            // Updates RepositoryStructure before storing the field, so loading the XML also
            // configures the repository's application path.
            repositoryStructure.SetApplicationRelativePath(value);
            this._ApplicationPath = value;
        }
    }


    [XmlElement]
    public string Bundles
    {
        get
        {
            return this._Bundles;
        }
        set
        {
            repositoryStructure.SetBundlesRelativePath(value);
            this._Bundles = value;
        }
    }


    [XmlElement]
    public string Common
    {
        get
        {
            return this._Common;
        }
        set
        {
            repositoryStructure.SetCommonRelativePath(value);
            this._Common = value;
        }
    }


    [XmlElement]
    public string Country
    {
        get
        {
            // The override only affects reads. The setter still stores the given value and passes
            // it to RepositoryStructure, so RepositoryStructure holds the file's country even when
            // this getter returns the saved-parameter one.
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_Country"))
            {
                return SimFleetConfiguration["Configuration_Country"];
            }
            return this._Country;
        }
        set
        {
            repositoryStructure.SetCountryRelativePath(value);
            this._Country = value;
        }
    }


    [XmlElement]
    public string Language
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_Language"))
            {
                return SimFleetConfiguration["Configuration_Language"];
            }

            return this._Language;
        }
        set
        {
            repositoryStructure.SetLanguagePath(value);
            this._Language = value;
        }
    }


    [XmlElement]
    public string Product
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_ProductModel"))
            {
                // Logs on every read that uses the override, since the value is looked up again
                // each time rather than cached.
                ConsoleAnimateText.Instance.Log("Reading product from savedparameters");
                return SimFleetConfiguration["Configuration_ProductModel"];
            }
            
            return this._Product;
        }
        set
        {
            repositoryStructure.SetProductRelativePath(value);
            this._Product = value;
        }
    }


    [XmlElement]
    public string ProductRoot
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_ProductRoot"))
            {
                // Unlike Product, ProductRoot's setter does not touch RepositoryStructure, so the
                // override and the stored value only matter to callers of this getter.
                return SimFleetConfiguration["Configuration_ProductRoot"];
            }
            return this._ProductRoot;
        }
        set
        {
            this._ProductRoot = value;
        }
    }


    [XmlElement]
    public string EnableWebservices
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_EnableWebservices"))
            {
                return SimFleetConfiguration["Configuration_EnableWebservices"];
            }
            return this._EnableWebservices;
        }
        set
        {
            this._EnableWebservices = value;
        }
    }


    [XmlElement]
    public string WebserviceTimeOut
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_WebserviceTimeOut"))
            {
                return SimFleetConfiguration["Configuration_WebserviceTimeOut"];
            }
            return this._WebserviceTimeOut;
        }
        set
        {
            this._WebserviceTimeOut = value;
        }
    }


    [XmlElement]
    public string Monitors
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_Monitors"))
            {
                return SimFleetConfiguration["Configuration_Monitors"];
            }
            return this._Monitors;
        }
        set
        {
            this._Monitors = value;
        }
    }


    [XmlElement]
    public string ProxyAtlasImpl
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_ProxyAtlasImpl"))
            {
                return SimFleetConfiguration["Configuration_ProxyAtlasImpl"];
            }
            return this._ProxyAtlasImpl;
        }
        set
        {
            this._ProxyAtlasImpl = value;
        }
    }


    [XmlElement]
    public string DefaultInitialFsm
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_DefaultInitialFSM"))
            {
                return SimFleetConfiguration["Configuration_DefaultInitialFSM"];
            }
            return this._DefaultInitialFsm;
        }
        set
        {
            this._DefaultInitialFsm = value;
        }
    }


    [XmlElement]
    public string DefaultLoginFsm
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_DefaultLoginFSM"))
            {
                return SimFleetConfiguration["Configuration_DefaultLoginFSM"];
            }
            return this._DefaultLoginFsm;
        }
        set
        {
            this._DefaultLoginFsm = value;
        }
    }

    [XmlArray]
    [XmlArrayItem("value")]
    public string[] BundleManifestPath
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_BundleManifest_Path"))
            {
                // Spaces are removed before splitting on commas, and a new array is built on each
                // read. For example, "a, b ,c" becomes "a,b,c" and then ["a","b","c"]; "a,,b"
                // yields an empty middle entry.
                return SimFleetConfiguration["Configuration_BundleManifest_Path"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._BundleManifestPath;
        }
        set
        {
            this._BundleManifestPath = value;
        }
    }

    /// <summary>
    /// Configurate if SRA is going to use DRM or Local authentications.
    /// </summary>
    [XmlElement]
    public string AuthenticationType
    {
        get
        {
            // This key has no "Configuration_" prefix, unlike most override keys, so the saved
            // parameter must be named exactly AuthenticationType.
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("AuthenticationType"))
            {
                return SimFleetConfiguration["AuthenticationType"];
            }
            return this._AuthenticationType;
        }
        set
        {
            this._AuthenticationType = value;
        }
    }


    [XmlElement]
    public string NetMode
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_NetMode"))
            {
                return SimFleetConfiguration["Configuration_NetMode"];
            }
            return this._NetMode;
        }
        set
        {
            this._NetMode = value;
        }
    }


    [XmlElement]
    public string NetAddress
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_NetAddress"))
            {
                return SimFleetConfiguration["Configuration_NetAddress"];
            }
            return this._NetAddress;
        }
        set
        {
            this._NetAddress = value;
        }
    }


    [XmlElement]
    public string NetPort
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_NetPort"))
            {
                return SimFleetConfiguration["Configuration_NetPort"];
            }

            return this._NetPort;
        }
        set
        {
            this._NetPort = value;
        }
    }

    [XmlElement]
    public string ForceSingleInstance
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_ForceSingleInstance"))
            {
                return SimFleetConfiguration["Configuration_ForceSingleInstance"];
            }
            return this._ForceSingleInstance;
        }
        set
        {
            this._ForceSingleInstance = value;
        }
    }


    [XmlElement]
    public XmlNode FakeCheckSimRequest
    {
        get
        {
            return this._FakeCheckSimRequest;
        }
        set
        {
            this._FakeCheckSimRequest = value;

            // Reads back through the getter and logs the parent node's inner XML, so the whole
            // enclosing element is written to the debug log; a null assignment logs nothing.
            if (ObjectUtil.IsNotNull(FakeCheckSimRequest))
            {
                SMKDebug.Log("FakeCheckSimRequest: " + FakeCheckSimRequest.ParentNode.InnerXml);
            }
        }
    }


    [XmlElement]
    public XmlNode FakeCheckSimResponse
    {
        get
        {
            return this._FakeCheckSimResponse;
        }
        set
        {
            this._FakeCheckSimResponse = value;

            if (ObjectUtil.IsNotNull(FakeCheckSimResponse))
            {
                // Same logging as the request setter: the parent node's inner XML goes to the
                // debug log whenever a non-null node is assigned.
                SMKDebug.Log("FakeCheckSimResponse: " + FakeCheckSimResponse.ParentNode.InnerXml);
            }
        }
    }


    [XmlElement]
    public XmlNode FakeSerialNumberRequest
    {
        get
        {
            return this._FakeSerialNumberRequest;
        }
        set
        {
            this._FakeSerialNumberRequest = value;
        }
    }


    [XmlElement]
    public XmlNode FakeSerialNumberResponse
    {
        get
        {
            return this._FakeSerialNumberResponse;
        }
        set
        {
            this._FakeSerialNumberResponse = value;
        }
    }


    [XmlElement]
    public XmlNode FakeHWIDRequest
    {
        get
        {
            return this._FakeHWIDRequest;
        }
        set
        {
            this._FakeHWIDRequest = value;
        }
    }


    [XmlElement]
    public XmlNode FakeHWIDResponse
    {
        get
        {
            return this._FakeHWIDResponse;
        }
        set
        {
            this._FakeHWIDResponse = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableCountries
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_AvailableCountries"))
            {
                // Same comma-splitting as BundleManifestPath: spaces are stripped first, and empty
                // entries are kept.
                return SimFleetConfiguration["Configuration_AvailableCountries"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._AvailableCountries;
        }
        set
        {
            this._AvailableCountries = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableLanguages
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_AvailableLanguages"))
            {
                return SimFleetConfiguration["Configuration_AvailableLanguages"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._AvailableLanguages;
        }
        set
        {
            this._AvailableLanguages = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableProductModels
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_AvailableProductModels"))
            {
                return SimFleetConfiguration["Configuration_AvailableProductModels"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._AvailableProductModels;
        }
        set
        {
            this._AvailableProductModels = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableScenarios
    {
        get
        {
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("Configuration_AvailableScenarios"))
            {
                // The property and the override key are spelled "Scenarios" while the backing
                // field is spelled differently; the XML element name follows the property.
                return SimFleetConfiguration["Configuration_AvailableScenarios"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._AvailableScenerys;
        }
        set
        {
            this._AvailableScenerys = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableExercises
    {
        get
        {
            // Like AuthenticationType, this key has no "Configuration_" prefix.
            if (ObjectUtil.IsNotNull(SimFleetConfiguration) && SimFleetConfiguration.ContainsKey("AvailableExercises"))
            {
                return SimFleetConfiguration["AvailableExercises"].Replace(" ", string.Empty).Split(new char[] { ',' });
            }
            return this._AvailableExercises;
        }
        set
        {
            this._AvailableExercises = value;
        }
    }


    [XmlArray]
    [XmlArrayItem("value")]
    public string[] AvailableVehicles
    {
        get
        {
            // The only list property with no saved-parameter override; it always returns the value
            // from the file.
            return this._AvailableVehicles;
        }
        set
        {
            this._AvailableVehicles = value;
        }
    }

    #endregion public_properties

    #region public_methods

    /// <summary>
    /// Given a language gets the representative languages.
    /// </summary>
    public string[] GetExtendedLanguages(string language)
    {
        // Returns a one-element array holding the argument unchanged; a null argument gives an
        // array containing null.
        List<string> list = new List<string>();
        list.Add(language);
        return list.ToArray();
    }

    public bool UseLocalBranchConfiguration()
    {
        // True only for the -1 default, meaning the file did not define a branch; 0 and 1 both
        // give false.
        return Branch == -1;
    }

    public string GetSoftwareType()
    {
        // For example, if SetSoftwareType was never called and the file set SoftwareType to 3,
        // this returns "3"; after SetSoftwareType("X") it returns "X".
        if(String.IsNullOrEmpty(productSoftwareType))
            return _SoftwareType.ToString();

        return productSoftwareType;
    }
    public void SetSoftwareType(string st)
    {
        productSoftwareType = st;
    }

    #endregion public_methods

    #region private_methods

    /// <summary>
    /// Reads a serialized instance of UpdaterConfiguration from a config file.
    /// </summary>
    /// <param name="path"></param>
    private static UpdaterConfiguration ReadXmlConfigFile(string path)
    {
        try
        {
            UpdaterConfiguration configuration;

            // In the editor the file is read as plain XML; in a built player it is decrypted to a
            // string first. This matches SaveXmlConfigFile, which encrypts only outside the
            // editor.
            if (UnityEngine.Application.isEditor)
            {

                using (FileStream file = new FileStream(path, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(UpdaterConfiguration));
                    configuration = (UpdaterConfiguration)serializer.Deserialize(file);
                }
            }
            else
            {
                // The whole file is decrypted into memory, then parsed through a StringReader, so
                // nothing decrypted is written back to disk.
                string txt = Encryption.ReadEncryptedFile_ToString(path);
                System.IO.StringReader configFile =  new System.IO.StringReader(txt);
  
                XmlSerializer serializer = new XmlSerializer(typeof(UpdaterConfiguration));
                configuration = (UpdaterConfiguration)serializer.Deserialize(configFile);
                configFile.Close();
            }

            return configuration;
        }
        catch (Exception e)
        {
            // Any failure, whether a missing file, a decryption error or invalid XML, is logged
            // and turned into a null result, so Instance receives null instead of an exception.
            SMKDebug.LogError(e.ToString());
            return null;
        }
    }


    /// <summary>
    /// It saves the current configuration in the file path.
    /// </summary>
    /// <param name="path"></param>
    public void SaveXmlConfigFile(string path)
    {
        // Any existing file is deleted first, so the new content is not mixed with the old one.
        if (FileManagerFacade.Instance.existFile(path))
        {
            FileManagerFacade.Instance.DeleteFile(path);
        }

        XmlSerializer serializer = new XmlSerializer(typeof(UpdaterConfiguration));
        // Opening a StreamWriter on the path creates the file again and writes with the writer's
        // default encoding.
        TextWriter writer = new StreamWriter(path);
        // Serializing calls the getters, so the fleet values are set aside while it runs and the
        // fields' own values are written.
        Dictionary<string, string> simFleetConfiguration = SimFleetConfiguration;
        SimFleetConfiguration = null;
        try
        {
            serializer.Serialize(writer, this);
        }
        finally
        {
            // Restoring in finally brings back the overrides even if serialization throws, so
            // later reads still see the saved parameters.
            SimFleetConfiguration = simFleetConfiguration;
        }
        // The writer is closed before encryption so that all the serialized text has been flushed
        // to disk when the file is read back.
        writer.Close();

        if (!UnityEngine.Application.isEditor)
        {
            // Encrypts the file in place, using the same path as source and target; in the editor
            // the plain XML is left as written.
            Encryption.CreateEncryptedFile(path, path);
        }
   
        MonoSingleton<ConsoleRepositoryConfiguration>.Instance.Log("UpdaterCOnfiguration: Config file created or restored.");
    }

    #endregion private_methods

}
