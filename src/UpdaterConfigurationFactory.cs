using System.IO;
using UnityEngine;

/// <summary>
/// Builds the configuration used when there is no config.xml.
/// </summary>
public class UpdaterConfigurationFactory
{
	/// <summary>
	/// Production branch, install root = the launcher's folder, svn.exe (svn_path empty: working
	/// directory or path) and Simescar.exe, English texts. Repository URL and credentials stay empty: on a
	/// production branch the licence manager gives them. Every other setting keeps its default.
	/// </summary>
	public UpdaterConfiguration CreateDefaultUpdaterConfiguration()
	{
		UpdaterConfiguration configuration = new UpdaterConfiguration();
		configuration.Branch = 0;
		configuration.SoftwareType = 0;
		configuration.root_path = Path.GetDirectoryName(Application.dataPath);
		configuration.svn_name = "svn.exe";
		configuration.sim_name = "Simescar.exe";
		configuration.Language = "en";
		return configuration;
	}
}
