/*
 * Wraps the Cerberus hardware-ID lookup as a SimFleetManagerWS call. The written request is the
 * fixed placeholder <Empty/>, Request calls Cerberus.GetHWID for an XML reply without using the
 * request text, and ReadResponse parses that reply so that Cerberus stores the HWID and the return
 * code. Fake request and response XML comes from the parent node of the UpdaterConfiguration
 * entries, falling back to an empty string.
 */
using System;
using UnityEngine;

/*******************************************************
 * It is created in order to read a Web Service result *
 *******************************************************/
public class GetHWIDLauncherWS : SimFleetManagerWS
{
	public GetHWIDLauncherWS() : base()
	{
	}
	
	public GetHWIDLauncherWS(Action<WS.WSResult> responseTarget) : base(responseTarget)
	{
	}
		
	protected override string ReadFakeRequest()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeHWIDRequest))
		{
			return UpdaterConfiguration.Instance.FakeHWIDRequest.ParentNode.InnerXml;
		}else
		{
			return string.Empty;
		}
	}
	
	protected override string ReadFakeResponse()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeHWIDResponse))
		{
			return UpdaterConfiguration.Instance.FakeHWIDResponse.ParentNode.InnerXml;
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
		return Cerberus.GetHWID();
	}
	
	protected override WS.WSResult ReadResponse(string response)
	{
		// The result is -777 when the reply has no RETURN_CODE, and the stored HWID keeps its
		// earlier value when no HWID element is present.
		int returnCode = Cerberus.ReadGetHWIDResponse(response);
		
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
		return "HWID:" + GetHWID();
	}
	
	public string GetHWID()
	{
		// In the Unity editor this returns EDITOR_HWID instead of the parsed value.
		return Cerberus.GetHardwareID();
	}

	protected override int ErrorOffset()
	{
		// 5300 keeps this service apart from the 5100 used by the check-sim service and the 5400
		// used by the serial-number service.
		return 5300;
	}
}
