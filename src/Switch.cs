/// <summary>
/// Builds the arguments for svn switch: non-interactive, no cached credentials and ignoring
/// ancestry, switching _directory to _URL, with --revision added unless _rev is -1. The username,
/// password, URL and directory are each quoted with QuoteArgument.
/// </summary>
public class Switch : SVN
{
    public Switch(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory) : base(manager, svnName, svnPath, username, password, rev, URL, directory)
    {
    }

    protected override string SVNAction()
    {
        if (_rev == -1)
        {
            return "switch " + " --username " + QuoteArgument(_username) + " --password " + QuoteArgument(_password) + " --non-interactive --no-auth-cache --ignore-ancestry " + QuoteArgument(_URL) + " " + QuoteArgument(_directory);
        }
        else
        {
            return "switch " + " --username " + QuoteArgument(_username) + " --password " + QuoteArgument(_password) + " --revision " + _rev + " --non-interactive --no-auth-cache --ignore-ancestry " + QuoteArgument(_URL) + " " + QuoteArgument(_directory);
        }
    } 
}
