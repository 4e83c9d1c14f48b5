using HutongGames.PlayMaker;
using UnityEngine;

namespace Updater.PlayMaker.Actions
{
	/// <summary>
	/// Base of the updater's FSM actions: time-stamped console logging, the continue event and the
	/// updater's error treatment. The log and error methods may be called from worker threads.
	/// </summary>
	public abstract class UpdaterAction : FsmStateAction
	{
		/// <summary>
		/// Name of the event the host FSM wires from every state to its error state.
		/// </summary>
		private const string ERROR_EVENT = "ERROR";

		/// <summary>
		/// SVN error keys are updater codes from 5 on, so BadConnection is 7, the code
		/// RevertFromRepository raises for the same lost connection.
		/// </summary>
		private const int SVN_ERROR_KEY_OFFSET = 5;

		/// <summary>
		/// One error is treated at a time: the error descriptions load lazily and the state change
		/// must not interleave between threads.
		/// </summary>
		private static readonly object errorLock = new object();

		protected ConsoleAnimateText console;

		public override void OnEnter()
		{
			base.OnEnter();
			// Taken here, on the main thread, so worker threads only use an existing instance.
			console = MonoSingleton<ConsoleAnimateText>.Instance;
		}

		/// <summary>
		/// Sends FINISHED, the event that moves the FSM on to the next state.
		/// </summary>
		protected void KeepOnAction()
		{
			Fsm.Event(FsmEvent.FINISHED);
		}

		protected void FinishAction()
		{
			Finish();
		}

		/// <summary>
		/// Treats updater error 8.errorCode: its text and whether it interrupts come from
		/// Data/ErrorCodes/SocratesErrorDescriptions.txt (an error missing there interrupts).
		/// </summary>
		protected void TreatUpdaterError(int errorCode)
		{
			string groupErrorCode, code, errorMessage;
			bool hasToInterrupt;
			lock (errorLock)
			{
				ErrorCodesManager.GetUpdaterError(errorCode, GetType().Name, out groupErrorCode, out code, out errorMessage, out hasToInterrupt);
				TreatError(errorMessage, hasToInterrupt);
			}
		}

		/// <summary>
		/// Treats an SVN failure as updater error 8.(key + 5).
		/// </summary>
		protected void TreatUpdaterError(SVNErrorKey errorKey)
		{
			string groupErrorCode, code, errorMessage;
			bool hasToInterrupt;
			lock (errorLock)
			{
				ErrorCodesManager.GetUpdaterError((int)errorKey + SVN_ERROR_KEY_OFFSET, GetType().Name + " " + errorKey, out groupErrorCode, out code, out errorMessage, out hasToInterrupt);
				TreatError(errorMessage, hasToInterrupt);
			}
		}

		/// <summary>
		/// Treats system check error 7.errorCode; errorMessage is the check's own message.
		/// </summary>
		protected void TreatCheckSystemError(int errorCode, string errorMessage)
		{
			string groupErrorCode, code, codedMessage;
			bool hasToInterrupt;
			lock (errorLock)
			{
				ErrorCodesManager.GetSystemCheckError(errorCode, errorMessage, out groupErrorCode, out code, out codedMessage, out hasToInterrupt);
				TreatError(codedMessage, hasToInterrupt);
			}
		}

		/// <summary>
		/// Shows a coded error message (as ErrorCodesManager gives it); an interrupting error also
		/// moves the updater to the error state and sends the FSM its error event.
		/// </summary>
		protected void TreatError(string errorMessage, bool hasToInterrupt)
		{
			lock (errorLock)
			{
				MonoSingleton<UpdaterErrorManager>.Instance.ErrorNotification(errorMessage);
				if (hasToInterrupt)
				{
					UpdaterStatus status = MonoSingleton<UpdaterStatus>.Instance;
					status.state = ObjectUtil.IsNull(status.state) ? new ErrorState() : new ErrorState(status.state.StateText);
					Fsm.Event(FsmEvent.GetFsmEvent(ERROR_EVENT));
				}
			}
		}

		protected void Log(string message, bool bold = false, bool italic = false, string color = "", string path = null, string aux = "")
		{
			console.Log(Stamp(message, path, aux), bold, italic, color);
		}

		protected void LogWarning(string message, bool bold = false, string path = null, string aux = "")
		{
			console.LogWarning(Stamp(message, path, aux), bold);
		}

		protected void LogError(string message, bool bold = false, string path = null, string aux = "")
		{
			console.LogError(Stamp(message, path, aux), bold);
		}

		protected void LogSub(string message, string path = null, string aux = "")
		{
			console.LogSub(Stamp(message, path, aux));
		}

		protected void LogOk(string message, bool bold = false)
		{
			console.LogOk(Stamp(message, null, ""), bold);
		}

		protected void LogControl(string message, bool bold = true, string title = null, string path = null, string aux = "")
		{
			console.LogControl(Stamp(message, path, aux), bold, title);
		}

		/// <summary>
		/// The time stamp of UpdaterStatus.LogControl: "[03.50]: message: path", or
		/// "[03.50]: message aux" without a path.
		/// </summary>
		private static string Stamp(string message, string path, string aux)
		{
			if (path != null)
			{
				return "[" + Time.time.ToString("00.00") + "]: " + message + ": " + path;
			}
			return "[" + Time.time.ToString("00.00") + "]: " + message + " " + aux;
		}
	}
}
