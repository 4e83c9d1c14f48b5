/// <summary>
/// Names of the files the updater writes and reads. The product files are relative to
/// Application.dataPath.
/// </summary>
public static class UpdaterFileNames
{
	/// <summary>
	/// Log of every svn command and its output, in the working directory. SVNLogReader keeps the
	/// numbered backups beside it and the "old" copy under the data path.
	/// </summary>
	public static string svnlog = "SVN.log";

	public static string productFile(string product)
	{
		return "/configuration/products/product_config_" + product + ".xml";
	}

	public static string productByCountryFile(string product, string country)
	{
		return "/configuration/products/product_config_" + product + "_" + country + ".xml";
	}
}
