/*
 * Concrete localization server that reads the text files for the configured language into a
 * LocalizationHandler and answers lookups from it. Lookups first call InitAsNeeded, which reloads
 * everything when no texts are loaded or the configured language has changed, so a language switch
 * takes effect on the next lookup. Init clears all dictionaries, loads one file per extended
 * language, or the language's own file when there are none, marks the server ready and registers
 * the singleton the first time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
public class LocalizationServer : CLocalizationServer
{
    private string lang;
    private bool m_IsReady;
    private LocalizationHandler localizationHandler = new LocalizationHandler();
    public LocalizationServer()
    {
    }
    public override string NotStaticGet(string key, Dictionary<string, string> variables = null)
    {
        string resultText = string.Empty;
        InitAsNeeded();
        // A null or empty key skips the handler, which would fail when lowercasing null; when no
        // text is found the key itself is returned, so a missing "btn_ok" shows as "btn_ok".
        if (!string.IsNullOrEmpty(key))
        {            
            resultText = localizationHandler.Get(key, variables);
        }
        if (string.IsNullOrEmpty(resultText))
            resultText = key;
        return resultText;
    }
    public void Awake()
    {
        InitAsNeeded();
    }
    public override void NotStaticLoadLanguageFile(string fileName, string dictionaryName = CLocalizationServer.COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME)
    {
        Dictionary<string, string> dicForAdd = new Dictionary<string, string>();
        // The last argument tells the parser whether a language has been chosen.
        FileReader.ParseFileAsStringStringDictionary(fileName, out dicForAdd, false, !String.IsNullOrEmpty(lang));
        localizationHandler.AddLanguageTexts(dictionaryName, dicForAdd);
    }
    public override void NotStaticUnloadLanguageFile(string dictionaryName = CLocalizationServer.COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME)
    {
        localizationHandler.RemoveLanguageTexts(dictionaryName);
    }
    public override void NotStaticLoadLanguageFiles(Dictionary<string, string> dictionaryFileNamesOfNames)
    {
        Dictionary<string, Dictionary<string, string>> dicDictionaries = new Dictionary<string, Dictionary<string, string>>();
        // All files are parsed first and then added in one call, so the merged tables are rebuilt
        // once rather than once per file.
        foreach (var topic in dictionaryFileNamesOfNames.Keys)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            FileReader.ParseFileAsStringStringDictionary(dictionaryFileNamesOfNames[topic], out dic, false, !String.IsNullOrEmpty(lang));
            dicDictionaries[topic] = dic;
        }
        localizationHandler.AddLanguageTexts(dicDictionaries);
    }
    public override void NotStaticUnloadLanguageFiles(List<string> dictionaryNames)
    {
        localizationHandler.RemoveLanguageTexts(dictionaryNames);
    }
    public override string GetNotStaticReferencedKey(string key)
    {
        return localizationHandler.GetReferencedKey(key);
    }
    public override string GetNotStaticDictionaryOfKey(string key)
    {
        return localizationHandler.GetDictionaryOfKey(key);
    }
    public override bool IsReady()
    {
        return m_IsReady;
    }
    /// <summary>
    /// Funcion que se asegura de que haya sido iniciado el servidor
    /// </summary>
    public void InitAsNeeded()
    {        
        // Any failure, including one reading the configuration, is logged and not rethrown.
        try
        {
            string actualLang = UpdaterConfiguration.Instance.Language;
            if (localizationHandler.GetLanguageTexts().Count == 0 || lang == null || actualLang != lang)
            {
                lang = actualLang;                
                Init();
            }
        }
        catch (Exception e) { SMKDebug.LogException(e); }

    }
    override public void Init()
    {
        localizationHandler.RemoveAllLanguageTexts();
        lang = UpdaterConfiguration.Instance.Language;
        List<string> list = UpdaterConfiguration.Instance.GetExtendedLanguages(lang).ToList();
        if (list != null && list.Count > 0)
        {
            // Files load in list order, so a key in a later language file overrides the same key
            // in an earlier one; each file gets its own dictionary named "AUDIO_" plus the
            // language.
            foreach (string localizationFile in list)
            {
                string localizationPath = "Launcher_Data/configuration/localization/" + localizationFile + "_Lang.txt";
                NotStaticLoadLanguageFile(localizationPath, "AUDIO_" + localizationFile);
                SMKDebug.Log("AUDIO_" + localizationFile);
            }
        }
        else
        {
            string localizationPath = "Launcher_Data/configuration/localization/" + lang + "_Lang.txt";
            NotStaticLoadLanguageFile(localizationPath, "AUDIO_" + lang);
            SMKDebug.Log("AUDIO_" + lang);
        }

        m_IsReady = true;
        // Calling the base Awake here registers the singleton once texts are loaded, the first time
        // only: on a reload it would take this server for a second one and destroy it.
        if (GetSingleton() != this)
            base.Awake();
    }

    //Obtener las claves reemplazadas en el actual idioma
    public override Dictionary<string, string> GetNotStaticDictionaryKey()
    {
        // Returns the map from each key to the key it resolves to, not the texts.
        return localizationHandler.GetReferencedKeys();
    }
}
