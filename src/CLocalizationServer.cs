/*
 * Abstract base for the localization service, kept as a single instance that other code reaches
 * through static methods. The first instance to wake claims the static slot, survives scene loads
 * and registers itself in MetaServer under the base type, so anyone asking for CLocalizationServer
 * finds the subclass. Each static entry point forwards to an abstract instance method that the
 * subclass implements. The query methods return a fallback when no instance exists, while the load
 * and unload methods assume one has registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public abstract class CLocalizationServer : CServer
{
    public const string COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME = "Common";
    private static CLocalizationServer m_Singleton;
    protected virtual void Awake()
    {
        // The Unity bool conversion also treats a destroyed instance as missing, so a new server
        // can take over once the old one is gone; a second live server destroys its own GameObject
        // instead.
        if (!m_Singleton)
        {
            m_Singleton = this;
            DontDestroyOnLoad(base.gameObject);
            MetaServer.AddServer(typeof(CLocalizationServer), this);
        }
        else
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
    }
    public static CLocalizationServer GetSingleton()
    {
        return m_Singleton;
    }
    public abstract void NotStaticLoadLanguageFile(string fileName, string dictionaryName = COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME);
    public abstract void NotStaticUnloadLanguageFile(string dictionaryName = COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME);
    public abstract void NotStaticLoadLanguageFiles(Dictionary<string, string> dictionaryFileNamesOfNames);
    public abstract void NotStaticUnloadLanguageFiles(List<string> dictionaryNames);
    public abstract string NotStaticGet(string key, Dictionary<string, string> variables = null);
    public abstract Dictionary<string, string> GetNotStaticDictionaryKey();
    public abstract string GetNotStaticReferencedKey(string key);
    public abstract string GetNotStaticDictionaryOfKey(string key);
    /// <summary>
    /// The load and unload forwarders call the instance without checking it, so use them only after
    /// a server has registered.
    /// </summary>
    public static void LoadLanguageFile(string fileName, string dictionaryName = COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME)
    {
        m_Singleton.NotStaticLoadLanguageFile(fileName, dictionaryName);
    }
    public static void UnloadLanguageFile(string dictionaryName = COMMON_LANGUAGE_TEXTS_DICTIONARY_NAME)
    {
        m_Singleton.NotStaticUnloadLanguageFile(dictionaryName);
    }
    public static void LoadLanguageFiles(Dictionary<string, string> dictionaryFileNamesOfNames)
    {
        m_Singleton.NotStaticLoadLanguageFiles(dictionaryFileNamesOfNames);
    }
    public static void UnloadLanguageFiles(List<string> dictionaryNames)
    {
        m_Singleton.NotStaticUnloadLanguageFiles(dictionaryNames);
    }
    /// <summary>
    /// Fallbacks when no server exists: the key itself here, null for the dictionary, an empty
    /// string for Get and an empty map for GetDictionaryKey.
    /// </summary>
    public static string GetReferencedKey(string key)
    {
        if (!m_Singleton)
            return key;
        return m_Singleton.GetNotStaticReferencedKey(key);
    }
    public static string GetDictionaryOfKey(string key)
    {
        if (!m_Singleton)
            return null;
        return m_Singleton.GetNotStaticDictionaryOfKey(key);
    }
    public static string Get(string key)
    {
        if (!m_Singleton)
            return string.Empty;
        return m_Singleton.NotStaticGet(key);
    }
    //Obtiene la clave simplificada mediante la simplificacion de la clave
    public static string GetSimplifiedKey(string key, Dictionary<string, string> dictKey)
    {
        string newKey = key;
        // A null key or map is logged, and the key is returned as it came, which is null when the
        // key was null.
        if (dictKey == null || key == null)
        {
            SMKDebug.LogError("Se esta intentando localizar un string null. Se devuelve caracter vacio");
            return newKey;
        }
        // The lookup lowercases the key, so a map from "ok" to "btn_ok" turns "OK" into "btn_ok";
        // an absent key is returned unchanged.
        if (!dictKey.TryGetValue(key.ToLower(), out newKey))
        {
            return key;
        }
        return newKey;
    }

    public static Dictionary<string, string> GetDictionaryKey()
    {
        if (!m_Singleton)
            return new Dictionary<string, string>();
        return m_Singleton.GetNotStaticDictionaryKey();
    }
}
