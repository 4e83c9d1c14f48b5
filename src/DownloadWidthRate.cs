using UnityEngine;
using System.Collections;
using System.Net.NetworkInformation;

/// <summary>
/// DEVELOPER: Calculates Download Rate in Net Card Interface.
/// </summary>
public class DownloadWidthRate : MonoSingleton<DownloadWidthRate> 
{
	public float AverageTime = 5.0f;
	public GUIText guitext;

	private float DownloadSpeed;
	private NetworkInterface NI;

	void Start()
	{
		//Check Network Cards
		NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
		// Diagnostic count of every adapter found, not only Ethernet ones.
		JALTALORDebug.Log(nics.Length + " nics");
		foreach (var nic in nics) 
		{
			//Ethernet type Net Card
			if (nic.NetworkInterfaceType.ToString() == "Ethernet")
			{
				NI = nic;
			}
		}
	}

	private bool ShowRate = false;
	private long bps = 0;

	/// <summary>
	/// Calculates Download Height BP/S
	/// </summary>
	public IEnumerator Rate()
	{
		// With no GUIText or no wired network card, the coroutine ends at once and never updates
		// DownloadSpeed.
		if (guitext != null && NI != null) 
		{
			guitext.enabled = true;
			//Infinite loop, base case will be boolean controled
			while (ShowRate)
			{
				float in_time = Time.time;
				// Throughput is the change in received bytes over the wait, converted to KB.
				float in_KB = NI.GetIPv4Statistics().BytesReceived / 1024.0f;

                yield return new WaitForSeconds(1.0f);

				//Refresh Net Card Value
				NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
				foreach (var nic in nics)
				{
					//Ethernet type Net Card
					if (nic.NetworkInterfaceType.ToString() == "Ethernet") 
					{
						NI = nic;
					}
				}


				//Calculate elapsed time
				float elapsed = Time.time - in_time;

				//Calculate KB/s
				float kbps = ((NI.GetIPv4Statistics().BytesReceived / 1024.0f) - in_KB) / elapsed;

				//Check Errors or Average Time exceeded and calculate rates again
				if (kbps < 0 || elapsed == AverageTime)
				{
					// A negative delta, such as a counter reset or a different card, is shown as
					// its magnitude.
					if (kbps < 0) { kbps *= -1.0f; }
					in_time = Time.time;
					in_KB = NI.GetIPv4Statistics().BytesReceived / 1024.0f;
				}

				//Give value to GUIText
				if (guitext != null) 
				{
					guitext.text = kbps.ToString("0.00") + " KB/s";
				}
				DownloadSpeed = kbps;

				// With the wait above, each loop takes about two seconds.
				yield return new WaitForSeconds(1.0f);
			}
		}
	}

	public void ShowDownloadRate(bool show)
	{
		// Stops any earlier Rate loop, so two loops never update the text at the same time.
		StopAllCoroutines ();
		if (!Cerberus.MutedExecution() && show)
		{
			ShowRate = true;
			StartCoroutine(Rate());
		}
		else 
		{
			ShowRate = false;
			if (guitext != null)
			{
				guitext.enabled = false;
				guitext.text = string.Empty;
			}
		}
	}

	public float GetDownloadSpeed()
	{
		return DownloadSpeed;
	}
}
