/*
 * Provides the shared base for the Cerberus-backed web services. It reports itself enabled only
 * when the web-service level is 1 or above, judges return codes through Cerberus.isOK, maps errors
 * through ErrorCodesManager, and takes each transaction state message from the localization
 * server.
 */
using System;
using UnityEngine;

/*******************************************************
 * It is created in order to read a Web Service result *
 *******************************************************/
public abstract class SimFleetManagerWS : WS
{
	public SimFleetManagerWS() : base()
	{
	}
	
	public SimFleetManagerWS(Action<WS.WSResult> responseTarget) : base(responseTarget)
	{
	}
	
	protected override void Init()
	{
	}
	
	protected override bool IsEnabled()
	{
		if(GetEnableWebServicesLevel() < 1)
		{
			return false;
		}
		return true;
	}
	
	public override bool IsError(int errorCode)
	{
		// Codes 0 and 1 count as success only while Cerberus's active flag is true, so code 0
		// after a CHECK_SIM reply with ACTIVE false still counts as an error.
		return !Cerberus.isOK(errorCode);
	}

	protected override void GetError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt)
	{
		// The three launcher services override this with the launcher error mapping.
		ErrorCodesManager.GetSimFleetManagerError(internalErrorCode, internalErrorMessage, out groupErrorCode, out errorCode, out errorMessage, out hasToInterrupt);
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
}
