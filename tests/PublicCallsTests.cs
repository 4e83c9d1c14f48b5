/*
 * Calls launcher classes directly in the test process and checks their results: configuration
 * merging, saved parameters, localized texts, error messages, key-value file reading, diagnostic
 * responses, server registration and bundle paths. Most tests set up a TestRoot, write their
 * configuration files (the encrypted ones through the Encrypted, Product, P and Scenarios helpers)
 * and enter the root before the calls. The classes under test keep static state between calls, so
 * several tests put back what they changed: the licence manager's response is emptied, the current
 * directory and culture are restored, and cached statics are dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The public calls the launcher does not start itself, in process.
public class PublicCallsTests
{
    static void Encrypted(TestRoot root, string file, string xml)
    {
        string plain = Path.GetTempFileName(), target = root.In("Launcher_Data/configuration/" + file);
        File.WriteAllText(plain, xml);
        Directory.CreateDirectory(Path.GetDirectoryName(target));
        Assert.True(Encryption.CreateEncryptedFile(plain, target));
    }

    /// <summary>
    /// For example, Product(root, "xb", "Product", P("Product_Id", "5")) writes
    /// products/product_config_xb.xml holding &lt;Product&gt;&lt;Param
    /// key='Product_Id'&gt;&lt;value&gt;5&lt;/value&gt;&lt;/Param&gt;&lt;/Product&gt;.
    /// </summary>
    static void Product(TestRoot root, string name, string node, params string[] parameters)
    {
        Encrypted(root, "products/product_config_" + name + ".xml", "<" + node + ">" + string.Concat(parameters) + "</" + node + ">");
    }

    /// <summary>
    /// Each value becomes its own element: P("Configuration_AvailableLanguages", "en", "ES") gives
    /// &lt;Param
    /// key='Configuration_AvailableLanguages'&gt;&lt;value&gt;en&lt;/value&gt;&lt;value&gt;ES&lt;/value&gt;&lt;/Param&gt;.
    /// </summary>
    static string P(string key, params string[] values)
    {
        return "<Param key='" + key + "'>" + string.Concat(values.Select(v => "<value>" + v + "</value>")) + "</Param>";
    }

    /// <summary>
    /// The empty OTHER parameter comes first, so the names can only be found through the SCENARIO
    /// key, not by position.
    /// </summary>
    static string Scenarios(params string[] names)
    {
        return "<ExercisesDB><ExerciseTemplate><Parameters><parameter key='OTHER'/><parameter key='SCENARIO'>"
            + string.Concat(names.Select(n => "<v>" + n + "</v>")) + "</parameter></Parameters></ExerciseTemplate></ExercisesDB>";
    }

    [Fact]
    public void SimulatorConfigurationMergesTheProductFilesOfEveryAvailableProduct()
    {
        // Both xpi and xb are available products, so the files of each are merged; xpi's
        // Configuration_ProductRoot names base, whose countries are read too.
        TestRoot root = new TestRoot(c => c.DocumentElement["AvailableProductModels"].InnerXml = "<value>xpi</value><value>xb</value>").Enter();
        Product(root, "xpi", "Product", P("Product_Id", "7"), P("Configuration_ProductRoot", "base"), P("Configuration_AvailableLanguages", "en", "ES"), P("Product_AvailableExercises", "ex1"));
        Product(root, "xpi_es", "Configuration", P("Product_Id", "9"), P("Configuration_Language", "es"), P("Configuration_Country", "es"));
        Product(root, "base", "Product", P("Product_Id", "8"), P("Configuration_AvailableCountries", "es", "pt"));
        Product(root, "xb", "Product", P("Product_Id", "5"), P("Configuration_AvailableLanguages", "fr"), P("Product_AvailableExercises", "ex2"));
        Encrypted(root, "data/ExercisesTemplates/ex1.xml", Scenarios("City", "Highway"));
        Encrypted(root, "data/ExercisesTemplates/ex2.xml", Scenarios("CITY", "Port"));

        // No product_config_xb_es.xml: that file is reported and the rest still loads.
        SimulatorConfiguration configuration = new SimulatorConfiguration("Product");
        Param softwareType;
        configuration.GetSoftwaretype(out softwareType);
        // The first product, xpi, gives the software type: 7, not xpi_es's 9, base's 8 or xb's 5.
        Assert.Equal("7", softwareType.value);
        // Languages keep their case and their duplicates and come in this order: en and ES from
        // xpi, fr from xb, then es from xpi_es.
        Assert.Equal(new[] { "en", "ES", "fr", "es" }, configuration.GetLanguages());
        // es and pt come from base and the last es from xpi_es; the repeated es is kept.
        Assert.Equal(new[] { "es", "pt", "es" }, configuration.GetCountries());
        // Scenarios are lower-cased and repeats dropped: City, Highway, CITY and Port give city,
        // highway and port.
        Assert.Equal(new[] { "city", "highway", "port" }, configuration.GetScenarios());

        // The licence manager's product comes before the configured one.
        Cerberus.ReadCheckSimResponse("<CHECK_SIM_RESPONSE><PARAMETERS><PARAMETER><NAME>Configuration_ProductModel</NAME><VALUE>xb</VALUE></PARAMETER></PARAMETERS></CHECK_SIM_RESPONSE>");
        new SimulatorConfiguration("Product").GetSoftwaretype(out softwareType);
        // Emptying the response before the assert means that even a failing assert does not leave
        // xb in force for later tests.
        Cerberus.ReadCheckSimResponse("<CHECK_SIM_RESPONSE/>");
        Assert.Equal("5", softwareType.value);
    }

    [Fact]
    public void SavedParametersAreReadByTagAndPlayerPrefsWinWhereTheFileAllowsThem()
    {
        // In a folder of its own: a TestRoot made where a saved file lies would take its values.
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        try
        {
            // Saving one tag keeps the others'.
            SavedParametersManager.SaveParameters("Webcam", new Dictionary<string, string> { { "Width", "720" } });
            SavedParametersManager.SaveParameters("Configuration", new Dictionary<string, string> {
                { "Country", "es" }, { "Language", "es" }, { "Subtitles", "es" }, { "Languages", "en, es" }, { "Empty", "" } });
            // The lower-case "configuration" finds the "Configuration" tag, each key is the tag,
            // an underscore and the name, and the empty Empty value is not among them.
            Assert.Equal(new[] { "Country", "Language", "Subtitles", "Languages" }.Select(k => "Configuration_" + k), SavedParametersManager.ReadFileParameters("configuration").Keys);
            Assert.Equal(new[] { "720" }, SavedParametersManager.ReadFileParameters("Webcam").Values);

            // A PlayerPrefs value wins where the file's list or the PlayerPrefs' own list allows it.
            foreach (string[] pref in new[] { new[] { "Language", "fr" }, new[] { "Subtitles", "EN" }, new[] { "Sound", "low" }, new[] { "Menu", "off" }, new[] { "Menus", "off, on" } })
                SavedParametersManager.WriteEnvironmentParameter("Configuration", "Configuration_" + pref[0], pref[1]);
            Dictionary<string, string> values = new Dictionary<string, string> {
                { "Configuration_Menu", "on" }, { "Configuration_Menus", "" }, { "Configuration_Sound", "" }, { "Configuration_Language", "en" }, { "Configuration_Subtitles", "en" } };
            SavedParametersManager.LoadParameters(ref values, "Configuration", new Dictionary<string, string> {
                { "Configuration_Language", "Configuration_Languages" }, { "Configuration_Subtitles", "Configuration_Languages" }, { "Configuration_Menu", "Configuration_Menus" } });
            // Trace: Menu takes off, allowed by the PlayerPrefs list "off, on"; Sound has no list,
            // so low wins; fr for Language is not in the file's "en, es", so the file's es stays;
            // EN for Subtitles matches en in that list and is kept as written; Country, absent
            // before, comes from the file.
            Assert.Equal(new[] { "off", "low", "es", "EN", "es" }, new[] { "Menu", "Sound", "Language", "Subtitles", "Country" }.Select(k => values["Configuration_" + k]));

            // Written by hand: the first of a repeated name counts, and the rest is still read.
            File.WriteAllText("JALTALORConfiguration/SavedData/SavedParameters.xml", "<parameters><parameter name='Configuration_Country' value='pt'/>"
                + "<parameter name='Configuration_Country'>es</parameter><parameter name='Configuration_Language'>en</parameter></parameters>");
            // pt comes from the value attribute of the first Country, the later Country is
            // skipped, and Language is read from its element text.
            Assert.Equal(new[] { "pt", "en" }, SavedParametersManager.ReadFileParameters("Configuration").Values);
        }
        finally
        {
            // Leaves the test's folder so later tests do not read or write its saved file.
            Environment.CurrentDirectory = Path.GetTempPath();
        }
    }

    [Fact]
    public void LocalizedTextsFollowReferencesAcrossDictionariesAndFillVariables()
    {
        TestRoot root = new TestRoot();
        // The appended keys refer to one another: t4_chain to t4_alias, t4_alias to T4_HELLO in
        // another case, and t4_dangling to a key that is not defined.
        File.AppendAllText(root.In("Launcher_Data/configuration/localization/en_Lang.txt"),
            "\nt4_hello = {Name}, you have {count}\nt4_alias = {T4_HELLO}\nt4_chain = {t4_alias}\nt4_dangling = {t4_missing}\n");
        File.WriteAllText(root.In("extra.txt"), "t4_hello = Hi {name}\n");
        root.Enter();
        CLocalizationServer server = CLocalizationServer.GetSingleton();

        // Trace: T4_chain leads to {t4_alias}, then to {T4_HELLO}, then to "{Name}, you have
        // {count}"; keys and variable names match whatever their case, so name fills in Ana and
        // COUNT fills in 3.
        Assert.Equal("Ana, you have 3", server.NotStaticGet("T4_chain", new Dictionary<string, string> { { "name", "Ana" }, { "COUNT", "3" } }));
        // A reference to an undefined key is left as written, braces included, while an unknown
        // key asked for directly gives back its own name.
        Assert.Equal("{t4_missing}", CLocalizationServer.Get("t4_dangling"));
        Assert.Equal("t4_unknown", CLocalizationServer.Get("t4_unknown"));

        // A dictionary loaded later overrides the shared keys until it is unloaded.
        CLocalizationServer.LoadLanguageFiles(new Dictionary<string, string> { { "Extra", "extra.txt" } });
        // t4_alias now resolves to Extra's t4_hello, and Get with no variables leaves {name} in
        // place.
        Assert.Equal("Hi {name}", CLocalizationServer.Get("t4_alias"));
        Assert.Equal("Extra", CLocalizationServer.GetDictionaryOfKey("t4_chain"));
        CLocalizationServer.UnloadLanguageFiles(new List<string> { "Extra" });
        Assert.Equal("{Name}, you have {count}", CLocalizationServer.Get("t4_alias"));

        // Another language replaces the texts of the first.
        File.WriteAllText(root.In("Launcher_Data/configuration/localization/fr_Lang.txt"), "t4_hello = Bonjour\n");
        // Changing the language leaves only the fr texts: t4_hello is Bonjour, and t4_chain, which
        // only English defines, gives back its key.
        UpdaterConfiguration.Instance.Language = "fr";
        Assert.Equal("Bonjour", CLocalizationServer.Get("t4_hello"));
        Assert.Equal("t4_chain", CLocalizationServer.Get("t4_chain"));
    }

    [Fact]
    public void ErrorMessagesComeFromTheDescriptionsFileAndTheTexts()
    {
        new TestRoot().Enter();
        ErrorCodesManager.LoadErrorDescriptions();
        string group, code, message;
        bool interrupt;

        // Updater errors are group 8: code 26 gives 8.26 followed by its description, and
        // interrupts.
        ErrorCodesManager.GetUpdaterError(26, "move failed", out group, out code, out message, out interrupt);
        Assert.StartsWith("Error code 8.26:\nThe new version could not be installed.", message);
        Assert.True(interrupt);
        // System check errors are group 7; code 1 shows the given detail as its text and does not
        // interrupt.
        ErrorCodesManager.GetSystemCheckError(1, "disk too small", out group, out code, out message, out interrupt);
        Assert.Equal("Error code 7.1:\ndisk too small", message);
        Assert.False(interrupt);
        // An updater code with no description gets the general text and still interrupts.
        ErrorCodesManager.GetUpdaterError(99, "what", out group, out code, out message, out interrupt);
        Assert.Equal("Error code 8.99:\nAn unexpected error has occurred.\nPlease contact your supplier.", message);
        Assert.True(interrupt);

        // Without the texts the code alone is shown.
        PlayerLoop.Reset();
        ErrorCodesManager.GetUpdaterError(26, "move failed", out group, out code, out message, out interrupt);
        Assert.Equal("Error: 8.26\nPlease Contact your Supplier\n", message);
    }

    [Fact]
    public void FileReaderDictionariesKeepTheFirstKeyAndReportUnreadableFiles()
    {
        string texts = Path.GetTempFileName(), encrypted = Path.GetTempFileName(), missing = texts + ".missing";
        // Trace: the comment line is skipped, CRLF is accepted, spaces around key and value are
        // trimmed, only the first = splits (a is x=y), \n in a value becomes a line break, the
        // later a is ignored, =nokey has no key and is dropped, and c keeps an empty value.
        File.WriteAllText(texts, "# comment\r\n  a = x=y  \nb=one\\ntwo\na = again\n=nokey\nc=\n");
        Encryption.CreateEncryptedFile(texts, encrypted);
        Dictionary<string, string> strings;

        // The true argument reads the file as encrypted.
        Assert.True(FileReader.ParseFileAsStringStringDictionary(encrypted, out strings, true));
        Assert.Equal(new Dictionary<string, string> { { "a", "x=y" }, { "b", "one\ntwo" }, { "c", "" } }, strings);
        // A missing file gives false and leaves FILE_NOT_FOUND_ERROR and its path in the static
        // Error and FileWithError.
        Assert.False(FileReader.ParseFileAsStringStringDictionary(missing, out strings));
        Assert.Equal(FileReader.FILE_NOT_FOUND_ERROR, FileReader.Error);
        Assert.Equal(missing, FileReader.FileWithError);
        // A plain file read as encrypted fails too and is reported by its path.
        Assert.False(FileReader.ParseFileAsStringStringDictionary(texts, out strings, true));
        Assert.Equal(texts, FileReader.FileWithError);

        // Numbers are read with a dot on a machine whose culture writes a comma.
        File.WriteAllText(texts, "f = 1.5\nf = 2\n");
        Dictionary<string, float> numbers;
        CultureInfo culture = CultureInfo.CurrentCulture;
        // es-ES writes 1.5 as 1,5, so parsing by the current culture would not give 1.5; the
        // finally block restores the culture whatever the result.
        CultureInfo.CurrentCulture = new CultureInfo("es-ES");
        try
        {
            Assert.True(FileReader.ParseFileAsStringFloatDictionary(texts, out numbers));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // The first f wins and f = 2 is ignored.
        Assert.Equal(new Dictionary<string, float> { { "f", 1.5f } }, numbers);
        // A path below a file that does not exist fails and is reported as given.
        Assert.False(FileReader.ParseFileAsStringFloatDictionary(missing + "/f.txt", out numbers));
        Assert.Equal(missing + "/f.txt", FileReader.FileWithError);
    }

    [Fact]
    public void DiagnosticResponseGivesItsCodeAndSetsTheConnection()
    {
        // RETURN_CODE 0 is returned, CONNECTION with STATE 1 marks the internet as working, and a
        // parameter without DESCRIPTION, such as GPU, is accepted.
        Assert.Equal(0, SMKDiagnosticTool.ReadCheckParametersResponse("<R><RETURN_CODE>0</RETURN_CODE><PARAMETER><NAME>CONNECTION</NAME><STATE>1</STATE>"
            + "<DESCRIPTION>ok</DESCRIPTION></PARAMETER><PARAMETER><NAME>GPU</NAME><STATE>7</STATE></PARAMETER></R>"));
        Assert.True(DiagnosticParameters.IsInternetOK());
        // Without RETURN_CODE the result is -777, and STATE 0 marks the internet as down.
        Assert.Equal(-777, SMKDiagnosticTool.ReadCheckParametersResponse("<R><PARAMETER><NAME>CONNECTION</NAME><STATE>0</STATE></PARAMETER></R>"));
        Assert.False(DiagnosticParameters.IsInternetOK());
        // A CONNECTION STATE of 2 throws, and Assert.Throws requires exactly System.Exception.
        Assert.Throws<Exception>(() => SMKDiagnosticTool.ReadCheckParametersResponse("<R><PARAMETER><NAME>CONNECTION</NAME><STATE>2</STATE></PARAMETER></R>"));
    }

    /// <summary>
    /// The server is registered under its abstract base type, while the instance is of the derived
    /// type.
    /// </summary>
    abstract class Server { }
    class ServerImpl : Server { }

    /// <summary>
    /// Writes each meta notification as type name, ready flag and reference, and each notification
    /// with hasChanged as it stands during the call.
    /// </summary>
    class Recorder : IMetaObserver, IObserver
    {
        public readonly List<string> Seen = new List<string>();
        /// <summary>
        /// A null or empty reference prints as nothing, which gives the trailing space in "Server
        /// False ".
        /// </summary>
        public void metaNotify(Type type, bool ready, object reference) { Seen.Add(type.Name + " " + ready + " " + reference); }
        public void notify(IObservable o, object arg) { Seen.Add("notify " + arg + " " + o.hasChanged()); }
    }

    [Fact]
    public void MetaServerTellsObserversOfServersAndServersTellTheirObservers()
    {
        new TestRoot().Enter();
        Recorder early = new Recorder(), late = new Recorder(), observer = new Recorder();
        // Registered before any server, so it sees both the arrival and the removal.
        MetaServer.AddMetaObserver(typeof(Server), early);
        // A reference that is not an instance of the type is refused with ArgumentException.
        Assert.Throws<ArgumentException>(() => MetaServer.AddServer(typeof(Server), "not a server"));
        ServerImpl server = new ServerImpl();
        MetaServer.AddServer(typeof(Server), server);
        // A meta observer added after the server is told at once that it is ready.
        MetaServer.AddMetaObserver(typeof(Server), late);
        Assert.Equal(new[] { "Server True PublicCallsTests+ServerImpl" }, late.Seen);
        // Another reference of the type leaves the registered server ready.
        MetaServer.RemoveServer(typeof(Server), new ServerImpl());
        MetaServer.RemoveServer(typeof(Server), server);
        // The only not-ready notice comes from removing the registered server.
        Assert.Equal(new[] { "Server True PublicCallsTests+ServerImpl", "Server False " }, early.Seen);

        // The scene's localization server registered itself when it woke, and notifies its observers.
        CLocalizationServer texts = CLocalizationServer.GetSingleton();
        MetaServer.AddMetaObserver(typeof(CLocalizationServer), observer);
        texts.addObserver(observer);
        // Added twice, the observer is still notified once, as the single "notify ready" shows.
        texts.addObserver(observer);
        texts.notifyObservers("ready");
        Assert.Equal(new[] { "CLocalizationServer True Localization (LocalizationServer)", "notify ready True" }, observer.Seen);
        // hasChanged was true while observers were notified and is cleared afterwards.
        Assert.False(texts.hasChanged());
    }

    [Fact]
    public void BundlePathsCombineTheSelectedCountriesLanguagesAndProducts()
    {
        new TestRoot().Enter();
        RepositoryStructure structure = RepositoryStructure.Instance;
        structure.SetLanguageBundlesRelativePaths(new List<string> { "ES" });
        structure.SetProductBundlesRelativePaths(new List<string> { "xpi" });
        structure.SetCountryBundlesRelativePaths(new List<string> { "es" });
        structure.SetScenarioBundlesRelativePaths(new List<string> { "City" });
        structure.SetVehicleBundlesRelativePaths(new List<string> { "Car" });
        string[] names = { "es_es_x", "xx_es_x", "es_es_xx", "xx_es_xx", "es_xx_x", "xx_xx_x", "es_xx_xx", "common" };
        // Selections are lower-cased (ES and City give es and city); the same eight names, ending
        // in common, are listed at the root of AssetBundles and then under Scenario/city.
        Assert.Equal(names.Select(n => "/AssetBundles/" + n).Concat(names.Select(n => "/AssetBundles/Scenario/city/" + n)), structure.GetBundlesPaths(true));
        // Vehicle paths lie under DownloadCache/AssetBundles/Vehicle/Car, and here the language
        // keeps its case as ES.
        Assert.Equal(new[] { "common", "en/ES", "es/es", "xpi/xpi" }.Select(n => "DownloadCache/AssetBundles/Vehicle/Car/" + n), structure.GetAllVehiclePaths(true, true));

        // Called at the end so that the selections made here do not stay for later tests.
        TestRoot.DropCachedStatics();
    }
}
