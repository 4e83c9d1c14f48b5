/// <summary>
/// Three outcomes: obsolete, path belongs to root, or root belongs to path.
/// </summary>
public enum ObsoleteResult {
	isObsolete, pathBelongsToRoot, rootBelongsToPath
}
