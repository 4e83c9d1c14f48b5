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
        // An empty user name or password would make Replace throw.
        if (_username.IsNotNull() && _password.IsNotNull() && text.IsNotNull())
            return text.Replace(_username, "********").Replace(_password, "********");
        else
            return text;            
    }
}
