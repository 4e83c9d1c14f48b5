using UnityEngine;

/// <summary>
/// Masks the stored user name and password in text, for example before logging it.
/// </summary>
public static class SVNCensor
{
    public static string _username;
    public static string _password;

    public static string Censor(string text)
    {
        // Only a user name or password that is not empty is masked: Replace cannot take an empty
        // string.
        if (!string.IsNullOrEmpty(_username) && text.IsNotNull())
            text = text.Replace(_username, "********");
        if (!string.IsNullOrEmpty(_password) && text.IsNotNull())
            text = text.Replace(_password, "********");
        return text;
    }
}
