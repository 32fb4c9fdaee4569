using System;
using System.Diagnostics;
using System.Text;

namespace ReputationLib
{
    /// <summary>
    /// All state is static, so every Run call reuses the one Process object and output buffers, and
    /// settings stay in place between calls until changed.
    /// </summary>
    public static class ExternalProcess
    {
        #region Properties
        public static Process Process { get; private set; }

        public static TimeSpan ExecutionTime { get; private set; }

        public static DateTime StartTime { get; private set; }

        public static DateTime StopTime { get; private set; }

        public static int WaitTimeout { get; set; }

        public static string WorkingDir { get; set; }

        public static bool SetWorkingDir { get; set; }

        public static bool CaptureStdOut { get; set; }

        public static bool CaptureStdErr { get; set; }

        public static bool UseShellExecute { get; set; }

        public static StringBuilder StdErr { get; set; }

        public static StringBuilder StdOut { get; set; }

        public static ProcessWindowStyle WindowStyle { get; set; }
        #endregion

        #region constructor
        static ExternalProcess()
        {
            Process = new Process();
            // Capture StdOut and StdErr (throw away shared) instead of returning a string
            // due to truncation that occurs even with small output strings.
            // StdOut and StdErr need to be initialized first before they
            // can be accumulated in StdOutputHandler and ErrorOutputHandler.
            StdOut = new StringBuilder("");
            StdErr = new StringBuilder("");

            // Working folder
            WorkingDir = "";
            SetWorkingDir = false;

            // Capture
            CaptureStdOut = false;
            CaptureStdErr = false;
            UseShellExecute = false;

            // Process windows
            WindowStyle = ProcessWindowStyle.Normal;

            WaitTimeout = 0;

            ExecutionTime = new TimeSpan(0);
            StartTime = new DateTime(0);
            StopTime = new DateTime(0);
        } // End Static Constructor
        #endregion

        #region Initialize
        /// <summary>
        /// Run calls this first so each run starts with empty output and zero timings.
        /// </summary>
        public static void Initialize()
        {
            StdOut.Clear();
            StdErr.Clear();

            // Subtracting a value from itself gives zero ticks, the same as the defaults set in
            // the static constructor.
            ExecutionTime = ExecutionTime.Subtract(ExecutionTime);
            StartTime = StartTime.AddTicks(-StartTime.Ticks);
            StopTime = StopTime.AddTicks(-StopTime.Ticks);
        }
        #endregion

        #region Run
        // Launch the external process
        public static bool Run(string filePath, string arguments, bool asAdmin = false)
        {
            bool retVal = false;

            // Initialize
            Initialize();

            // Set up the Process object's start info
            Process.StartInfo.FileName = filePath;
            Process.StartInfo.Arguments = arguments;
            Process.StartInfo.RedirectStandardError = CaptureStdErr;
            Process.StartInfo.RedirectStandardOutput = CaptureStdOut;
            // Shell execute and the verb are set on every run, so an admin run leaves neither behind.
            Process.StartInfo.UseShellExecute = UseShellExecute;
            Process.StartInfo.Verb = "";
            // The runas verb needs shell execute, and shell execute cannot redirect streams, so
            // both redirects are forced off whatever CaptureStdOut and CaptureStdErr say.
            if (asAdmin)
            {
                Process.StartInfo.Verb = "runas";
                Process.StartInfo.UseShellExecute = true;
                Process.StartInfo.RedirectStandardError = false;
                Process.StartInfo.RedirectStandardOutput = false;
            }

            // Hook events based on options set prior to calling this Run function; each handler is
            // unhooked first so that it is hooked once however many runs there are.
            Process.OutputDataReceived -= new DataReceivedEventHandler(StdOutputHandler);
            Process.ErrorDataReceived -= new DataReceivedEventHandler(StdErrorHandler);
            if (Process.StartInfo.RedirectStandardOutput)
                Process.OutputDataReceived += new DataReceivedEventHandler(StdOutputHandler);
            if (Process.StartInfo.RedirectStandardError)
                Process.ErrorDataReceived += new DataReceivedEventHandler(StdErrorHandler); // always good to have the whole story

            // WorkingDir is applied only when SetWorkingDir is true; otherwise StartInfo keeps
            // whatever directory it already held.
            if (SetWorkingDir)
                Process.StartInfo.WorkingDirectory = WorkingDir;

            // Launch the process
            StartTime = DateTime.Now;
            try
            {
                Process.Start();

                // Subscribe to stderr and stdout 
                //  NOTE: Read https://msdn.microsoft.com/en-us/library/system.diagnostics.databevents(v=vs.110).aspx before doing this
                //        to ensure that the code does not hang when it doesn't find a Standard Error or Standard Output so make sure you 
                //        ONLY do this if the corresponding property values are set to TRUE.
                if (Process.StartInfo.RedirectStandardError)
                    Process.BeginErrorReadLine();
                if (Process.StartInfo.RedirectStandardOutput)
                    Process.BeginOutputReadLine();

                // A run that captures output waits for the child and the end of its output, then
                // ends the reads so that the next run can begin them again. Any other run leaves
                // the child running, and Process keeps it for KillProcess until the next Run
                // starts another.
                if (Process.StartInfo.RedirectStandardError || Process.StartInfo.RedirectStandardOutput)
                    Process.WaitForExit();
                if (Process.StartInfo.RedirectStandardError)
                    Process.CancelErrorRead();
                if (Process.StartInfo.RedirectStandardOutput)
                    Process.CancelOutputRead();

                retVal = true;
            }
            catch ( Exception ex )
            {
                // Run never returns false: it returns true or throws, with the launch error as
                // InnerException.
                throw new Exception("ExternalProcess Run Exception",ex);
            }

            // The run's duration for a run that waits for its child, else the launch's.
            StopTime = DateTime.Now;
            ExecutionTime = StopTime - StartTime;

            return retVal;
        } // End Run
        #endregion

        #region StdOutputHandler
        /// <summary>
        /// Called on a worker thread as each line arrives. Null marks end of stream, and empty
        /// lines are dropped, so blank lines in the output are lost. Each kept line gets a CRLF
        /// terminator.
        /// </summary>
        private static void StdOutputHandler(object process, DataReceivedEventArgs received)
        {
            if (!String.IsNullOrEmpty(received.Data))
                StdOut.AppendFormat("{0}\r\n", received.Data);
        } // End StdOutputHandler
        #endregion

        #region StdErrorHandler
        private static void StdErrorHandler(object process, DataReceivedEventArgs received)
        {
            if (!String.IsNullOrEmpty(received.Data))
                StdErr.AppendFormat("{0}\r\n", received.Data);
        } // End StdErrorHandler
        #endregion

        #region KillProcess
        public static void KillProcess()
        {
            if (Process.Responding)
                Process.Kill();
        } // End KillProcess
        #endregion

    } // End Public Static Class ExternalProcess
}
