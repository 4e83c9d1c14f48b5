/*
 * Adds a TrimEnd overload that strips one exact suffix, once: "abc.txt" with ".txt" gives "abc",
 * and null input returns null.
 */
using System;


public static class StringUtility
{
    public static string TrimEnd(this string input, string suffixToRemove)
    {
        if (input != null && suffixToRemove != null && input.EndsWith(suffixToRemove))
        {
            return input.Substring(0, input.Length - suffixToRemove.Length);
        }
        else return input;
    }

}
