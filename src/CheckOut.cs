/*
 * Builds the argument string for an svn checkout that puts one repository folder into _directory,
 * with the username and password given and no stored credentials or prompts. The source URL is
 * either an explicit override or _URL joined to a subfolder, and the revision and depth decide
 * which flags are added.
 */
using UnityEngine;

public class CheckOut : SVN
{
	private string _svnDir;
	private string _correctURL;
	private string _depth;
	
	public CheckOut(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, 
					string directory, string svnDir, string correct_URL, string depth = "")
		:base(manager, svnName, svnPath, username, password, rev, URL, directory)
	{		
		_svnDir = svnDir;
		_correctURL = correct_URL;
		_depth = depth;
	}
	
	protected override string SVNAction ()
	{
		string url;
		// An empty or null correct_URL falls back to _URL + _svnDir. This is plain concatenation
		// with no separator added, so the separator must already be on one of the two parts.
		if(string.IsNullOrEmpty(_correctURL))
			url = _URL+ _svnDir;
		else
			url = _correctURL;
		
		// A revision of -1 leaves out --revision, so svn checks out the latest revision. Any other
		// value is written as "--revision N", for example "--revision 42".
		if (_rev == -1) 
		{
			// --depth is added only when a depth was given; the default "" leaves the flag out and
			// svn uses its own default depth.
			if(!string.IsNullOrEmpty(_depth))
				return "checkout --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
					" --non-interactive --no-auth-cache " + "--depth "+SVNArgument.Quote(_depth)+" " + SVNArgument.Quote(url) + " " + SVNArgument.Quote(_directory);
			else
				return "checkout --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
					" --non-interactive --no-auth-cache " + SVNArgument.Quote(url) + " " + SVNArgument.Quote(_directory);
		}
		else
		{
			if(!string.IsNullOrEmpty(_depth))
				return "checkout --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
					" --revision "+_rev+" --non-interactive --no-auth-cache --depth " + SVNArgument.Quote(_depth) + " " + SVNArgument.Quote(url) + " " + SVNArgument.Quote(_directory);
			else 
				return "checkout --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
					" --revision "+_rev+" --non-interactive --no-auth-cache " + SVNArgument.Quote(url) + " " + SVNArgument.Quote(_directory);
		}
	}
}
