/*
 * Builds an svn revert command for _directory with credentials and no prompts. Unlike CheckOut,
 * --depth is always written, so the depth passed in becomes part of every command.
 */
using UnityEngine;

public class Revert : SVN
{
	private string _depth;
	public Revert(SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory, string depth)
		:base(manager, svnName, svnPath, username, password, rev, URL, directory)
	{	
		_depth = depth;
	}
	
	protected override string SVNAction ()
	{
		return "revert --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + 
			" --non-interactive --no-auth-cache "+ "--depth "+SVNArgument.Quote(_depth) + " " + SVNArgument.Quote(_directory);
	}
}
