/// <summary>
/// What RepositoryPathManager.deleteTempfolders deleted. The default value (0) means nothing was
/// deleted.
/// </summary>
public enum deleteTempFolderResult
{
	noDirectoryDeleted = 0,
	oldDirectoryDeleted,
	tempDirectoryDeleted,
	oldandtempDirectoryDeleted
}
