using System;

namespace ReputationLib
{
    /// <summary>
    /// chart names to represent a number of rep charts based on time periods
    /// </summary>
    public enum ChartNames
    {
        Unknown,
        DailyChanges,
        AccumulatedSince,
        CurrentTrack,
        Overall
    };

    public enum GenericSortOrder 
    {
        Ascending,
        Descending,
    }

    public enum LogErrors
    {
        Success,
        LogNameIsNull,
        SecurityException,
        RegularException,
        LogWriteException,
        SaveLogFileException,
        NoServiceName,
        NoFileName
    };

    /// <summary>
    /// A message is written when its level is at or below the level the log was initialised
    /// with; Quiet messages are always written.
    /// </summary>
    public enum LogLevel
    {
        Quiet,
        Error,
        Info,
        Noise,
        Verbose
    }

    public delegate void NoDataEventHandler(object sender, EventArgs e);

    /// <summary>
    /// Unknown is default(RepCategory) and has no colour. The other members take implicit values in
    /// order, so inserting one shifts every value after it.
    /// </summary>
    public enum RepCategory
    {
        Unknown = 0,
        Author,
        Authority,
        Debator,
        Editor,
        Enquirer,
        Organiser,
        Participant,
        Total
    };

    /// <summary>
    /// The underlying values are day counts, so casting to int gives the period length.
    /// </summary>
    public enum RepPeriod
    {
        Week = 7,
        Month = 30,
        Year = 365
    };

    public delegate void ScraperEventHandler(object sender, ScrapeEventArgs e);

    public enum ServiceState
    {
        Stopped = 0,
        Paused = 1,
        Running = 2,
    }
} // End namespace Reputation
