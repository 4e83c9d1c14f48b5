/*
 * Runs svn info either on the local working copy or, with lastRepositoryInfo, on the remote _URL
 * with credentials, and parses the text output into an InfoResult. SVNOperation does this in one
 * call and keeps the result for ObtainResult. SVNAsynchronousOperationInfo starts a coroutine on
 * the manager and passes the parsed result, together with the given RepositoryPath, to the
 * caller's callback. Both paths create _directory first if it is missing, and both parse the
 * output read back through logReader after the command finishes.
 */
using System;
using System.Text.RegularExpressions;

public class InfoResult
{
	public SVNError[] errors;
	public string infoURL = string.Empty;
	public string infoRevision = string.Empty;
	public string infoLastRevision = string.Empty;
	public string infoError = string.Empty;
	public string content = string.Empty;
};

public class Info : SVN
{
	private bool _lastRepositoryInfo;
	private Regex errorRegex;
	private InfoResult infoResult;

	private Action<InfoResult, RepositoryPath> callbackOp;
	private RepositoryPath rootpath;
	
	public Info (SVNManager manager, string svnName, string svnPath, string username, string password, int rev, string URL, string directory, bool lastRepositoryInfo)
		:base (manager, svnName, svnPath, username, password, rev, URL, directory)
	{
		_lastRepositoryInfo = lastRepositoryInfo;
		// Matches svn error codes such as "E155007: " anywhere in the output. The case-insensitive
		// option also accepts a lowercase "e".
		errorRegex = new System.Text.RegularExpressions.Regex(@"E[0-9]{1,10}: ", RegexOptions.IgnoreCase);
	}
	
	/// <summary>
	/// Returns null until SVNOperation or the asynchronous callback has run at least once.
	/// </summary>
	public InfoResult ObtainResult()
	{
		return infoResult;
	}
	
	public override SVNError[] SVNOperation()
	{
		
		FileManagerFacade fileManager = FileManagerFacade.Instance;
		if(!fileManager.existDirectory(_directory))
			fileManager.CreateDirectory(_directory);
		
		SVNError[] errors = Launch(SVNAction());
		// ParseSVNInfo reads the log produced by the command just launched, so it must come after
		// Launch.
		infoResult = ParseSVNInfo();
		infoResult.errors = errors;
		
		return errors;
	}
	
	public void SVNAsynchronousOperationInfo(RepositoryPath rootpath, Action<InfoResult, RepositoryPath> callback)
	{
		this.rootpath = rootpath;
		// The callback and root path are held in fields until ReturnInfoCallBack runs, so a second
		// asynchronous call on the same instance before the first finishes replaces them.
		callbackOp = callback;
		FileManagerFacade fileManager = FileManagerFacade.Instance;
		if(!fileManager.existDirectory(_directory))
			fileManager.CreateDirectory(_directory);
		
		_manager.StartCoroutine(LaunchAsynchronous(SVNAction(), ReturnInfoCallBack));
	}
	
	private void ReturnInfoCallBack(SVNError[] errors)
	{
		infoResult = ParseSVNInfo();
		infoResult.errors = errors;
		callbackOp(infoResult, rootpath);
	}
	
	protected override string SVNAction()
	{
		if (!_lastRepositoryInfo)
			return "info " + SVNArgument.Quote(_directory);
		// The remote form sends the credentials and queries _URL instead of _directory, so the
		// result describes the repository rather than the local copy.
		return "info --username " + SVNArgument.Quote(_username) + " --password " + SVNArgument.Quote(_password) + " " + SVNArgument.Quote(_URL);
	}
	
	private InfoResult ParseSVNInfo()
	{
		string content = logReader.getSVNResultingLog();
		InfoResult infoResult = new InfoResult();
		infoResult.content = content;
		string[] lines = content.Split('\n');
		
		foreach(string line in lines)
		{
			// Lines are checked one by one, and a later match overwrites an earlier one. "Relative
			// URL: " lines are skipped so that only the absolute URL line is kept.
			if(line.Contains("URL: ") && !line.Contains("Relative URL: "))
				infoResult.infoURL = line.Replace("URL: ",string.Empty).Trim().Replace("\n",string.Empty).TrimEnd('\r', '\n');
			if(line.Contains("Revision: "))
				infoResult.infoRevision =	line.Replace("Revision: ",string.Empty).Replace(" ",string.Empty).Replace("\n",string.Empty).TrimEnd('\r', '\n');
			if(line.Contains("Last Changed Rev: "))
				infoResult.infoLastRevision = line.Replace("\n",string.Empty).Replace("Last Changed Rev: ",string.Empty).Replace(" ",string.Empty).TrimEnd('\r', '\n');				
		}		
		Match m = errorRegex.Match(content);
		
		if(m.Success)
		{
			Group match = m.Groups[0];
			// Cuts the trailing ": " required by the regex, so "E155007: " becomes "E155007". Only
			// the first error code in the output is kept.
			infoResult.infoError = match.Value.Substring(0,match.Value.Length-2);
			MonoSingleton<ConsoleAnimateText>.Instance.LogError("   error:'" + infoResult.infoError + "'");
		}
		return infoResult;
	}
}
