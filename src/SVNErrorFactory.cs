/*
 * Spots svn error lines by their E<digits>: code and turns each one into an SVNError classified by
 * DetermineErrorKey. It also echoes the line to ConsoleAnimateText as an error and keeps it in
 * ErrorList. Errors pile up for the life of the factory, and ObtainErrors returns them as a new
 * array.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class SVNErrorFactory
{
    /// <summary>
    /// Case-insensitive, so a lowercase code also matches; it then falls to NotRegistered, because
    /// the switch below compares exactly.
    /// </summary>
    private Regex errorRegex = new Regex("E[0-9]{1,10}: ", RegexOptions.IgnoreCase);
    private List<SVNError> ErrorList = new List<SVNError>();
    private ConsoleAnimateText console = ConsoleAnimateText.Instance;

    public SVNErrorFactory()
    {
    }

    public SVNError[] ObtainErrors()
    {
        return ErrorList.ToArray();
    }

    /// <summary>
    /// Only the first code in a line counts. Example: 'svn: E170001: Authorization failed' matches
    /// 'E170001: ', cutting the last two characters gives E170001, and the key is
    /// AuthorizationFailed. A line without a code returns null and records nothing.
    /// </summary>
    public SVNError ReadErrors(string line)
    {
        Match match = errorRegex.Match(line);
        if (match.Success)
        {
            Group group = match.Groups[0];
            SVNError error = new SVNError();
            error.ErrorCode = group.Value.Substring(0, group.Value.Length - 2);
            error.ErrorKey = DetermineErrorKey(error.ErrorCode);
            error.ErrorMessage = line;
            ErrorList.Add(error);
            console.LogError(line);
            return error;
        }
        return null;
    }

    private SVNErrorKey DetermineErrorKey(string ErrorCode)
    {
        SVNErrorKey eKey;        
        switch (ErrorCode)
        {
            case "E155007":
                eKey = SVNErrorKey.RepoNotFound;
                break;
            case "E730060":
                eKey = SVNErrorKey.BadConnection;
                break;
            case "E170009":
                eKey = SVNErrorKey.SwitchError;
                break;
            case "E155024":
                eKey = SVNErrorKey.RelocationError;
                break;
            case "E170001":
                eKey = SVNErrorKey.AuthorizationFailed;
                // The authorization and refused-connection codes also print a critical message to
                // ConsoleRepositoryConfiguration and to the launcher console, besides the line
                // itself.
                ConsoleRepositoryConfiguration.Instance.Log("SVN Critical Error: SVN user authorization Failed!!!!!!!!!!!!!");
                console.LogError("SVN Critical Error: SVN user authorization Failed!!!!!!!!!!!!!");
                break;
            case "E730061":
                eKey = SVNErrorKey.ServerDenyConnection;
                ConsoleRepositoryConfiguration.Instance.Log("SVN Critical Error: Can't connect to host. No connection could be made because the target machine actively refused it.!!!!!!!!!!!!!");
                console.LogError("SVN Critical Error: Can't connect to host. No connection could be made because the target machine actively refused it.!!!!!!!!!!!!!");
                break;
            default:
                eKey = SVNErrorKey.NotRegistered;
                break;
        }

        return eKey;
    }
}
