/// <summary>
/// Shows error notifications to the user: on the additional text of the screen and on the console.
/// </summary>
public class UpdaterErrorManager : MonoSingleton<UpdaterErrorManager>
{
	public void ErrorNotification(string message)
	{
		UpdaterStatus status = MonoSingleton<UpdaterStatus>.Instance;
		if (ObjectUtil.IsNotNull(status.AdditionalText))
		{
			status.AdditionalText.text = message;
			status.AdditionalText.enabled = true;
		}
		MonoSingleton<ConsoleAnimateText>.Instance.LogError(message);
	}
}
