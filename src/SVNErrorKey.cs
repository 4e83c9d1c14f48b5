/// <summary>
/// Nine error keys covering registration, repository lookup, connection, switching, relocation,
/// authorization, scope and restart.
/// </summary>
public enum SVNErrorKey {
    NotRegistered, RepoNotFound, BadConnection, SwitchError, RelocationError,
	AuthorizationFailed, ServerDenyConnection, OutOfScope, RestartApplication
}
