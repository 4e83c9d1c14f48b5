/*
 * Runs the CHECK_SIM exchange for the launcher on top of SimFleetManagerWS. WriteRequest builds
 * the XML with Cerberus.WriteCheckSimLauncherRequest, Request sends the base class's GetRequest()
 * text to Cerberus.CheckSim, and ReadResponse parses the reply into Cerberus's static state. Fake
 * request and response text comes from the parent node of the UpdaterConfiguration entries, or is
 * empty when an entry is absent. The summaries and GetAuthenticationType read that shared state
 * back, so they show the last parsed reply.
 */
using System;
using UnityEngine;

/*******************************************************
 * It is created in order to read a Web Service result *
 *******************************************************/
public class CheckSimLauncherWS : SimFleetManagerWS
{
	public CheckSimLauncherWS() : base()
	{
	}
	
	public CheckSimLauncherWS(Action<WS.WSResult> responseTarget) : base(responseTarget)
	{
	}
			
	protected override string ReadFakeRequest()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeCheckSimRequest))
		{
			return UpdaterConfiguration.Instance.FakeCheckSimRequest.ParentNode.InnerXml;
		}else
		{
			return string.Empty;
		}
	}
	
	protected override string ReadFakeResponse()
	{
		if(ObjectUtil.IsNotNull(UpdaterConfiguration.Instance.FakeCheckSimResponse))
		{
			return UpdaterConfiguration.Instance.FakeCheckSimResponse.ParentNode.InnerXml;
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
		return Cerberus.WriteCheckSimLauncherRequest();
	}
	
	protected override bool CallInThread()
	{
		return false;
	}
	
	protected override string Request(string request)
	{
		return Cerberus.CheckSim(GetRequest());
	}
	
	protected override WS.WSResult ReadResponse(string response)
	{
		// An empty response leads to a second CheckSim call, so parsing still gets a reply; in the
		// Unity editor CheckSim returns a fixed built-in response.
		if(string.IsNullOrEmpty(response))
		{
			response = (Cerberus.CheckSim(GetRequest()));
		}
		// ReadCheckSimResponse resets the flags before it parses, and it returns RETURN_CODE, or
		// -777 when that element is missing.
		int returnCode = Cerberus.ReadCheckSimResponse(response);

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
		// IsUpdateAllowed reports true whenever the local branch configuration is in use, whatever
		// the reply said.
		return "AUTHENTICATION: " + Cerberus.GetAuthenticationType() + " BATCH:" + Cerberus.isBatch() + " EXECUTE:" + Cerberus.IsExecutionAllowed() + " UPDATE: " + Cerberus.IsUpdateAllowed();
	}

	protected override int ErrorOffset()
	{
		return 5100;
	}

    public AuthenticationType GetAuthenticationType()
    {
        return Cerberus.GetAuthenticationType();
    }
}
