/*
 * PlayMaker action that copies Allow into UpdaterStatus.AppAllowed. The normal write is skipped
 * while files are in error or a local branch configuration is in use. NoMattersWhat set to true
 * forces the write anyway: with AppErrorFiles true and NoMattersWhat true, Allow is still applied.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Allow Start Simulator.")]
    public class AllowLaunchApplication : UpdaterAction
    {
        public FsmBool Allow;
        public FsmBool NoMattersWhat;

        public override void OnEnter()
        {
            base.OnEnter();
            if (ObjectUtil.IsNotNull(Allow) && !MonoSingleton<UpdaterStatus>.Instance.AppErrorFiles && !UpdaterConfiguration.Instance.UseLocalBranchConfiguration())
            {
                MonoSingleton<UpdaterStatus>.Instance.AppAllowed = Allow.Value;
            }
            if (ObjectUtil.IsNotNull(NoMattersWhat) && ObjectUtil.IsNotNull(Allow) && NoMattersWhat.Value)
            {
                MonoSingleton<UpdaterStatus>.Instance.AppAllowed = Allow.Value;
            }
            KeepOnAction();
            FinishAction();
        }
    }
}
