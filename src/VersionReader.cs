using System;
using System.IO;

/// <summary>
/// Reads SMKVersion.txt files: the first line is the version, the second the checksum of the
/// folder. The installed simulator's file is in the application folder.
/// </summary>
public static class VersionReader
{
	private const string VersionFileName = "SMKVersion.txt";

	/// <summary>
	/// Version shown to the user and sent to the licence manager; empty when the simulator has no
	/// version file.
	/// </summary>
	public static string GetPublicVersion()
	{
		return ReadLatestPublic(RepositoryStructure.Instance.GetApplicationPath() + "/" + VersionFileName);
	}

	/// <summary>
	/// Version ID of the installed simulator, the line the licence manager's required version is
	/// compared with; empty when the simulator has no version file.
	/// </summary>
	public static string GetInternalVersion()
	{
		return ReadFirstLine(RepositoryStructure.Instance.GetApplicationPath() + "/" + VersionFileName);
	}

	/// <summary>
	/// Version in the given SMKVersion.txt; empty when the file is missing or unreadable.
	/// </summary>
	public static string ReadLatestPublic(string versionFilePath)
	{
		return ReadFirstLine(versionFilePath).Trim();
	}

	private static string ReadFirstLine(string path)
	{
		try
		{
			if (!File.Exists(path))
			{
				return string.Empty;
			}
			string[] lines = File.ReadAllLines(path);
			return lines.Length > 0 ? lines[0] : string.Empty;
		}
		catch (Exception e)
		{
			SMKDebug.LogError("VersionReader: cannot read " + path + ": " + e.Message);
			return string.Empty;
		}
	}
}
