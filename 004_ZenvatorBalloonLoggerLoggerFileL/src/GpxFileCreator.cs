namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Empty class; nothing uses it.
    /// </summary>
    internal class GpxFileCreator
    {

    }
}
