/*
 * Builds an svn relocate command that points the working copy in _directory at _URL. It passes the
 * credentials without caching them and without prompting; the revision is not used.
 */
using UnityEngine;

public class Relocate : SVN
{
	public Relocate(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory)
			:base(manager, svnName, svnPath, username, password, rev, URL, directory)
	{	
	}
	
	protected override string SVNAction()
	{
		return "relocate  --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
			" --non-interactive --no-auth-cache " + 
				SVNArgument.Quote(_URL) + " " + SVNArgument.Quote(_directory);
	}
}
