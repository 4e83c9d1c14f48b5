/*
 * Keeps the loaded localization dictionaries by name and merges them into lookup tables keyed by
 * lowercase text key. Every add or remove replaces or drops whole dictionaries and then rebuilds
 * the merged tables; the batch overloads do that rebuild once, after all the dictionaries are
 * handled. The rebuild lets a dictionary added later override earlier ones, resolves values that
 * point to other keys and records the dictionary each key came from. Get then substitutes named
 * variables into the stored text.
 */
using System;
using System.Collections.Generic;
public class LocalizationHandler
{
    /// <summary>
    /// Names in the order they were first added; this order decides which dictionary wins when two
    /// define the same key.
    /// </summary>
    private List<string> dictionaryNames = new List<string>();
    private Dictionary<string, Dictionary<string, string>> m_LanguageTextsOfDictionaries = new Dictionary<string, Dictionary<string, string>>();
    private Dictionary<string, string> m_CurrentLanguageTexts = new Dictionary<string, string>();
    /// <summary>
    /// Maps each key to the key its value finally resolved to, which is the key itself when its
    /// value is plain text.
    /// </summary>
    private Dictionary<string, string> m_CurrentReferencedKeys = new Dictionary<string, string>();
    private Dictionary<string, string> m_CurrentDictionaryOfKeys = new Dictionary<string, string>();
    public LocalizationHandler()
    {
    }
    public void AddLanguageTexts(Dictionary<string, Dictionary<string, string>> languageTextsOfDictionaries)
    {
        foreach (var topic in languageTextsOfDictionaries.Keys)
        {
            AddLanguageTextsNoRecalculate(topic, languageTextsOfDictionaries[topic]);
        }
        RecalculateCurrentLanguageTexts();
    }
    public void AddLanguageTexts(string topic, Dictionary<string, string> languageTexts)
    {
        AddLanguageTextsNoRecalculate(topic, languageTexts);
        RecalculateCurrentLanguageTexts();
    }
    public void RemoveAllLanguageTexts()
    {
        // Passes a copy because RemoveLanguageTexts removes from dictionaryNames while iterating
        // its argument.
        RemoveLanguageTexts(new List<string>(dictionaryNames));
    }
    public void RemoveLanguageTexts(List<string> dictionaryNames)
    {
        foreach (var dictionaryName in dictionaryNames)
        {
            RemoveLanguageTextsNoRecalculate(dictionaryName);
        }
        RecalculateCurrentLanguageTexts();
    }
    public void RemoveLanguageTexts(string dictionaryName)
    {
        RemoveLanguageTextsNoRecalculate(dictionaryName);
        RecalculateCurrentLanguageTexts();
    }
    public string Get(string key, Dictionary<string, string> variables = null)
    {
        string resultText = string.Empty;
        // key must not be null, since it is lowercased before any check; an unknown key yields an
        // empty string.
        string lowerKey = key.ToLower();
        if (!string.IsNullOrEmpty(lowerKey) && m_CurrentLanguageTexts.ContainsKey(lowerKey))
            resultText = m_CurrentLanguageTexts[lowerKey];        
        
        if (!string.IsNullOrEmpty(resultText) && variables != null)
        {
            foreach (String variableName in variables.Keys)
            {
                // Only the first {name} placeholder for each variable is replaced, matched without
                // regard to case, and indexVarEndPos lands on the closing brace. For "Hola
                // {name}!" with name = "Ana", indexVarPos is 5 and indexVarEndPos is 5 + 4 + 1 =
                // 10, so the text before 5 and after 10 is kept, giving "Hola Ana!".
                int indexVarPos = resultText.ToLower().IndexOf("{" + variableName.ToLower() + "}");                
                int indexVarEndPos = indexVarPos + variableName.Length + 1;
                if (indexVarPos >= 0 && indexVarEndPos < resultText.Length)
                {                    
                    string resultLocalizationText = string.Empty;
                    if (indexVarPos > 0)
                    {                        
                        resultLocalizationText = resultText.Substring(0, indexVarPos);
                    }
                    resultLocalizationText += variables[variableName];
                    // When the placeholder ends the text, nothing follows the brace and the suffix
                    // is skipped.
                    if (indexVarEndPos < (resultText.Length - 1))
                    {                        
                        resultLocalizationText += resultText.Substring(indexVarEndPos + 1);
                    }
                    resultText = resultLocalizationText;
                }                
            }
        }
        return resultText;
    }
    public Dictionary<string, string> GetLanguageTexts()
    {
        return m_CurrentLanguageTexts;
    }
    public Dictionary<string, string> GetReferencedKeys()
    {
        return m_CurrentReferencedKeys;
    }
    public Dictionary<string, string> GetDictionaryOfKeys()
    {
        return m_CurrentDictionaryOfKeys;
    }
    public string GetReferencedKey(string key)
    {
        string resultKey = key;
        string lowerKey = key.ToLower();
        if (m_CurrentReferencedKeys.ContainsKey(lowerKey))
            resultKey = m_CurrentReferencedKeys[lowerKey];
        return resultKey;
    }
    public string GetDictionaryOfKey(string key)
    {
        string resultKey = string.Empty;
        string lowerKey = key.ToLower();
        if (m_CurrentDictionaryOfKeys.ContainsKey(lowerKey))
            resultKey = m_CurrentDictionaryOfKeys[lowerKey];
        return resultKey;
    }
    private void RemoveLanguageTextsNoRecalculate(string dictionaryName)
    {
        if (m_LanguageTextsOfDictionaries.ContainsKey(dictionaryName))
            m_LanguageTextsOfDictionaries.Remove(dictionaryName);
        dictionaryNames.Remove(dictionaryName);
    }
    private void AddLanguageTextsNoRecalculate(string dictionaryName, Dictionary<string, string> languageTexts)
    {
        // A null text map is ignored, so the name is neither stored nor listed; re-adding a name
        // replaces its map but keeps its first position in the order.
        if (languageTexts != null)
        {
            m_LanguageTextsOfDictionaries[dictionaryName] = languageTexts;
            if (!dictionaryNames.Contains(dictionaryName))
                dictionaryNames.Add(dictionaryName);
        }
    }
    private void RecalculateCurrentLanguageTexts()
    {
        m_CurrentLanguageTexts.Clear();
        m_CurrentReferencedKeys.Clear();
        m_CurrentDictionaryOfKeys.Clear();
        Dictionary<string, string> extendedLanguageTexts = new Dictionary<string, string>();
        // Later dictionaries in dictionaryNames overwrite earlier values for the same lowercase
        // key, and the key is then marked as belonging to the later one.
        foreach (var dictionaryName in dictionaryNames)
        {
            if (m_LanguageTextsOfDictionaries.ContainsKey(dictionaryName))
            {
                Dictionary<string, string> languageTexts = m_LanguageTextsOfDictionaries[dictionaryName];
                foreach (var key in languageTexts.Keys)
                {
                    string lowerKey = key.ToLower();
                    extendedLanguageTexts[lowerKey] = languageTexts[key];
                    m_CurrentDictionaryOfKeys[lowerKey] = dictionaryName;
                }
            }
        }
        // References are resolved against the merged map, so a value can point to a key from any
        // dictionary.
        foreach (var key in extendedLanguageTexts.Keys)
        {
            string value = extendedLanguageTexts[key];
            string referencedKey;
            string referencedValue;
            ResolveReferences(extendedLanguageTexts, key, value, out referencedKey, out referencedValue);
            m_CurrentLanguageTexts[key] = referencedValue;
            if (!string.IsNullOrEmpty(referencedKey))
            {
                m_CurrentReferencedKeys[key] = referencedKey;
                // A key whose value refers to another key takes the dictionary of the key it
                // finally resolved to; referencedKey always holds at least the key itself, so
                // every key gets an entry in m_CurrentReferencedKeys.
                m_CurrentDictionaryOfKeys[key] = m_CurrentDictionaryOfKeys[referencedKey];
            }
        }
    }
    private static void ResolveReferences(Dictionary<string, string> dictionary, string key, string value, out string referencedKey, out string referencedValue)
    {
        referencedKey = key;
        referencedValue = value;
        // A value made only of a key in braces, longer than "{}", is replaced by that key's value,
        // repeating along a chain: with "title" = "{menu}" and "menu" = "Play", title resolves to
        // key "menu" and value "Play". The loop stops at plain text or at a braced name that is
        // not a key, and returns that text as it is.
        while (!string.IsNullOrEmpty(referencedValue)
            && referencedValue.Length > 2
            && referencedValue.Substring(0, 1) == "{"
            && referencedValue.Substring(referencedValue.Length - 1, 1) == "}")
        {
            string newKey = referencedValue.Substring(1, referencedValue.Length - 2).ToLower();
            if (dictionary.ContainsKey(newKey))
            {
                referencedKey = newKey;
                referencedValue = dictionary[referencedKey];
            }
            else
            {
                break;
            }
        }
    }
}
