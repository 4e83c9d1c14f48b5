/// <summary>
/// Builds the arguments for svn update of _directory: non-interactive, no cached credentials,
/// conflicts settled with --accept theirs-conflict, and the working depth set to _depth, which is
/// not quoted. --revision is added unless _rev is -1, and the username, password and directory go
/// through QuoteArgument.
/// </summary>
public class Update : SVN
{

    private string _depth;
    public Update(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory, string depth) : base(manager, svnName, svnPath, username, password, rev, URL, directory)
    {
        this._depth = depth;
    }

    protected override string SVNAction()
    {
        if (_rev == -1)
        {
            return "update " + "--username " + QuoteArgument(_username) + " --password " + QuoteArgument(_password) + " --non-interactive --no-auth-cache --accept theirs-conflict --set-depth " + _depth + " " + QuoteArgument(_directory);
        }
        else
        {
            return "update " + "--username " + QuoteArgument(_username) + " --password " + QuoteArgument(_password) + " --revision " + _rev + " --non-interactive --no-auth-cache --accept theirs-conflict --set-depth " + _depth + " " + QuoteArgument(_directory);
        }
    }
}
