namespace Seldanor.View.Domain.InstrumentCommunication.R1
{
    /// <summary>
    /// The controller of an R1 instrument. The viewer only tells it apart from the X2's; this
    /// version connects to X2 base units alone, so nothing creates one.
    /// </summary>
    public class R1Controller
    {
    }
}
