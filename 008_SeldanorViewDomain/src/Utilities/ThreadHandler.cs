using System;
using System.ComponentModel;

namespace Seldanor.View.Domain.Utilities
{
    /// <summary>
    /// Runs work on a background worker and reports its progress, completion or error through events.
    /// </summary>
    public class ThreadHandler
    {
        public event Action<int> ProgressChanged;
        public event Action TaskCompleted;
        public event Action<Exception, string> ErrorOccurred;

        /// <summary>The worker of the latest task; the task reports its progress through it.</summary>
        protected BackgroundWorker BackgroundWorker { get; private set; }

        protected void DoWork(Action work)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (sender, args) => work();
            worker.ProgressChanged += (sender, args) => ProgressChanged?.Invoke(args.ProgressPercentage);
            worker.RunWorkerCompleted += (sender, args) =>
            {
                if (args.Error != null)
                {
                    ErrorOccurred?.Invoke(args.Error, args.Error.Message);
                }
                else
                {
                    TaskCompleted?.Invoke();
                }
            };
            BackgroundWorker = worker;
            worker.RunWorkerAsync();
        }
    }
}
