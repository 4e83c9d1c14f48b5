/*
 * Shows the updater's current state as a word-wrapped GUIText line ending in a blinking block
 * cursor. SetUpdateText stores the text and switches the title text shown by
 * TitleStateAnimateText, hiding the title when both would show the same words. Update blinks the
 * cursor every update_time seconds. The ChangeText coroutine erases the current text one character
 * per frame and types the new one, and Update pauses the blink while ChangingText is set.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// DEVELOPER: Print an animated console on screen
/// </summary>
public class StateAnimateText : MonoSingleton<StateAnimateText> 
{
	public GUIText gui_text;
    public float update_time = 0.5f;

	/// <summary>
	/// The text shown before the cursor; SetUpdateText and ChangeText replace it.
	/// </summary>
	private string UpdaterStateText = "Updating";
	private Vector3 position;
	private bool active = true;
	
	float elapsed_time;
	bool ChangingText;
	
	bool transparentIsEnabled;

	public void SetUpdateText(string stateText)
	{
		//Activate Title State Text
		TitleStateAnimateText titleStateAnimateText = MonoSingleton<TitleStateAnimateText>.Instance;
		// Hides the title when it already shows this same state text, so the words do not appear
		// twice.
		if (titleStateAnimateText.UpdaterOriginalText.Equals(stateText))
        {
			titleStateAnimateText.ActivateText (false);
		} 
		else 
		{
			titleStateAnimateText.ActivateText (true);
		}

		//Wrap text into lines
		string[] spliterStateText = stateText.Split (new string[]{ " " }, System.StringSplitOptions.RemoveEmptyEntries);
		string returnedWord = string.Empty;
		int lengthChars = 0;
		for (int i = 0; i < spliterStateText.Length; i++)
        {
			if (!string.IsNullOrEmpty(returnedWord))
            {
				// Breaks the line once the letters so far, spaces not counted, exceed 40; the word
				// that crosses 40 stays on the current line.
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
		// A text of only spaces is left as given.
		if (!string.IsNullOrEmpty (returnedWord)) {
			stateText = returnedWord;
		}

		//Give Text
		if (!Cerberus.MutedExecution ())
        {
			UpdaterStateText = stateText + "...";
		} 
		else 
		{
			// When Cerberus.MutedExecution() is true, a localized wait message replaces the given
			// text, with escaped newline sequences turned into real line breaks.
			UpdaterStateText = CLocalizationServer.Get ("upd_wait").Replace("\\n", "\n") + "...";
		}

        if (ObjectUtil.IsNotNull(gui_text))
        {
            gui_text.text = (active) ? UpdaterStateText : string.Empty;
        }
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
	
	public IEnumerator ChangeText(string stateText)
	{
		ChangingText = true;
		gui_text.transform.position = new Vector3(position.x, position.y, position.z);
		string text = stateText;
		
		// Adds the cursor if the text has none.
		if (!gui_text.text.Contains ("█"))
        {
			gui_text.text = UpdaterStateText + "█";
		}
		
		while (gui_text.text.Length > 1)
        {
			// Removes the character just before the last, so the trailing cursor stays while the
			// text shrinks by one character each frame.
			gui_text.text = gui_text.text.Remove (gui_text.text.Length - 2, 1);
			yield return null;
		}
		
		int i;
        string front = string.Empty;
		
		for (i = 0; i < text.Length; i++)
        {
			front += text [i];
			gui_text.text = front + "█";
			yield return null;
		}
		// Types three dots after the text, matching the suffix that SetUpdateText adds.
		for (i = 0; i < 3; i++)
        {
			front += ".";
			gui_text.text = front + "█";
			yield return null;
		}
		// Keeps the typed text as the state text and resumes the cursor blink in Update.
		UpdaterStateText = front;
		ChangingText = false;
	}	

	void Start()
	{
        gui_text = GetComponent<GUIText>();
        position.x = gui_text.transform.position.x;
        position.y = gui_text.transform.position.y;
        position.z = gui_text.transform.position.z;
    }
	
	void Update()
	{
		if (!ChangingText)
        {  
			elapsed_time += Time.deltaTime;
			
			if(elapsed_time >= update_time)
			{
				elapsed_time = 0;
				if(!transparentIsEnabled)
				{
					// The cursor is drawn in a transparent color instead of being removed, so the
					// text width stays the same between blink states.
					gui_text.text = UpdaterStateText + "<color=" + Colors.Transparent + ">█</color>";
				}
                else
				{
					gui_text.text = UpdaterStateText + "█";
				}
				transparentIsEnabled = !transparentIsEnabled;
			}
		}
	}
	
	/// <summary>
	/// Counts the characters of buffer that equal any of the three given characters.
	/// </summary>
	int Occurs(string buffer, char character1, char character2, char character3)
	{
        int occurs = 0;
        foreach (char c in buffer)
        {
            if (c == character1 || c == character2 || c == character3)
            {
                occurs++;
            }
        }
        return occurs;
    }
}
