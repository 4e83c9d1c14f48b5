/*
 * Wraps the Cerberus serial-number lookup as a SimFleetManagerWS call. The written request is the
 * fixed placeholder <Empty/>, Request calls Cerberus.GetSerial for an XML reply, and ReadResponse
 * parses it so that Cerberus stores SERIAL_NUMBER and the return code. The launcher error mapping
 * replaces the base class's mapping.
 */
using System;
using UnityEngine;

/*******************************************************
 * It is created in order to read a Web Service result *
 *******************************************************/
public class GetSerialNumberLauncherWS : SimFleetManagerWS
{
	public GetSerialNumberLauncherWS() : base()
	{
	}
	
	public GetSerialNumberLauncherWS(Action<WS.WSResult> responseTarget) : base(responseTarget)
	{
	}
			
	protected override string ReadFakeRequest()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeSerialNumberRequest))
		{
			return UpdaterConfiguration.Instance.FakeSerialNumberRequest.ParentNode.InnerXml;
		}else
		{
			return string.Empty;
		}
	}
	
	protected override string ReadFakeResponse()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeSerialNumberResponse))
		{
			// Unlike the fake request, the fake response takes the node's own inner XML, not its
			// parent's.
			return UpdaterConfiguration.Instance.FakeSerialNumberResponse.InnerXml;
		}else
		{
			return string.Empty;
		}
	}
	
	protected override void GetError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt)
	{
		ErrorCodesManager.GetSimFleetManagerLauncherError(internalErrorCode, internalErrorMessage, out groupErrorCode, out errorCode, out errorMessage, out hasToInterrupt);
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
		return "<Empty/>";
	}
	
	protected override bool CallInThread()
	{
		return false;
	}
	
	protected override string Request(string request)
	{
		return Cerberus.GetSerial();
	}
	
	protected override WS.WSResult ReadResponse(string response)
	{
		// The result is -777 without a RETURN_CODE element; a reply with no SERIAL_NUMBER leaves
		// the stored serial unchanged.
		int returnCode = Cerberus.ReadGetSerialNumberResponse(response);
		
		WS.WSResult result = new WS.WSResult(returnCode, this);
		result.SetResultMessage(AuthenticationWebServices.GetReturnMessage());
		
		return result;
	}

	protected override string RequestSummary()
	{
		return string.Empty;
	}
	
	protected override string ResponseSummary()
	{
		// getSerialNumberStr returns EDITOR_SERIAL in the Unity editor, so the summary shows that
		// value there.
		return "SERIAL: " + Cerberus.getSerialNumberStr();
	}

	protected override int ErrorOffset()
	{
		return 5400;
	}
}
