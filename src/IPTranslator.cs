using UnityEngine;
using System.Net;

/// <summary>
/// Replaces the host of a web address with its first resolved IP address.
/// </summary>
public class IPTranslator
{
    /// <summary>
    /// Convert the Dns URL in his IP reference if is available.
    /// </summary>
    /// <param name="URL">The URL to convert.</param>
    /// <returns>The URL whit ip address</returns>
    public static string convertDNSURLtoIPURL(string URL)
    {
        string newURL = URL;
        try
        {
            // Get dnsHostName from url to translate
            string[] separatorUrl = new string[] { "//", "/" };
            string[] urlSplited = URL.Split(separatorUrl, System.StringSplitOptions.RemoveEmptyEntries);

            // Translate dnsHostName to IP Address
            IPAddress[] ip = Dns.GetHostAddresses(urlSplited[1]);

            if (ip.Length >= 1)
                newURL = newURL.Replace(urlSplited[1], ip[0].ToString());
        }
        catch 
        {
            // A failed lookup or a too-short split returns the input unchanged.
            return URL;
        }
        return newURL;
    }

}
