/// <summary>
/// A phase of the updater. Each state says which repository work may run while it is current and
/// shows its localized text on screen through RecoverState.
/// </summary>
public abstract class UpdaterState
{
	/// <summary>
	/// Localized text of the state, set by RecoverState.
	/// </summary>
	public string StateText { get; protected set; }

	public string getStateText()
	{
		return StateText;
	}

	public abstract bool isRevertingAllowed();

	public abstract bool isMovingAllowed();

	public abstract bool isDownloadingAllowed();

	public abstract bool isInitializingAllowed();

	public abstract bool revertneeded();

	public abstract bool changeModeAllowed();

	public abstract bool IsThereAnError();

	/// <summary>
	/// Sets the state text and puts the screen in the state's layout.
	/// </summary>
	public abstract void RecoverState();
}
