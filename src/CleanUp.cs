/*
 * Returns the svn cleanup command for the working copy at _directory; the credentials, revision
 * and URL taken by the constructor are not used.
 */
using UnityEngine;

public class CleanUp : SVN
{
	public CleanUp(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory)
		:base(manager, svnName, svnPath, username, password, rev, URL, directory)
	{	
		
	}
	
	protected override string SVNAction ()
	{
		return "cleanup " + SVNArgument.Quote(_directory);
	}
}
