using System;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Type of an analyze message
    /// </summary>
    public enum AnalyzeMessageType
    {
        /// <summary>
        /// Ok
        /// </summary>
        Ok,
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        /// <summary>
        /// Error
        /// </summary>
        Error
    }
}
