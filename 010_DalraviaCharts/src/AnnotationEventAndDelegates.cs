/*
 * Declares the handler signatures for annotation canvas events and the two modes a click on an
 * annotation can select.
 */
namespace Dalravia.Charts
{
    using System;

    #region Delegates for AnnotationCanvas events

    public delegate void AnnotationEventHandler(object sender, AnnotationEventArgs e);

    public delegate void AnnotationResizeHandler(object sender, AnnotationResizeEventArgs e);

    public delegate void AnnotationDragHandler(object sender, EventArgs e);

    #endregion

    public enum AnnotationClickMode
    {
        Drag,
        Delete
    }
}
