/*
 * Shows the updater's title text on a GUIText, word-wrapped at the same 40-letter limit as
 * StateAnimateText. SetUpdateText keeps the unwrapped text in updaterOriginalText, and
 * StateAnimateText compares against it to decide whether to show this title. ActivateText hides or
 * shows the title.
 */
using UnityEngine;

/// <summary>
/// DEVELOPER: Print Title Updater State
/// </summary>
public class TitleStateAnimateText : MonoSingleton<TitleStateAnimateText>
{
	private GUIText gui_text;
	
	private string UpdaterStateText = "Updating";
	private Vector3 position;
	private bool active = true;
	private string updaterOriginalText = string.Empty;

	public string UpdaterOriginalText
	{
		get
		{
			return updaterOriginalText;
		}
	}
	public void SetUpdateText(string stateText)
	{
		// Stored before wrapping, so comparisons use the text as it was passed in.
		updaterOriginalText = stateText;

		//Wrap text into lines
		string[] spliterStateText = stateText.Split (new string[]{ " " }, System.StringSplitOptions.RemoveEmptyEntries);
		string returnedWord = string.Empty;
		int lengthChars = 0;
		for (int i = 0; i < spliterStateText.Length; i++)
		{
			if (!string.IsNullOrEmpty(returnedWord))
			{
				if (lengthChars > 40)
				{
					returnedWord += "\n";
					lengthChars = 0;
				} else 
				{
					returnedWord += " ";
				}
			}
			returnedWord += spliterStateText [i];
			lengthChars += spliterStateText [i].Length;
		}
		if (!string.IsNullOrEmpty (returnedWord)) {
			stateText = returnedWord;
		}

		//Give Text
		if (!Cerberus.MutedExecution ())
		{
			UpdaterStateText = stateText;
		} 
		else 
		{
			// The title is blank when Cerberus.MutedExecution() is true.
			UpdaterStateText = string.Empty;
		}
		
		// Unlike ActivateText, this does not look up gui_text, so Start must have run first.
		gui_text.text = (active) ? UpdaterStateText : string.Empty;
	}

	public void ActivateText(bool active)
	{
		if (ObjectUtil.IsNull (gui_text)) 
		{
			gui_text = GetComponent<GUIText> ();
		}

		gui_text.text = (active) ? UpdaterStateText : string.Empty;
		gui_text.enabled = active;
		this.active = active;
	}  

	void Start()
	{
		gui_text = GetComponent<GUIText>();
		position.x = gui_text.transform.position.x;
		position.y = gui_text.transform.position.y;
		position.z = gui_text.transform.position.z;
	}
}
