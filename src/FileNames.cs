using System.IO;
using UnityEngine;

/// <summary>
/// Paths of the running program.
/// </summary>
public static class FileNames
{
	/// <summary>
	/// Folder of the running program (the one holding its _Data folder and its Data folder), ending
	/// with a separator.
	/// </summary>
	public static string GetApplicationPath()
	{
		return Path.GetDirectoryName(Application.dataPath) + "/";
	}
}
