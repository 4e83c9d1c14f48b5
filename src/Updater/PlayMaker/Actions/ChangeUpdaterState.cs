/*
 * PlayMaker action that replaces the shared updater state and mode held by UpdaterStatus, based on
 * two enum parameters. Each new state object runs its own display setup in its constructor. When a
 * state already exists, its StateText is handed to the new one so the previous state's end can be
 * logged. The state is switched before the mode, so constructors that read UpdaterStatus.upgrading
 * still see the old mode. Errors are logged and never stop the action, which always continues and
 * finishes.
 */
using System;
using HutongGames.PlayMaker;

namespace Updater.PlayMaker.Actions
{
    [ActionCategory("Updater")]
    [Tooltip("Read both updater's and simulator's versions")]
    public class ChangeUpdaterState : UpdaterAction
    {
        /// <summary>
        /// Must hold an UpdaterStates value; any other enum type is ignored.
        /// </summary>
        public FsmEnum state;
        /// <summary>
        /// Must hold an UpdaterModes value; any other enum type is ignored.
        /// </summary>
        public FsmEnum upgrading;


        public override void OnEnter()
        {
            base.OnEnter();
            // ChangeState catches every Exception itself, so this outer catch only sees failures
            // raised while ChangeState logs an error.
            try
            {
                ChangeState();
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
            KeepOnAction();
            FinishAction();
        }

        protected void ChangeState()
        {
            try
            {
                // The EnumType check keeps an FsmEnum of another type from being cast to
                // UpdaterStates.
                if (ObjectUtil.IsNotNull(state) && state.EnumType == typeof(UpdaterStates))
                {                    
                    switch ((UpdaterStates)state.Value)
                    {
                            // NoChange leaves the current state object in place, along with its
                            // text and display setup.
                            case UpdaterStates.NoChange:
                                break;
                            case UpdaterStates.StartingExecution:
                                // Every case follows this pattern: with no current state, the
                                // parameterless constructor logs a start; otherwise the previous
                                // StateText is passed. For example, going from Downloading to
                                // ErrorState logs an error titled with the mode text plus
                                // Downloading's text.
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new StartingExecution() : new StartingExecution(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.FreePermission:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new FreePermission() : new FreePermission(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.CheckingRepository:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new CheckingRepository() : new CheckingRepository(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.Downloading:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new Downloading() : new Downloading(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.Reverting:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new Reverting() : new Reverting(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.WaitingForMoving:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new WaitingForMoving() : new WaitingForMoving(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.Moving:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new Moving() : new Moving(MonoSingleton<UpdaterStatus>.Instance.state.StateText);                                
                                break;
                            case UpdaterStates.LaunchingApplication:
                                // LaunchingApplication gets title false by default, so it logs the
                                // previous state's end without a title.
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new LaunchingApplication() : new LaunchingApplication(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.ErrorState:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new ErrorState() : new ErrorState(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                            case UpdaterStates.OldRestartState:
                                MonoSingleton<UpdaterStatus>.Instance.state = ObjectUtil.IsNull(MonoSingleton<UpdaterStatus>.Instance.state) ? new OldRestartState() : new OldRestartState(MonoSingleton<UpdaterStatus>.Instance.state.StateText);
                                break;
                    }
                }
                // Runs after the state switch even when the state changed, so one action can set
                // both.
                if (ObjectUtil.IsNotNull(upgrading) && upgrading.EnumType == typeof(UpdaterModes))
                {                    
                    switch ((UpdaterModes)upgrading.Value)
                    {
                            // Each mode object is created fresh with no constructor arguments and
                            // simply replaces the previous one.
                            case UpdaterModes.NoChange:
                                break;
                            case UpdaterModes.StartingLauncher:
                                MonoSingleton<UpdaterStatus>.Instance.upgrading = new StartingLauncher();
                                break;
                            case UpdaterModes.UpdatingUpdater:
                                MonoSingleton<UpdaterStatus>.Instance.upgrading = new UpdatingUpdater();
                                break;
                            case UpdaterModes.UpdatingApplication:
                                MonoSingleton<UpdaterStatus>.Instance.upgrading = new UpdatingApplication();
                                break;    
                            case UpdaterModes.RepositoryPathForCerberus:
                                MonoSingleton<UpdaterStatus>.Instance.upgrading = new RepositoryPathForCerberus();
                                break;
                    }
                }
            }
            catch (Exception e)
            {
                LogError(e.ToString());
            }
        }
    }
}
