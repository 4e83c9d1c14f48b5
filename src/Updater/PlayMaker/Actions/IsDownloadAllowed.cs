/*
 * Gates downloading. The bound bool receives the decision, and when downloading is refused the
 * configured event fires so the state machine leaves the download path. When downloading is
 * allowed, the flow continues.
 */
using HutongGames.PlayMaker;
using Updater;
using Updater.PlayMaker.Actions;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check Download permission.")]
	public class IsDownloadAllowed : UpdaterAction
	{
		public FsmEvent notContinueDownloading;
		public FsmBool download;
		
		public IsDownloadAllowed(){}
		
		public override void OnEnter()
		{
			base.OnEnter();
			if(AllowedDownload())
			{
				if(ObjectUtil.IsNotNull(download))
				{
					download.Value=true;
				}
				KeepOnAction();
			}
			else
			{
			    if(ObjectUtil.IsNotNull(download))
				{
					download.Value=false;
				}
				
				if(ObjectUtil.IsNotNull(notContinueDownloading))
				{
                    Fsm.Event(notContinueDownloading);
				}
			}
	    
			FinishAction();
		}	
	
	
		/// <summary>
		/// Both the current updater state and Cerberus must allow downloading. The state is checked
		/// first, and each refusal logs its own warning.
		/// </summary>
		protected bool AllowedDownload()
		{
			if(UpdaterStatus.Instance.state.isDownloadingAllowed())
			{
				if(Cerberus.IsDownloadAllowed())
					return true;
				else
				{
					LogWarning("IsDownloadAllowed Action: SimFLeet does not allow to download new contents");
					return false;
				}
			}
			else
			{
				LogWarning("IsDownloadAllowed Action: Current state has not downloading permissions.");
				return false;
			}
		}
	}
}
