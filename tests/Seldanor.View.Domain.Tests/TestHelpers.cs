/*
 * Shared helpers for the domain tests. NewDomain builds a domain on the current thread's
 * dispatcher. WaitUntil polls a condition until a deadline. RunFileTask turns an event-reporting
 * file task into a blocking call that returns the task's error. The assembly attribute runs every
 * test in series, since tests share static state such as ExcelApplication.Running and the thread's
 * synchronization context.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Seldanor.View.Domain;
using Seldanor.View.Domain.FileIO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Seldanor.View.Domain.Tests
{
    internal static class TestHelpers
    {
        /// <summary>A domain as the window makes it; background work reports on the thread pool.</summary>
        public static SelvoDorDomain NewDomain()
        {
            // With no context to capture, reports are not posted back to this thread, which the
            // helpers keep blocked in a wait until those reports arrive.
            SynchronizationContext.SetSynchronizationContext(null);
            return new SelvoDorDomain(Dispatcher.CurrentDispatcher, null, Utilities.AssemblyInfoRetriever.FileFormatGeneration);
        }

        public static void WaitUntil(Func<bool> condition, int milliseconds = 10000)
        {
            // Polls every 20 ms against a wall-clock deadline, 10 s by default; a condition that
            // never becomes true fails through the Assert.
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting.");
                Thread.Sleep(20);
            }
        }

        /// <summary>Runs a background task of the file I/O and returns its error, or null.</summary>
        public static Exception RunFileTask(IFileIO fileIO, Action start)
        {
            Exception error = null;
            var done = new ManualResetEventSlim();
            Action completed = () => done.Set();
            // The error handler sets the event too, so a failed task ends the wait and its
            // exception becomes the return value; the handlers are removed afterwards so the same
            // IFileIO can run further tasks.
            Action<Exception, string> failed = (e, m) => { error = e; done.Set(); };
            fileIO.TaskCompleted += completed;
            fileIO.ErrorOccurred += failed;
            start();
            Assert.True(done.Wait(10000), "Timed out waiting for the task.");
            fileIO.TaskCompleted -= completed;
            fileIO.ErrorOccurred -= failed;
            return error;
        }
    }
}
