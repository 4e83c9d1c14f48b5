/// <summary>
/// States ChangeUpdaterState can move the updater to; NoChange leaves the current one.
/// </summary>
public enum UpdaterStates
{
	NoChange = 0,
	StartingExecution,
	FreePermission,
	CheckingRepository,
	Downloading,
	Reverting,
	WaitingForMoving,
	Moving,
	LaunchingApplication,
	ErrorState,
	OldRestartState
}
