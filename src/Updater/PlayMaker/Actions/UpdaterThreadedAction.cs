using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Updater.PlayMaker.Actions
{
	/// <summary>
	/// Updater action that runs its long work on worker threads while its coroutines wait for them
	/// frame by frame.
	/// </summary>
	public abstract class UpdaterThreadedAction : UpdaterAction
	{
		protected UpdaterConfiguration updaterConfig;

		/// <summary>
		/// Runs the action on a worker thread; the coroutine ends when the thread has ended.
		/// </summary>
		protected IEnumerator LaunchThread(Action action)
		{
			Thread thread = StartThread(action);
			while (thread.IsAlive)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Runs every action on its own worker thread, at most MaxThreads at once (the setting is
		/// never below 1), and ends when all of them have ended.
		/// </summary>
		protected IEnumerator LaunchThreadList(List<Action> actions)
		{
			int maxThreads = UpdaterConfiguration.Instance.MaxThreads;
			List<Thread> threads = new List<Thread>();
			foreach (Action action in actions)
			{
				while (threads.Count(t => t.IsAlive) >= maxThreads)
				{
					yield return null;
				}
				threads.Add(StartThread(action));
			}
			while (threads.Any(t => t.IsAlive))
			{
				yield return null;
			}
		}

		/// <summary>
		/// Logs each SVN error of an operation with the code, its key and the line svn printed.
		/// </summary>
		protected void PrintSVNErrors(string operation, string path, SVNError[] errors)
		{
			foreach (SVNError error in errors)
			{
				LogError(operation + " " + error.ErrorCode + " (" + error.ErrorKey + "): " + error.ErrorMessage, false, path);
			}
		}

		/// <summary>
		/// Background thread, so a pending svn call does not keep the process alive after quitting.
		/// </summary>
		private Thread StartThread(Action action)
		{
			Thread thread = new Thread(() => RunAction(action));
			thread.IsBackground = true;
			thread.Start();
			return thread;
		}

		private void RunAction(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogError(GetType().Name + " thread failed: " + e.ToString());
			}
		}
	}
}
