/*
 * Sets install to true and keeps the action on when installing must come first: the updater is not
 * upgrading itself, no no-authorization install exists, and Cerberus requires no user
 * authorization. Otherwise install is set to false and continueDownloading is fired.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Check if install simulator before download a new version. It is mandatory if installation is automatic.")]
	public class InstallBeforeDownload : UpdaterAction
	{
		public FsmEvent continueDownloading;
		public FsmBool install;
		
		public override void OnEnter ()
		{
			base.OnEnter();
				
			if (MustInstallBeforeDownload())
			{
				if (ObjectUtil.IsNotNull(install))
					install.Value = true;
				KeepOnAction();
			}
			else
			{
				if (ObjectUtil.IsNotNull(install))
					install.Value = false;
				if (ObjectUtil.IsNotNull(continueDownloading))
					Fsm.Event(continueDownloading);
			}
			
			FinishAction();
		}
		
		private bool MustInstallBeforeDownload()
		{
			bool answer = false;
			if (!MonoSingleton<UpdaterStatus>.Instance.upgrading.isUpgradingUpdater() && !MonoSingleton<UpdaterStatus>.Instance.NoAuthorizationInstalled && !Cerberus.RequiresUserAuthorization())
			{
				answer = true;
			}
			
			return answer;
		}
		
	}
}
