/*
 * Reads the public version into SimulatorCurrentVersion and shows it, with the updater version, in
 * the version label. The label reads 'Not versioned' when the version comes back empty, and
 * nothing is read when no label is set.
 */
using System;
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Read both updater's and simulator's versions")]
	public class ReadCurrentVersion : UpdaterAction
	{
		
		
		public ReadCurrentVersion(){
		}
		
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			ReadVersion();
			
			FinishAction();
		}
		
		
		private void ReadVersion()
		{
			if(UpdaterStatus.Instance.VersionLabel!=null)
			{
				UpdaterStatus.Instance.SimulatorCurrentVersion=VersionReader.GetPublicVersion();
				UpdaterStatus.Instance.VersionLabel.text="Version: "+VersionReader.GetPublicVersion() + "\n" + UpdaterStatus.Instance.UpdaterVersion;
				// The label is written first and then overwritten when the version is null or
				// empty.
				if(string.IsNullOrEmpty(UpdaterStatus.Instance.SimulatorCurrentVersion))
				{
					UpdaterStatus.Instance.VersionLabel.text= "Version: Not versioned" + "\n" + UpdaterStatus.Instance.UpdaterVersion;
				}
			}
			KeepOnAction();
		}
	}
	
}
