using System.Windows;
using System.Windows.Controls;

namespace Dalravia.Charts
{
    /// <summary>
    /// Interface for gesture behaviours to implement so that they can be used and queried by the chart
    /// </summary>
    public interface IGestureBehaviour 
    {
        /// <summary>
        /// Initializes the behaviour with placement details given upon the chart.
        /// </summary>
        void Init(Chart chart, Grid layoutRoot, Canvas behaviourContainer);

        /// <summary>
        /// Indicates that the behaviour should revert any visual aspects of its operation back to their normal state as necessary.
        /// </summary>
        void DeInit();
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsEnabled { get; set; }
        
        /// <summary>
        /// Gets the name of the behaviour
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Performs operations at the start of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        void DragStarted(Point startPoint);

        /// <summary>
        /// Performs operations during a drag
        /// </summary>
        /// <param name="startPoint">The point as which the drag started</param>
        /// <param name="horizontalChange">The horizontal position change from the drag start point.</param>
        /// <param name="verticalChange">The vertical position change from the drag start point.</param>
        void Dragging(Point startPoint,
                                     double horizontalChange,
                                     double verticalChange);

        /// <summary>
        /// Performs operations at the end of a drag
        /// </summary>
        /// <param name="startPoint">The point at which the drag started.</param>
        /// <param name="horizontalChange">The horizontal position change at the end of the drag.</param>
        /// <param name="verticalChange">The vertical position change at the end of the drag.</param>
        void DragEnded(Point startPoint,
                                      double horizontalChange,
                                      double verticalChange);

        /// <summary>
        /// Performs operations at the start of a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distance">The initial horizontal distance between both touches on the X axis.</param>
        /// <param name="angle">The angle of counterclockwise rotation between both touches in degrees.</param>
        void PinchStarted(Point startPoint1,
                                         Point startPoint2,
                                         double distance,
                                         double angle);

        /// <summary>
        /// Performs operations during a pinch
        /// </summary>
        /// <param name="startPoint1">The point of the first touch.</param>
        /// <param name="startPoint2">The point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        void Pinching(Point startPoint1,
                                     Point startPoint2,
                                     double distanceRatio,
                                     double totalAngleChange);

        /// <summary>
        /// Performs operations at the end of a pinch
        /// </summary>
        /// <param name="startPoint1">The original point of the first touch.</param>
        /// <param name="startPoint2">The original point of the second touch.</param>
        /// <param name="distanceRatio">The ratio of increase in this the horizontal distance during the gesture.</param>
        /// <param name="totalAngleChange">The angle of increase of counterclockwise rotation in degrees.</param>
        void PinchEnded(Point startPoint1,
                                       Point startPoint2,
                                       double distanceRatio,
                                       double totalAngleChange);

        /// <summary>
        /// Performs operations when a double tap occurs
        /// </summary>
        /// <param name="startPoint">The location of the point that was tapped</param>
        void DoubleTap(Point startPoint);
    }
}
