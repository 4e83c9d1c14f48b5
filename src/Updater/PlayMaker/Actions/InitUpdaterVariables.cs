/*
 * Resets progress text, removes an update marker file and recreates the updater environment
 * variables. Of the four variables, InstallButtonImplemented is built but not created here.
 * UserAuthorization is registered as dependent on latestVersion. Any exception is logged, and the
 * action still finishes.
 */
using System;
using System.IO;

using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]
	[Tooltip("Set important parameters")]
	public class InitUpdaterVariables : UpdaterAction
	{
		public override void OnEnter ()
		{
			base.OnEnter();
			try
			{
				// Additional text is shown only when Debug equals 1.
				MonoSingleton<UpdaterStatus>.Instance.showAdditionaltext = UpdaterConfiguration.Instance.Debug == 1;
				CourierPercentageProgress updatercourier = CourierPercentageProgress.Instance;
				updatercourier.EraseText();
				OldEraseUpdate();
				UpdaterStatus.latestVersion = new EnvironmentVariable("latestVersion", "Empty".ToLower(), VersionReader.GetPublicVersion());
				UpdaterStatus.restartWhenReady = new EnvironmentVariable("restartWhenReady", bool.FalseString, bool.TrueString);
				UpdaterStatus.UserAuthorization = new EnvironmentVariable("UserAuthorization", bool.FalseString.ToLower(), bool.TrueString.ToLower());
				UpdaterStatus.InstallButtonImplemented = new EnvironmentVariable("InstallButtonImplemented", bool.FalseString.ToLower(), bool.TrueString.ToLower());
				UpdaterStatus.latestVersion.AddDependantVariable(UpdaterStatus.UserAuthorization);
				
				UpdaterStatus.latestVersion.createVariable();
				UpdaterStatus.restartWhenReady.createVariable();
				UpdaterStatus.UserAuthorization.createVariable();
				
				// AppAllowed is only ever set to true here, when Cerberus configuration is used
				// and there are no app error files; otherwise it keeps its value.
				if (!UpdaterConfiguration.Instance.UseLocalBranchConfiguration() && !MonoSingleton<UpdaterStatus>.Instance.AppErrorFiles)
					MonoSingleton<UpdaterStatus>.Instance.AppAllowed = true;
				
			}
			catch(Exception e)
			{
				LogError(e.ToString());
			}
			
			KeepOnAction();
			FinishAction();
		}
		
		/// <summary>
		/// The relative file name is resolved against the process working directory.
		/// </summary>
		protected void OldEraseUpdate()
		{
			//borra el archivo que indica que existe una actualización
			if (File.Exists("updateComplete.info"))
			{
				console.LogControl("Update complete erase");
				File.Delete("updateComplete.info");
			}
		}
	}
}
