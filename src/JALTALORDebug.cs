using System;

/// <summary>
/// SMKDebug for callers that tag with JALTALORDebugTag. The tag is mapped by name onto SMKDebugTag
/// and the message goes through SMKDebug, so both print and send alike.
/// </summary>
public static class JALTALORDebug
{
	public static void Log(object message, string title = null, JALTALORDebugTag tag = JALTALORDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
	{
		SMKDebug.Log(message, title, ToSMKDebugTag(tag), context, printStackTrace);
	}

	public static void LogError(object message, string title = null, JALTALORDebugTag tag = JALTALORDebugTag.DEFAULT, UnityEngine.Object context = null, bool printStackTrace = false)
	{
		SMKDebug.LogError(message, title, ToSMKDebugTag(tag), context, printStackTrace);
	}

	private static SMKDebugTag ToSMKDebugTag(JALTALORDebugTag tag)
	{
		return (SMKDebugTag)Enum.Parse(typeof(SMKDebugTag), tag.ToString());
	}
}
