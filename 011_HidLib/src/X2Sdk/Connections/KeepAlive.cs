using System;
using System.Threading;
using NLog;
using X2Sdk.Exceptions;
using X2Sdk.Interfaces;
using X2Sdk.Translators;

namespace X2Sdk.Connections
{
	/// <summary>
	/// Runs a task in a new thread that will send the keep alive messages
	/// to a connection in regular intervalls.
	/// </summary>
	public class KeepAlive
	{
		const string filePath = "/keepalive.xml";
		static readonly Logger log = LogManager.GetCurrentClassLogger();

		readonly ISdkConnection connection;
		Thread thread;
		TimeSpan timeout;
		byte[] keepAliveMessage;

		/// <summary>
		/// Gets a value indicating whether the keep alive thread is running.
		/// </summary>
		/// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
		public bool IsRunning
		{
			// True from Start until Stop, whether or not the thread is still alive.
			get { return this.thread != null; }
		}

		readonly KeepAliveTranslator translator = new KeepAliveTranslator();

		/// <summary>
		/// Creates the keep alive object.
		/// </summary>
		/// <param name="connection">The connection that the keep alive messages
		/// should be sent through.</param>
		public KeepAlive(ISdkConnection connection)
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			this.connection = connection;
		}

		/// <summary>
		/// Starts the thread that sends the keep alive messages.
		/// </summary>
		/// <param name="timeout">The time the baseunit should keep the current
		/// connection open, even if no IO happens.</param>
		public void Start(TimeSpan timeout)
		{
			if (this.thread != null)
			{
				throw new InvalidOperationException("Keep alive is already running.");
			}
			this.timeout = timeout;
			// Built once here, so a new timeout needs Stop then Start.
			this.keepAliveMessage = translator.WriteBytes(timeout);
			// Background so it does not keep the process alive.
			this.thread = new Thread(ThreadMain) { IsBackground = true };
			this.thread.Start();

			log.Info("Keep alive thread is running with a timeout of {0}.", timeout);
		}

		/// <summary>
		/// Stops the keep alive thread.
		/// </summary>
		public void Stop()
		{
			if (this.thread == null)
			{
				throw new InvalidOperationException("Keep alive is not running.");
			}
			log.Info("Stopping keep alive thread and sending final keep alive message.");
			this.thread.Abort();
			// Waits for the thread to end before clearing the field, so IsRunning stays true until
			// then.
			this.thread.Join();
			this.thread = null;
			try
			{
				// Automatically release connection if keep alive has been stopped.
				this.connection.WriteFile(
					filePath,
					translator.WriteBytes(TimeSpan.FromSeconds(-1)));
			}
			catch (FileException)
			{
				// ignore if we are unable to send the final keep alive message
				// nothing can be done here.
			}
		}

		void ThreadMain()
		{
			while (true)
			{
				double interval;

				if (this.timeout.TotalSeconds > 5)
				{
					// Leaves 5 s headroom before the timeout and sends three times within the
					// rest. Example: timeout 20 s gives (20000 - 5000) / 3 = 5000 ms.
					interval = (this.timeout.TotalMilliseconds - 5000) / 3;
				}
				else
				{
					// Timeouts of 5 s or less get no headroom. Example: 3 s gives 1000 ms.
					interval = this.timeout.TotalMilliseconds / 3;
				}
				// The cast truncates, so 5 s gives 1666 ms, not 1666.67.
				Thread.Sleep((int)interval);
				SendKeepAlive(this.keepAliveMessage);
			}
		}

		void SendKeepAlive(byte[] message)
		{
			// retry max five times to keep alive in case of failures
			int count = 0;
			// Up to five writes with 3 s between failures. After the fifth failure it returns, and
			// the loop tries again next interval.
			while (count < 5)
			{
				try
				{
					count++;
					this.connection.WriteFile(
						KeepAlive.filePath, message, null, 1000);
					break;
				}
				catch (FileException e)
				{
					log.Error("FileException thrown during keep alive signalling: {0}.", e);
					Thread.Sleep(3000);
				}
			}
		}

	}

	// Used to delegate to main app when keep-alive fails
	public delegate void KeepAliveFailedEventHandler();
}
