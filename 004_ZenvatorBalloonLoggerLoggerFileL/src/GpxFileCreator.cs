namespace Zenvator.BalloonLogger.LoggerFileLib
{
    /// <summary>
    /// Empty class, not used by the code shown here.
    /// </summary>
    internal class GpxFileCreator
    {

    }
}
