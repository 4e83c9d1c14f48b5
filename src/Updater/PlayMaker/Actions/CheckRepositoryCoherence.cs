/*
 * PlayMaker action that asks the root path manager whether the repository is coherent and has no
 * fatal moving error recorded. A coherent result writes true to the coherent output and continues.
 * Otherwise it writes false and sends IsNotCoherent. Either way the action finishes.
 */
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Check if install simulator before download a new version. It is mandatory if installation is automatic.")]
    public class CheckRepositoryCoherence : UpdaterAction
    {
        public FsmEvent IsNotCoherent;
        public FsmBool coherent;
		public FsmBool NoUserAuthorization;
        
        public override void OnEnter()
        {
			base.OnEnter();
            if (IsCoherent())
            {
                if (ObjectUtil.IsNotNull(coherent))
                {
                    coherent.Value = true;
                }
                // Only the coherent branch calls KeepOnAction; the other branch sends the event
                // instead.
                KeepOnAction();                
            }
            else
            {
                if (ObjectUtil.IsNotNull(coherent))
                {
                    coherent.Value = false;
                }
                if (ObjectUtil.IsNotNull(IsNotCoherent))
                {
                    Fsm.Event(IsNotCoherent);
                }
            }
			FinishAction();
        }

		private bool IsCoherent()
		{
			// When NoUserAuthorization is set, its value is passed to iscoherent; otherwise the
			// parameterless overload is used. Both paths also require IsThereAFatalErrorMoving to
			// be false.
			if (ObjectUtil.IsNotNull (NoUserAuthorization)) {
				return (MonoSingleton<UpdaterStatus>.Instance.rootPathManager.iscoherent (NoUserAuthorization.Value) && !MonoSingleton<UpdaterStatus>.Instance.rootPathManager.IsThereAFatalErrorMoving ());

			} else {
				return (MonoSingleton<UpdaterStatus>.Instance.rootPathManager.iscoherent () && !MonoSingleton<UpdaterStatus>.Instance.rootPathManager.IsThereAFatalErrorMoving ());
			}
		}
    }
}
