/*
 * Decides whether installation must wait for the user's go-ahead. When the install-button flag is
 * active and Cerberus requires user authorization, it sets the bound bool to true and fires the
 * configured event. Otherwise it stores false and continues along the normal path.
 */
using Updater;
using Updater.PlayMaker.Actions;
using UnityEngine;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
	[ActionCategory("Updater")]	
	[Tooltip("Check if installation requires user's authorization.")]
	public class InstallButtonRequired : UpdaterAction
	{
        public FsmEvent requireUserAuthorization;
        public FsmBool requiredusersauthorization;
		
		public InstallButtonRequired(){
			
		}
		
		
		public override void OnEnter()
		{
			base.OnEnter();
            // Both conditions must hold. If the install button is not active, the authorization
            // requirement is ignored and the flow continues.
            if (UpdaterStatus.InstallButtonImplemented.isActive() && Cerberus.RequiresUserAuthorization())
            {
                    if(ObjectUtil.IsNotNull(requiredusersauthorization))
                    {
                        requiredusersauthorization.Value=true;
                    }
                    
                    if(ObjectUtil.IsNotNull(requireUserAuthorization))
                    {
                        Fsm.Event(requireUserAuthorization);
                    }
            }
            else
            {
                    if(ObjectUtil.IsNotNull(requiredusersauthorization))
                    {
                        requiredusersauthorization.Value=false;
                    }
                    
                    KeepOnAction();
            }
			FinishAction();
		}
	}
}
