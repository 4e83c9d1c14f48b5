/*
 * Shows how many KB a folder has grown by since the display started, polling the folder's total
 * size once a second and writing the result to a GUIText. setPath must be called with the folder
 * before ShowDownloadedMemory(true) starts the polling coroutine, and ShowDownloadedMemory(false)
 * stops it and clears the text.
 */
using UnityEngine;
using System.Collections;

public class DownloadedMemory : MonoSingleton<DownloadedMemory>
{
	public GUIText bytesDownloaded;
    private bool ShowDownloaded = false;
	private string path = null;
	private static long bps = 0;
	
	public IEnumerator CheckBytesDownloaded()
	{
		
		if (bytesDownloaded != null)
        {
			// -1 marks a size not yet known.
			long lastSize = -1;
			long beginSize = -1;
			long KB_Downloaded = -1;

			// The first reading becomes the baseline; it is outside the try below, so an error
			// here ends the coroutine.
			long size = DirectoryUtilities.GetDirectorySize(this.path);
			beginSize = size;
			lastSize = size;
			
			while(ShowDownloaded)
			{
                try
                {
                    size = DirectoryUtilities.GetDirectorySize(this.path);
					beginSize = (beginSize == -1) ?  size : beginSize;

                }
                catch
                {
                    // A failed reading counts as no change.
                    size = lastSize;
                }

				if(size != -1)
                {
                    if (size != lastSize)
                    {
                        if (size > lastSize)
                        {
                            // Whole-KB growth over the baseline: a baseline of 10,240 bytes and a
                            // current size of 15,360 give 15 - 10 = 5 KB.
                            KB_Downloaded = (size / 1024) - (beginSize / 1024);
                        }
                        else
                        {
                            // When the folder shrinks, the previous, larger size is used for this
                            // step.
                            KB_Downloaded = (lastSize / 1024) - (beginSize / 1024);
                        }

                        // Text is written only for growth above zero; otherwise it keeps its last
                        // value.
                        if (KB_Downloaded > 0)
						{
							bytesDownloaded.text = KB_Downloaded.ToString() + " KB downloaded";
						}
                        
                        lastSize = size;
                        
                    }
                    
                }
				yield return new WaitForSeconds(1.0f);
			}
		}
	}
	
	public void setPath(string path)
	{
		this.path = path;
	}
	
	public void ShowDownloadedMemory(bool show)
	{
		// Stops any earlier loop, so two loops never update the text at the same time.
		StopAllCoroutines();
		if (!Cerberus.MutedExecution())
        {
            ShowDownloaded = show;
			if (show)
			{
				// Started by name; any earlier copy was stopped above.
				StartCoroutine("CheckBytesDownloaded");
			} 
			else 
			{
				if (bytesDownloaded != null)
				{
					bytesDownloaded.text = string.Empty;
				}
			}
        }
        else
        {
			ShowDownloaded = false;
			if (bytesDownloaded != null)
			{
				bytesDownloaded.text = string.Empty;
			}
		}
	}
}
