/*
 * PlayMaker action that writes Disable into Cerberus's disable-mute setting, but only while that
 * setting currently reads true. It can therefore clear the flag but never set it from false.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Set Disable Mute Status on Cerberus.")]
    public class DisableMute : UpdaterAction
    {
        public FsmBool Disable;

        public override void OnEnter()
        {
            base.OnEnter();
            if (ObjectUtil.IsNotNull(Disable) && Cerberus.GetDisableMute())
            {
                Cerberus.SetDisableMute(Disable.Value);                
            }            
            KeepOnAction();
            FinishAction();
        }
    }
}
