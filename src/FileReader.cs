/*
 * Loads line-based key=value text, from disk (plain, or decrypted through
 * Encryption.ReadEncryptedFile_ToString) or from Unity Resources, and parses it into string, int
 * or float dictionaries, or returns it raw. Disk readers catch every exception, log it, return
 * false with a null dictionary or empty string, and map the exception type to one of the error
 * constants. Unless notifyError is false, that constant and the file name go into static fields
 * exposed by Error and FileWithError; shown code never resets them, so they describe the last
 * notified failure, not the last call. Resources loaders report only through their return value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Globalization;

public class FileReader {

    // Error definitions
    public const int NO_ERROR = 0;
    public const int ERROR = 1;
    public const int FILE_NOT_FOUND_ERROR = 2;
    public const int CRYPTOGRAPHIC_ERROR = 3;
    public const int CRYPTOGRAPHIC_UNEXPECTED_OPERATION_ERROR = 4;

    /// <summary>
    /// Process-wide last failure, written only by the disk readers and only when the failure is
    /// notified.
    /// </summary>
    static int error = NO_ERROR;
    static string fileWithError = string.Empty;

    public static int Error {
        get { return error; }
    }

    public static string FileWithError {
        get { return fileWithError; }
    }

    public static bool ParseFileAsRawString(string fileName, out string rawString, bool encrypted = false, bool notifyError = true) {
        try
        {
            rawString = string.Empty;
            if (encrypted)
            {
                // Decryption reads the file with File.ReadAllBytes, so a missing file still lands
                // in the FileNotFoundException catch; an empty file makes the decrypt helper throw
                // ArgumentNullException, which falls to the general catch as ERROR.
                rawString = Encryption.ReadEncryptedFile_ToString(fileName);
            }
            else
            {
                System.IO.StreamReader myFile = new System.IO.StreamReader(fileName);
                rawString = myFile.ReadToEnd();
                myFile.Close();
            }
        }

        catch (FileNotFoundException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            rawString = string.Empty;
            if (notifyError)
            {
                error = FILE_NOT_FOUND_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicUnexpectedOperationException)
        {
            // This catch must precede the CryptographicException one because its type derives from
            // it, and C# rejects a catch that follows one for its base type; it records
            // CRYPTOGRAPHIC_UNEXPECTED_OPERATION_ERROR (4).
            SMKDebug.LogError("File not found: " + fileName);
            rawString = string.Empty;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_UNEXPECTED_OPERATION_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            // Other cryptographic failures, such as invalid padding after decryption, record
            // CRYPTOGRAPHIC_ERROR (3).
            SMKDebug.LogError("File not found: " + fileName);
            rawString = string.Empty;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch(Exception e)
        {
            SMKDebug.LogError("File error: " + fileName + " -> " + e.ToString());
            rawString = string.Empty;
            if (notifyError)
            {
                error = ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same read and error mapping as ParseFileAsRawString, then ParseStringAsStringIntDictionary;
    /// the dictionary is null on failure.
    /// </summary>
    public static bool ParseFileAsStringIntDictionary(string fileName, out Dictionary<string, int> dictionary, bool encrypted = false, bool notifyError = true) {
        try {
            string fileContents = string.Empty;
            if (encrypted)
            {
                fileContents = Encryption.ReadEncryptedFile_ToString(fileName);
            }
            else
            {
                System.IO.StreamReader myFile = new System.IO.StreamReader(fileName);
                fileContents = myFile.ReadToEnd();
                myFile.Close();
            }
            // Parsing never fails on a bad line, it skips it, so true can come with an empty
            // dictionary.
            dictionary = ParseStringAsStringIntDictionary(fileContents);
        }
        catch (FileNotFoundException) {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = FILE_NOT_FOUND_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicUnexpectedOperationException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_UNEXPECTED_OPERATION_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (Exception e) {
            SMKDebug.LogError("File error: " + fileName + " ->" + e.ToString());
            dictionary = null;
            if (notifyError)
            {
                error = ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        return true;
    }

    public static bool ParseTextAssetAsStringIntDictionary(string fileName, out Dictionary<string, int> dictionary) {
        // Resources.Load takes a path inside a Resources folder without extension; the Unity
        // object test is false for a missing asset or one that is not a TextAsset, and Error and
        // FileWithError stay untouched.
        TextAsset textAsset = Resources.Load(fileName) as TextAsset;
        if (textAsset)
        {
            var fileContents = textAsset.text;
            dictionary = ParseStringAsStringIntDictionary(fileContents);
        }
        else
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reads like ParseFileAsStringIntDictionary but keeps values as text.
    /// </summary>
    public static bool ParseFileAsStringStringDictionary(string fileName, out Dictionary<string, string> dictionary, bool encrypted = false, bool notifyError = true)
    {
        try
        {
            string fileContents = string.Empty;
            if (encrypted)
            {
                fileContents = Encryption.ReadEncryptedFile_ToString(fileName);
            }
            else
            {
                System.IO.StreamReader myFile = new System.IO.StreamReader(fileName);
                fileContents = myFile.ReadToEnd();
                myFile.Close();
            }
            dictionary = ParseStringAsStringStringDictionary(fileContents);
        }
        catch (FileNotFoundException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = FILE_NOT_FOUND_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicUnexpectedOperationException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_UNEXPECTED_OPERATION_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            if (notifyError)
            {
                error = CRYPTOGRAPHIC_ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        catch (Exception e)
        {
            SMKDebug.LogError("File error: " + fileName + " -> " + e.ToString());
            dictionary = null;
            if (notifyError)
            {
                error = ERROR;
                fileWithError = fileName;
            }
            return false;
        }
        return true;
    }

    public static bool ParseTextAssetAsStringStringDictionary(string fileName, out Dictionary<string, string> dictionary)
    {
        TextAsset textAsset = Resources.Load(fileName) as TextAsset;
        if (textAsset)
        {
            var fileContents = textAsset.text;
            dictionary = ParseStringAsStringStringDictionary(fileContents);
        }
        else
        {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            return false;
        }
        return true;
    }

    static Dictionary<string, int> ParseStringAsStringIntDictionary(string fileContents)
    {
        Dictionary<string, int> dictionary = new Dictionary<string, int>();
        // Every \r and \0 is removed before splitting on '\n'; lines starting with '#' at the very
        // first character are comments, while an indented '#' line is still parsed.
        fileContents = fileContents.Replace("\r", string.Empty);
        fileContents = fileContents.Replace("\0", string.Empty);

        var strings = fileContents.Split('\n');

        foreach(string str in strings)
        {
            if (!str.StartsWith("#"))
            {
                // Splitting on every '=' means a line needs exactly one: "a=b=c" and lines without
                // '=' are dropped. Only spaces are trimmed, not tabs.
                string[] keyValue = str.Split('=');
                if (keyValue.Length == 2)
                {
                    keyValue[0] = keyValue[0].TrimEnd(' ').TrimStart(' ');
                    keyValue[1] = keyValue[1].TrimEnd(' ').TrimStart(' ');
                    // The first occurrence of a key wins and later ones are ignored. A non-integer
                    // value stores 0, so "speed = fast" gives 0 while "speed = 12" gives 12.
                    if (!dictionary.ContainsKey(keyValue[0]))
                    {
                        int intValue;
                        if (Int32.TryParse(keyValue[1], out intValue))
                        {
                            dictionary.Add(keyValue[0], intValue);
                        }
                        else
                        {
                            dictionary.Add(keyValue[0], 0);
                        }
                    }

                }
            }
        }

        return dictionary;
    }

    static Dictionary<string, string> ParseStringAsStringStringDictionary(string fileContents)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        fileContents = fileContents.Replace("\r", string.Empty);
        fileContents = fileContents.Replace("\0", string.Empty);

        var strings = fileContents.Split('\n');

        foreach (string str in strings)
        {
            // Unlike the int and float parsers, this one trims before the comment test and splits
            // at the first '=' only, so values may contain '='.
            var trimmed = str.TrimEnd(' ').TrimStart(' ');
            if (!trimmed.StartsWith("#"))
            {
                string[] keyValue = new string[2];
                int equalSignPosition = trimmed.IndexOf('=');
                // Position 0 means an empty key and -1 means no '='; both lines are skipped.
                // Example: "title = A=B" followed by backslash, n, "C" gives key "title" and value
                // "A=B", a real newline, then "C".
                if (equalSignPosition > 0)
                {
                    keyValue[0] = trimmed.Substring(0, equalSignPosition).TrimEnd(' ').TrimStart(' ');
                    keyValue[1] = trimmed.Substring(equalSignPosition+1).TrimEnd(' ').TrimStart(' ').Replace("\\n", "\n");

                    if (dictionary.ContainsKey(keyValue[0]))
                    {
                        // A repeated key is logged as ">>key-->value" and the first value is kept.
                        SMKDebug.LogError(">>" + keyValue[0] + "-->" + keyValue[1]);
                    }
                    else
                    {
                        dictionary.Add(keyValue[0], keyValue[1]);
                    }

                }
            }
        }

        return dictionary;
    }

    /// <summary>
    /// Has no notifyError flag and always records failures; with no cryptographic catches, a
    /// decryption failure is recorded as ERROR (1) rather than 3 or 4.
    /// </summary>
    public static bool ParseFileAsStringFloatDictionary(string fileName, out Dictionary<string, float> dictionary, bool encrypted = false) {
        try {
            string fileContents = string.Empty;
            if (encrypted)
            {
                fileContents = Encryption.ReadEncryptedFile_ToString(fileName);
            }
            else
            {
                System.IO.StreamReader myFile = new System.IO.StreamReader(fileName);
                fileContents = myFile.ReadToEnd();
                myFile.Close();
            }
            dictionary = ParseStringAsStringFloatDictionary(fileContents);
        }
        catch (FileNotFoundException) {
            SMKDebug.LogError("File not found: " + fileName);
            dictionary = null;
            error = FILE_NOT_FOUND_ERROR;
            fileWithError = fileName;
            return false;
        }
        catch (Exception e) {
            SMKDebug.LogError("File error: " + fileName + " -> " + e.ToString());
            dictionary = null;
            error = ERROR;
            fileWithError = fileName;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Same line rules as the int parser: exactly one '=', first key wins, unparseable values
    /// become 0.
    /// </summary>
    private static Dictionary<string, float> ParseStringAsStringFloatDictionary(string fileContents)
    {
        Dictionary<string, float> dictionary = new Dictionary<string, float>();

        fileContents = fileContents.Replace("\r", string.Empty);
        fileContents = fileContents.Replace("\0", string.Empty);

        var strings = fileContents.Split('\n');

        foreach (string str in strings)
        {
            if (!str.StartsWith("#"))
            {
                string[] keyValue = str.Split('=');
                if (keyValue.Length == 2)
                {
                    keyValue[0] = keyValue[0].TrimEnd(' ').TrimStart(' ');
                    keyValue[1] = keyValue[1].TrimEnd(' ').TrimStart(' ');
                    if (!dictionary.ContainsKey(keyValue[0]))
                    {
                        // The file's numbers use a dot whatever the machine's culture.
                        float floatValue;
                        // AllowThousands with the invariant culture reads ',' as a group
                        // separator, so "1,234.5" yields 1234.5, and NumberStyles.Float also
                        // accepts exponent forms such as "1e3".
                        if (float.TryParse(keyValue[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out floatValue))
                        {
                            dictionary.Add(keyValue[0], floatValue);
                        }
                        else
                        {
                            dictionary.Add(keyValue[0], 0);
                        }
                    }
                }
            }
        }

        return dictionary;
    }
}
