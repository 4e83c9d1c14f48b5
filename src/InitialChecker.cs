/*
 * Runs a SystemCheckDLL authorization for either the launcher or the simulator. Both entry points
 * share one lazily created SystemCheck instance and pass through Check, which turns any exception
 * into a failing result.
 */
using System;
using UnityEngine;
using SystemCheckDLL;

public class InitialChecker : MonoBehaviour 
{
	void Start () 
	{
	}
	
	void Update () 
	{
	
	}
	
	private static SystemCheckDLL.SystemCheck systemCheck = null;
	
	public static SystemCheckDLL.authStruct CheckLauncherInstallation(int memorySize = -1)
	{
		if (systemCheck == null)
		{
			systemCheck = new SystemCheckDLL.SystemCheck();
		}
		
		// The launcher is always checked under the fixed model number 100.
		return Check(100, memorySize);
	}
	
	public static SystemCheckDLL.authStruct CheckSimulatorInstallation(int memorySize = -1)
	{
		if (systemCheck == null)
		{
			systemCheck = new SystemCheckDLL.SystemCheck();
		}
		
		// The software type must parse as an integer; int.Parse runs before Check's try block, so
		// a non-numeric value throws to the caller.
		return Check(int.Parse(UpdaterConfiguration.Instance.GetSoftwareType()), memorySize);
	}


	private static SystemCheckDLL.authStruct Check(int model, int memorySize = -1)
	{
		SystemCheckDLL.authStruct result = new SystemCheckDLL.authStruct();
		result.result = 0;
		result.message = "OK";
		try
		{
			// Both branches pass memorySize to Authorize unchanged, so -1 only selects the shorter
			// log line.
			if(memorySize == -1)
			{
				JALTALORDebug.Log("InitialChecker.Check(model:" + model + ", memorySize:" + memorySize + ")>> Calling SystemCheck.Authorize(model:" + model + ")", null, JALTALORDebugTag.SIMULATOR_SYSTEM_CHECK);
				result = systemCheck.Authorize(model, -1);
			}else
			{
				JALTALORDebug.Log("InitialChecker.Check(model:" + model + ", memorySize:" + memorySize + ")>> Calling SystemCheck.Authorize(model:" + model + ", memorySize:" + memorySize + ")", null, JALTALORDebugTag.SIMULATOR_SYSTEM_CHECK);
				result = systemCheck.Authorize(model, memorySize);
			}
		}
		catch (System.Exception e)
		{
			// An exception becomes result 1, with the exception text and stack trace in the
			// message, so the caller gets a struct back in every case.
			result.result = 1;
			result.message = "SystemCheck Exception (" + e.ToString() + "):" + e.Message + "(" + e.StackTrace + ")";
		}
		return result;
	}
}
