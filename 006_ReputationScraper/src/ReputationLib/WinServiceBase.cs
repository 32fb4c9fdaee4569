namespace ReputationLib
{
	using System.ServiceProcess;
	using System.Threading;
	using System.Diagnostics;

	/// <summary>
	/// Base for the service: sets up the event log before anything else runs and offers an optional
	/// thread that logs a heartbeat.
	/// </summary>
	public class WinServiceBase : ServiceBase
	{
		#region accessors

		private Thread KeepAliveThread
		{
			get;
			set;
		}

		private object ThreadLock
		{
			get;
			set;
		}
		#endregion

		#region private methods

		public WinServiceBase()
			: base()
		{
			AppEventLog.PreInit();

			KeepAliveThread = null;
			ThreadLock = new object();
		}

		/// <summary>
		/// Attaches a debugger on demand, so start-up code in a service process can be stepped
		/// through.
		/// </summary>
		protected void LaunchDebugger()
		{
			// Start the debugger
			Debugger.Launch();
		}

		protected void StartKeepAliveThread()
		{
			KeepAliveThread = new Thread(new ThreadStart(ThreadKeepAlive));

			// Start the thread
			KeepAliveThread.Start();

			AppEventLog.SendToLog(string.Format("Keep-alive thread (threadID={0}) is started.", KeepAliveThread.ManagedThreadId), LogLevel.Info);
		}

		protected void StopKeepAliveThread()
		{
			// Nothing to stop if the keep-alive thread was never started.
			if (KeepAliveThread == null)
				return;

			// Abort the keep-alive thread if it is alive
			if (KeepAliveThread.IsAlive)
				KeepAliveThread.Abort();

			// Wait until the keep-alive thread finishes
			KeepAliveThread.Join();

			AppEventLog.SendToLog(string.Format("Keep-alive thread (threadID={0}) is stopped.", KeepAliveThread.ManagedThreadId), LogLevel.Info);
		}

		/// <summary>
		/// Sleeps in 4 s steps and logs an alive message once 6 minutes have built up (90 sleeps).
		/// It ends only when the thread is aborted.
		/// </summary>
		protected void ThreadKeepAlive()
		{
			try
			{
				// Parameters for the keep-alive
				int aliveInterval = 4000;
				int elapsedTime = 0;
				int aliveMessageInterval = 6 * 60 * 1000;	// ms = 6 minutes

				// If parameter is true, send the alive message, otherwise ignore it
				bool shouldAlive = true;

				while (true)
				{
					Thread.Sleep(aliveInterval);
					// The elapsed time counts sleeps only, so the real gap between messages is
					// slightly longer than 6 minutes.
					elapsedTime += aliveInterval;

					if (shouldAlive && elapsedTime >= aliveMessageInterval)
					{
						// Send service alive message to the App Event Log
						AppEventLog.SendToLog("Service is alive", LogLevel.Info);
						elapsedTime = 0;
					}
				}
			}
			catch (ThreadAbortException)
			{
				// Do nothing
			}
			catch (System.Exception)
			{
				// do nothing
			}
		}
		#endregion
	}
}
