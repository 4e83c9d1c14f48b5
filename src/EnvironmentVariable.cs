/*
 * Wraps one user-level environment variable that acts as a flag, switching between a default value
 * and an active value, with helpers to set, read and delete it. getValue turns a missing, empty or
 * unreadable variable into the text error, and the other methods log their failures to the
 * ConsoleAnimateText singleton instead of throwing. waitforActiveValue is a coroutine that polls
 * once a second until the value leaves the default. deactivateVariable resets the value to the
 * default and releases any dependant variables that are still waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentVariable{

	/// <summary>
	/// True only while waitforActiveValue runs its loop.
	/// </summary>
	public bool waiting;

	private string name;
	private string default_value;
	private string active_value;
	private bool stopwaiting;
	private ConsoleAnimateText console;
	private List<EnvironmentVariable> DependantVariables;

	public EnvironmentVariable(string name, string default_value, string active_value)
	{
		// Looked up once at construction and reused for every logged error.
		console = MonoSingleton<ConsoleAnimateText>.Instance;

		this.name = name;
		this.default_value = default_value;
		this.active_value = active_value;
		this.DependantVariables = new List<EnvironmentVariable>();
		stopwaiting = false;

	}
	
	public void SetActiveValue(string value)
	{
		this.active_value = value;
	}
	public void AddDependantVariable(EnvironmentVariable var)
	{
		this.DependantVariables.Add(var);
	}

	//true if variable exists AND is on active_value, false in other case.
	public bool isActive()
	{
		// A missing variable reads as error, so it never matches an ordinary active value.
		return this.getValue().Equals(this.active_value);
	}

	public void createVariable()
	{
		try
		{
			Environment.SetEnvironmentVariable(this.name, this.default_value, EnvironmentVariableTarget.User);
		}
		catch
		{
			console.LogError("Environment variable ERROR: setting enviroment variable " + this.name + ".");
		}
	}
	public void activateVariable()
	{
		try
		{
			Environment.SetEnvironmentVariable(this.name, this.active_value, EnvironmentVariableTarget.User);
		}
		catch
		{
			console.LogError("Environment variable ERROR: activating enviroment variable " + this.name + ".");
		}
	}
	/// <summary>
	/// Resets this variable to its default without removing it, then tells each dependant to stop
	/// waiting.
	/// </summary>
	public void deactivateVariable()
	{
		createVariable();
		foreach(EnvironmentVariable env_var in DependantVariables)
		{
			env_var.stopWaiting();
		}
	}

	public string getValue()
	{
		try
		{
			string returned = Environment.GetEnvironmentVariable(this.name, EnvironmentVariableTarget.User);
			// Null and empty both become error, so callers compare against a single marker.
			if (String.IsNullOrEmpty(returned))
			{
				returned = "error";
			}
			return returned;
		}
		catch
		{
			return "error";
		}
	}
	public void setValue(string value)
	{
		try
		{
			Environment.SetEnvironmentVariable(this.name, value, EnvironmentVariableTarget.User);
		}
		catch
		{
			console.LogError("Environment variable ERROR: setting enviroment variable " + this.name + ".");
		}
	}

	//waits until the variable is active or found
	public IEnumerator waitforActiveValue()
	{
		waiting = true;
		console.LogControl("WaitforActiveValue Starts: Environment Variable named " + this.name + " with active value " + this.active_value + ".");
		stopwaiting = false;
		// Any value other than the default or error ends the wait, not only the active value;
		// stopWaiting also ends it.
		while(!stopwaiting && (this.getValue().Equals(this.default_value) || this.getValue().Equals("error")))
		{
			yield return new WaitForSeconds(1);
		}
		console.LogControl("WaitforActiveValue Ends: Environment Variable named " + this.name + ".");
		waiting = false;
	}

	public void destroyVariable()
	{
		try
		{
			// A null value removes the variable from the user scope.
			Environment.SetEnvironmentVariable(this.name, null, EnvironmentVariableTarget.User);
        }
		catch
		{
			console.LogError("Environment variable ERROR: destroying enviroment variable " + this.name + ".");
		}
	}

	public void stopWaiting()
	{
		stopwaiting = true;
		return;
	}
}
