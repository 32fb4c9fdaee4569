namespace Seldanor.View.GUI.Dialogs
{
    /// <summary>
    /// The answer a dialog of the program gives; None when it was closed without one.
    /// </summary>
    public enum CustomDialogResult
    {
        None,
        OK,
        Cancel,
        Yes,
        No
    }
}
