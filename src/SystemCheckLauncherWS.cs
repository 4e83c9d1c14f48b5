using System;
using UnityEngine;

/*******************************************************
 * It is created in order to read the system check     *
 * of the launcher installation                        *
 *******************************************************/
public class SystemCheckLauncherWS : WS
{
	/// <summary>
	/// The answer of the last check; Request fills it and ReadResponse reads it.
	/// </summary>
	private SystemCheckDLL.authStruct authorization;

	public SystemCheckLauncherWS() : base()
	{
	}

	public SystemCheckLauncherWS(Action<WS.WSResult> responseTarget) : base(responseTarget)
	{
	}

	protected override void Init()
	{
		// Nothing to prepare: the check is a call to the local system check library.
	}

	/// <summary>
	/// The check runs on this machine and needs no web service, so it is always enabled.
	/// </summary>
	protected override bool IsEnabled()
	{
		return true;
	}

	/// <summary>
	/// 0 is OK; 1 (the check failed to run) is only logged and above 1 the installation is wrong.
	/// </summary>
	public override bool IsError(int errorCode)
	{
		return errorCode != 0;
	}

	protected override void GetError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt)
	{
		ErrorCodesManager.GetSystemCheckError(internalErrorCode, internalErrorMessage, out groupErrorCode, out errorCode, out errorMessage, out hasToInterrupt);
	}

	protected override string GetNotStartedTransactionStateMessage()
	{
		return CLocalizationServer.Get("ws_generic_NotStarted");
	}

	protected override string GetWrittingRequestStateMessage()
	{
		return CLocalizationServer.Get("ws_generic_WrittingRequest");
	}

	protected override string GetWaitingForResponseStateMessage()
	{
		return CLocalizationServer.Get("ws_generic_WaitingForResponse");
	}

	protected override string GetReadingResponseStateMessage()
	{
		return CLocalizationServer.Get("ws_generic_ReadingResponse");
	}

	protected override string GetFinishedTransactionStateMessage()
	{
		return CLocalizationServer.Get("ws_generic_Finished");
	}

	/// <summary>
	/// The system check has no fake request.
	/// </summary>
	protected override string ReadFakeRequest()
	{
		return string.Empty;
	}

	/// <summary>
	/// The system check has no fake response.
	/// </summary>
	protected override string ReadFakeResponse()
	{
		return string.Empty;
	}

	protected override string GetFakeRequestKey()
	{
		return string.Empty;
	}

	protected override string GetFakeResponseKey()
	{
		return string.Empty;
	}

	protected override string WriteRequest()
	{
		// The launcher check takes no input, so a placeholder element stands in as the request.
		return "<Empty/>";
	}

	protected override bool CallInThread()
	{
		return false;
	}

	/// <summary>
	/// Checks the launcher installation; the answer is kept and its result returned as text.
	/// </summary>
	protected override string Request(string request)
	{
		authorization = InitialChecker.CheckLauncherInstallation();
		return authorization.result + ": " + authorization.message;
	}

	protected override WS.WSResult ReadResponse(string response)
	{
		WS.WSResult result = new WS.WSResult(authorization.result, this);
		result.SetResultMessage(authorization.message);

		return result;
	}

	protected override string RequestSummary()
	{
		return "MODEL: 100 (launcher)";
	}

	protected override string ResponseSummary()
	{
		return "SYSTEM CHECK: " + authorization.result + " " + authorization.message;
	}

	/// <summary>
	/// System check codes are looked up as they are (error 7.2 for result 2).
	/// </summary>
	protected override int ErrorOffset()
	{
		return 0;
	}
}
