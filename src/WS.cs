using System;
using System.Threading;
using UnityEngine;

/*******************************************************
 * A web service transaction: it writes the request,   *
 * sends it, reads the response and maps its errors    *
 *******************************************************/
public abstract class WS
{
	/// <summary>
	/// The answer of a transaction: the service's return code and message and, when the service
	/// counts the code as an error, that error as the error tables give it (see MapError).
	/// </summary>
	public class WSResult
	{
		private int returnCode;
		private string resultMessage = string.Empty;
		private WS ws;
		private bool error = false;
		private string errorCode = string.Empty;
		private string errorMessage = string.Empty;
		private bool hasToInterrupt = false;

		public WSResult(int returnCode, WS ws)
		{
			this.returnCode = returnCode;
			this.ws = ws;
		}

		public void SetResultMessage(string resultMessage)
		{
			this.resultMessage = resultMessage;
		}

		public int GetReturnCode()
		{
			return returnCode;
		}

		public string GetResultMessage()
		{
			return resultMessage;
		}

		/// <summary>
		/// True when the service counted the return code as an error.
		/// </summary>
		public bool IsError()
		{
			return error;
		}

		/// <summary>
		/// The error as "group.code", for example "9.5102"; empty without error.
		/// </summary>
		public string GetErrorCode()
		{
			return errorCode;
		}

		/// <summary>
		/// The message the error tables give for the error; empty without error.
		/// </summary>
		public string GetErrorMessage()
		{
			return errorMessage;
		}

		/// <summary>
		/// True when the error tables say the error stops the launcher.
		/// </summary>
		public bool HasToInterrupt()
		{
			return hasToInterrupt;
		}

		/// <summary>
		/// An error code is offset by the service's ErrorOffset and looked up through its GetError,
		/// with the service's message: for example CHECK_SIM code 2 is error 9.5102.
		/// </summary>
		internal void MapError()
		{
			if(ws.IsError(returnCode))
			{
				string groupErrorCode;
				string code;
				ws.GetError(returnCode + ws.ErrorOffset(), resultMessage, out groupErrorCode, out code, out errorMessage, out hasToInterrupt);
				error = true;
				errorCode = groupErrorCode + "." + code;
			}
		}
	}

	/// <summary>
	/// Called with the result at the end of every transaction; null when nobody waits for it.
	/// </summary>
	private Action<WS.WSResult> responseTarget = null;

	/// <summary>
	/// The request written by WriteRequest for the current transaction.
	/// </summary>
	private string request = string.Empty;

	public WS()
	{
		Init();
	}

	public WS(Action<WS.WSResult> responseTarget) : this()
	{
		this.responseTarget = responseTarget;
	}

	protected abstract void Init();

	protected abstract bool IsEnabled();

	public abstract bool IsError(int errorCode);

	protected abstract void GetError(int internalErrorCode, string internalErrorMessage, out string groupErrorCode, out string errorCode, out string errorMessage, out bool hasToInterrupt);

	protected abstract string GetNotStartedTransactionStateMessage();

	protected abstract string GetWrittingRequestStateMessage();

	protected abstract string GetWaitingForResponseStateMessage();

	protected abstract string GetReadingResponseStateMessage();

	protected abstract string GetFinishedTransactionStateMessage();

	/// <summary>
	/// The configured fake exchanges of the subclasses. The transaction never reads them: a fake
	/// response must not stand in for the licence manager's answer.
	/// </summary>
	protected abstract string ReadFakeRequest();

	protected abstract string ReadFakeResponse();

	protected abstract string GetFakeRequestKey();

	protected abstract string GetFakeResponseKey();

	protected abstract string WriteRequest();

	protected abstract bool CallInThread();

	protected abstract string Request(string request);

	protected abstract WS.WSResult ReadResponse(string response);

	protected abstract string RequestSummary();

	protected abstract string ResponseSummary();

	protected abstract int ErrorOffset();

	/// <summary>
	/// The EnableWebservices level of config.xml; 0 when it is not a number.
	/// </summary>
	protected int GetEnableWebServicesLevel()
	{
		int level = 0;
		int.TryParse(UpdaterConfiguration.Instance.EnableWebservices, out level);
		return level;
	}

	protected string GetRequest()
	{
		return request;
	}

	/// <summary>
	/// Runs the whole transaction and returns its result. A service that is not enabled sends no
	/// request, so its response is empty and ReadResponse decides what that means (CHECK_SIM asks the
	/// licence manager itself; the other readers cannot read an empty answer and throw).
	/// </summary>
	public WS.WSResult SynchronousExecution()
	{
		LogState(GetNotStartedTransactionStateMessage());

		LogState(GetWrittingRequestStateMessage());
		request = WriteRequest();
		LogState("Request: " + RequestSummary());

		string response = string.Empty;
		if(IsEnabled())
		{
			LogState(GetWaitingForResponseStateMessage());
			if(CallInThread())
			{
				response = RequestInThread();
			}else
			{
				response = Request(request);
			}
		}else
		{
			LogState("Web services are not enabled (EnableWebservices " + UpdaterConfiguration.Instance.EnableWebservices + "): no request sent.");
		}

		LogState(GetReadingResponseStateMessage());
		WS.WSResult result = ReadResponse(response);
		result.MapError();
		LogState("Response: " + ResponseSummary() + " RETURN CODE: " + result.GetReturnCode() + " " + result.GetResultMessage() + (result.IsError() ? " ERROR " + result.GetErrorCode() : string.Empty));

		LogState(GetFinishedTransactionStateMessage());

		if(responseTarget != null)
		{
			responseTarget(result);
		}
		return result;
	}

	/// <summary>
	/// Sends the request on a worker thread and waits for it; an exception there is thrown here.
	/// </summary>
	private string RequestInThread()
	{
		string response = string.Empty;
		Exception failure = null;
		Thread thread = new Thread(() =>
		{
			try
			{
				response = Request(request);
			}catch(Exception e)
			{
				failure = e;
			}
		});
		thread.Start();
		thread.Join();
		if(failure != null)
		{
			throw new Exception(GetType().Name + " request failed", failure);
		}
		return response;
	}

	private void LogState(string message)
	{
		JALTALORDebug.Log(GetType().Name + ": " + message, null, JALTALORDebugTag.WS);
	}
}
