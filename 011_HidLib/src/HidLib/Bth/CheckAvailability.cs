/*
 * Drives a System.Timers.Timer that raises Elapsed every five seconds on a thread-pool thread,
 * from Start until Stop disposes it.
 */
using System.ComponentModel;
using System.Timers;

namespace HidLib.Bth
{
	internal class CheckAvailability : INotifyPropertyChanged
	{
		const int interval = 5000; // 5 seconds

		System.Timers.Timer timer;

		public event PropertyChangedEventHandler PropertyChanged;

		public void Start(BthDevice baseUnit)
		{
			timer = new System.Timers.Timer(interval);
			timer.Elapsed += OnTimeElapsed;
			timer.Enabled = true;
			timer.Start();
		}

		/// <summary>
		/// Call only after Start, which creates the timer this method disposes.
		/// </summary>
		public void Stop()
		{
			timer.Enabled = false;
			timer.Stop();
			timer.Dispose();
		}

		static void OnTimeElapsed(object sender, ElapsedEventArgs e)
		{
		}
	}
}
