using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Resources;
using System.Windows.Shapes;
using System.Windows.Threading;
using Dalravia.CodeGen;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    [DependencyPropertyDecl("XZoom", "Zoom", null, "Gets or sets the XZoom property, used to apply a zoom to the canvas in the X direction")]
    [DependencyPropertyDecl("YZoom", "Zoom", null, "Gets or sets the YZoom property, used to apply a zoom to the canvas in the Y direction")]
    [ContentProperty("Children")]
    public class ZoomCanvas : Control, INotifyPropertyChanged
    {
        /// <summary>
        /// Marker value for an element without a position
        /// </summary>
        private static readonly Point NullPoint = new Point(-double.MaxValue, -double.MaxValue);

        /// <summary>
        /// Dependency property for the element position.
        /// </summary>
        public static readonly DependencyProperty ElementPositionProperty =
            DependencyProperty.RegisterAttached("ElementPosition", typeof(Point), typeof(ZoomCanvas), new PropertyMetadata(NullPoint, OnElementPositionPropertyChanged));

        /// <summary>
        /// Dependency property for the IsScaledPath
        /// </summary>
        public static readonly DependencyProperty IsScaledPathProperty =
            DependencyProperty.RegisterAttached("IsScaledPath", typeof(bool), typeof(ZoomCanvas), new PropertyMetadata(false));

        /// <summary>
        /// Dependency property for when the element has been positioned.
        /// </summary>
        private static readonly DependencyProperty ElementHasBeenPositionedProperty =
            DependencyProperty.RegisterAttached("ElementHasBeenPositioned", typeof(bool), typeof(ZoomCanvas), new PropertyMetadata(false));

        /// <summary>
        /// Attached Element Position DP
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="position"></param>
        public static void SetElementPosition(DependencyObject obj, Point position)
        {
            // A null target is ignored and no position is stored.
            if (obj != null)
            {
                obj.SetValue(ElementPositionProperty, position);
            }
        }

        /// <summary>
        /// Attached Element Position DP
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Point GetElementPosition(DependencyObject obj)
        {
            if (obj != null)
            {
                return (Point)obj.GetValue(ElementPositionProperty);
            }
            // A null target reads as unpositioned.
            return NullPoint;
        }

        /// <summary>
        /// Fired when the Element Position Attached property has changed. Avoids creating a DP on the ZoomCanvas.
        /// </summary>
        /// <param name="d">The attached element</param>
        /// <param name="e">Attached property change event args</param>
        private static void OnElementPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement feChild = d as FrameworkElement;

            // Positioning at once needs the element's visual parent to be a Canvas whose own
            // parent is this control; otherwise the value is only stored, and it is applied when
            // the element is added to Children.
            Canvas parentCanvas = VisualTreeHelper.GetParent(d) as Canvas;

            //No specific reason not to require the parent to be a canvas ... can relax this if required.
            if (parentCanvas == null)
            {
                return;
            }

            ZoomCanvas zoomCanvas = VisualTreeHelper.GetParent(parentCanvas) as ZoomCanvas;

            if (zoomCanvas != null)
            {
                // feChild is null when d is not a FrameworkElement, and RepositionElement then
                // does nothing.
                zoomCanvas.RepositionElement(feChild, (Point)e.NewValue);
            }
        }

        /// <summary>
        /// Attached property for Path elements that indicates whether this path should be Scaled during
        /// pan and zoom
        /// </summary>
        /// <param name="path"></param>
        /// <param name="scaled"></param>
        public static void SetIsScaledPath(Path path, bool scaled)
        {
            if (path != null)
            {
                path.SetValue(IsScaledPathProperty, scaled);
            }
        }

        /// <summary>
        /// Attached property for Path elements that indicates whether this path should be Scaled during
        /// pan and zoom
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static bool GetIsScaledPath(Path path)
        {
            // A null path reads as not scaled.
            return (path != null && (bool)path.GetValue(IsScaledPathProperty));
        }

        /// <summary>
        /// Internal method to set whether the element has been positioned
        /// </summary>
        /// <param name="element">The element we are testing for re-positioning</param>
        /// <param name="positioned">true or false</param>
        private static void SetElementHasBeenPositioned(FrameworkElement element, bool positioned)
        {
            // Marks that the element's RenderTransform has been wrapped in a TransformGroup whose
            // last child is the position translate.
            element.SetValue(ElementHasBeenPositionedProperty, positioned);
        }

        /// <summary>
        /// Returns whether an element has been positioned
        /// </summary>
        /// <param name="element">FrameworkElement to test</param>
        /// <returns>true if the element has been positioned</returns>
        private static bool GetElementHasBeenPositioned(FrameworkElement element)
        {
            return (bool)element.GetValue(ElementHasBeenPositionedProperty);
        }

        /// <summary>
        /// Actual canvas
        /// </summary>
        private Canvas _displayCanvas;

        /// <summary>
        /// Before the template is applied this is a private list; afterwards it wraps the template
        /// canvas's children, so additions go straight onto the canvas.
        /// </summary>
        public IList Children
        {
            get { return _children; }
        }

        private ObservableListAdapter _children = new ObservableListAdapter(new System.Collections.Generic.List<UIElement>());
        /// <summary>
        /// Starts at 1 so the inverse scales divide by one until a zoom is read.
        /// </summary>
        private double _xZoomScale = 1.0;
        private double _yZoomScale = 1.0;
        private ScaleTransform _scaleTransform;
        private TranslateTransform _offsetTransform;
        /// <summary>
        /// True when either axis has no Zoom; transforms are then identity and coordinates pass
        /// through unchanged.
        /// </summary>
        private bool _zoomNull;
        private double _xZoomOffset;
        private double _yZoomOffset;
        private double _actualHeight;
        private double _actualWidth;

        public ZoomCanvas()
        {
            // The default style must supply a template with a Canvas named LayoutRoot, or children
            // never reach the screen.
            DefaultStyleKey = typeof(ZoomCanvas);
        }

        /// <summary>
        /// A zeroed  vector
        /// </summary>
        private static readonly Point _zero = new Point(0.0, 0.0);

        /// <summary>
        /// Moves the children onto the template's canvas and applies the current zoom
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _displayCanvas = FindTemplateChild<Canvas>("LayoutRoot");
            if (_displayCanvas == null)
                return;

            // Children are copied before the old list is cleared, since clearing it while
            // enumerating would throw.
            foreach (UIElement child in Children)
            {
                _displayCanvas.Children.Add(child);
            }

            _children.Clear();

            _children = new ObservableListAdapter(_displayCanvas.Children);
            // The handler is attached after the move, so moved children raise no Add; the
            // OnZoomChanged call below positions them instead.
            _children.CollectionChanged += ZoomCanvas_CollectionChanged;

            SizeChanged += new SizeChangedEventHandler(ZoomCanvas_SizeChanged);

            // The first call always visits every child, because _scaleTransform starts null and
            // compares unequal.
            OnZoomChanged();
        }

        /// <summary>
        /// Zoom canvas size changed event. Triggers zoom changed as needed.
        /// </summary>
        /// <param name="sender">ZoomCanvas</param>
        /// <param name="e">SizeChangedEventArgs</param>
        private void ZoomCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnZoomChanged();
        }

        void ZoomCanvas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action.Equals(NotifyCollectionChangedAction.Add))
            {
                // Only FrameworkElements are positioned; other UIElements are skipped.
                AddItems(e.NewItems.OfType<FrameworkElement>());
            }
            else if (e.Action.Equals(NotifyCollectionChangedAction.Remove))
            {
                //Leave the element ... no point
            }
            else if (e.Action.Equals(NotifyCollectionChangedAction.Replace))
            {
                AddItems(e.NewItems.OfType<FrameworkElement>());
            }
            else if (e.Action.Equals(NotifyCollectionChangedAction.Reset))
            {
                // Children are only revisited if the recomputed scale transform differs from the
                // last one.
                OnZoomChanged();
            }
        }

        /// <summary>
        /// Repositions or rescales an element
        /// </summary>
        /// <param name="element">Element to rescale or reposition</param>
        public void RepositionOrRescaleElement(FrameworkElement element)
        {
            Point position = GetElementPosition(element);

            // An element with a position is moved and never rescaled, even when it is a Path
            // marked for scaling.
            if (position != NullPoint)
            {
                RepositionElement(element, position);
            }
            else if (element is Path)
            {
                // Before any zoom is read _scaleTransform is null, which sets the geometry
                // transforms to null.
                RescalePath(_scaleTransform, (Path)element);
            }
        }

        /// <summary>
        /// This method is called whenever the Children collection receives new elements
        /// </summary>
        /// <param name="newItems"></param>
        private void AddItems(IEnumerable<FrameworkElement> newItems)
        {
            foreach (FrameworkElement newChild in newItems)
            {
                RepositionOrRescaleElement(newChild);
            }
        }

        /// <summary>
        /// internal method to position an element on the Canvas only if it has never been repositioned before.
        /// This method is called in two circumstances:
        /// 1) When an element is registered to the ZoomCanvas
        /// 2) Or for Path elements, when the scale has changed
        /// </summary>
        /// <param name="element">FrameworkElement to reposition</param>
        /// <param name="nonZoomedPosition">Canvas position to position the element</param>
        private void RepositionElement(DependencyObject element, Point nonZoomedPosition)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;

            if (frameworkElement != null)
            {
                // Derived from the stored unzoomed position each time, so repeated calls never
                // accumulate.
                Point newPosition = ComputeUnZoomedCoordinate(nonZoomedPosition);
                TranslateTransform positionTransform = new TranslateTransform { X = newPosition.X, Y = newPosition.Y };
                // A frozen transform can be shared and is not tracked for changes.
                if (positionTransform.CanFreeze)
                {
                    positionTransform.Freeze();
                }

                bool alreadyRepositioned = GetElementHasBeenPositioned(frameworkElement);

                TransformGroup transformGroup = null;

                // Precondition: RenderTransform must still be the group built below, with the
                // position translate as its last child.
                if (alreadyRepositioned)
                {
                    //Already positioned, repostion the last entry in the Transform Group:
                    transformGroup = frameworkElement.RenderTransform as TransformGroup;
                    transformGroup.Children[transformGroup.Children.Count - 1] = positionTransform;
                }
                else
                {
                    //Not repositioned:
                    //Get the existing Element transform (if exists)
                    //Add the positioning transform to the end of the list
                    transformGroup = new TransformGroup();
                    // The element's own transform stays first so it applies before the position
                    // translate.
                    transformGroup.Children.Add(frameworkElement.RenderTransform);
                    transformGroup.Children.Add(positionTransform);
                    frameworkElement.RenderTransform = transformGroup;
                }

                SetElementHasBeenPositioned(frameworkElement, true);
            }
        }

        /// <summary>
        /// Creates a freezable ScaleTransform containing the current reverse zoom scale and offset
        /// </summary>
        /// <returns>ScaleTransform to be applied to any scalable elements</returns>
        private ScaleTransform ComputeScaleTransform()
        {
            ScaleTransform scaleTransform;
            if (_zoomNull)
            {
                scaleTransform = new ScaleTransform();
            }
            else
            {
                // Inverse zoom about the bottom-left corner, so the bottom edge stays put.
                // Example: scale 2 and height 400 give ScaleY 0.5 about y=400, moving y=0 to 200.
                scaleTransform = new ScaleTransform
                {
                    ScaleX = 1/_xZoomScale,
                    ScaleY = 1/_yZoomScale,
                    CenterY = _actualHeight,
                    CenterX = 0
                };
            }

            if (scaleTransform.CanFreeze)
            {
                scaleTransform.Freeze();
            }

            return scaleTransform;
        }

        /// <summary>
        /// Computes the transform to apply to the Zoom Canvas
        /// </summary>
        /// <returns>A TranslateTransform</returns>
        private TranslateTransform ComputeOffsetTransform()
        {
            TranslateTransform offsetTransform;

            if (_zoomNull)
            {
                offsetTransform = new TranslateTransform();
            }
            else
            {
                // Offset is a fraction of the control's size, divided by the scale; X is negated
                // and Y is not. Example: offset 0.25, width 800 and scale 2 give X = -100.
                offsetTransform = new TranslateTransform
                         {
                             X = -_xZoomOffset*_actualWidth*1/_xZoomScale,
                             Y = _yZoomOffset*_actualHeight*1/_yZoomScale
                         };
            }

            if (offsetTransform.CanFreeze)
            {
                offsetTransform.Freeze();
            }

            return offsetTransform;
        }

        /// <summary>
        /// Methos used whenever zoom changes to ensure that the zoom is refreshed correctly
        /// </summary>
        private void OnZoomChanged()
        {
            // Scale first, so children are rescaled before the control's offset translate is
            // replaced.
            OnZoomScaleChanged();
            OnZoomOffsetChanged();
        }

        /// <summary>
        /// Method used whenever zoom SCALE (not offset) changes to ensure that elements are scaled correctly
        /// </summary>
        private void OnZoomScaleChanged()
        {
            _zoomNull = XZoom == null || YZoom == null;

            // Without a zoom the transform below is identity, so children still get their
            // positions and lose any earlier scale.
            if (!_zoomNull)
            {
                // Size is cached because the transforms and ComputeUnZoomedCoordinate read these
                // fields, not ActualWidth and ActualHeight.
                _actualHeight = ActualHeight;
                _actualWidth = ActualWidth;
                _xZoomScale = XZoom.Scale;
                _yZoomScale = YZoom.Scale;
            }

            ScaleTransform scaleTransform = ComputeScaleTransform();

            // Children are only revisited when the scale actually changed.
            if (!TransformationsAreEqual(scaleTransform, _scaleTransform))
            {
                _scaleTransform = scaleTransform;

                // Every child must be a FrameworkElement; the foreach cast throws
                // InvalidCastException otherwise.
                foreach (FrameworkElement child in Children)
                {
                    RepositionOrRescaleElement(child);
                }
            }
        }

        /// <summary>
        /// Method used whenever zoom OFFSET (not scale) changes to ensure that elements are scaled correctly
        /// </summary>
        private void OnZoomOffsetChanged()
        {
            _zoomNull = XZoom == null || YZoom == null;

            // Without a zoom the translate below is identity, so any earlier offset is taken off.
            if (!_zoomNull)
            {
                _actualHeight = ActualHeight;
                _actualWidth = ActualWidth;
                _xZoomOffset = XZoom.Offset;
                _yZoomOffset = YZoom.Offset;
            }

            TranslateTransform offsetTransform = ComputeOffsetTransform();
            if (!TransformationsAreEqual(offsetTransform, _offsetTransform))
            {
                _offsetTransform = offsetTransform;

                // The offset replaces the control's own RenderTransform, discarding any set
                // elsewhere.
                RenderTransform = _offsetTransform;
            }
        }

        private static void RescalePath(Transform scaleTransform, Path path)
        {
            if (GetIsScaledPath(path))
            {
                // Data and Clip get the same frozen transform. A frozen geometry (such as one given
                // in path markup) is replaced by a copy that can take it; a geometry shared between
                // paths is rescaled for all of them.
                Geometry data = path.Data;

                if (data != null)
                {
                    if (data.IsFrozen)
                    {
                        path.Data = data = data.Clone();
                    }
                    data.Transform = scaleTransform;
                }

                Geometry clip = path.Clip;

                if (clip != null)
                {
                    if (clip.IsFrozen)
                    {
                        path.Clip = clip = clip.Clone();
                    }
                    clip.Transform = scaleTransform;
                }
            }
        }

        private Point ComputeUnZoomedCoordinate(Point position)
        {
            if (_zoomNull)
            {
                return position; //Since we can't compute the unzoomed element (there is no ZoomScale)
            }

            // Example: scale 2 on both axes, height 400 and point (100, 300) give (50, 350);
            // points on the bottom edge keep their Y.
            double x = (position.X/_xZoomScale);

            //Scale shifts bottom of canvas up
            double y = (_actualHeight - (_actualHeight - position.Y)/_yZoomScale);

            return new Point(x, y);
        }

        /// <summary>
        /// Method to allow subscribing to zoom PropertyChanged event
        /// </summary>
        /// <param name="sender">Zoom</param>
        /// <param name="e">PropertyChangedEventArgs</param>
        private void Zoom_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Names must match those raised by Zoom; any other name, including an empty one, is
            // ignored.
            switch (e.PropertyName)
            {
                case "Offset":
                    OnZoomOffsetChanged();
                    break;
                case "Scale":
                    OnZoomScaleChanged();
                    if (!_zoomNull)
                    {
                        // With both offsets zero the translate is zero at any scale, so it only
                        // needs recomputing when an offset is set.
                        if (_xZoomOffset != 0 || _yZoomOffset != 0)
                        {
                            OnZoomOffsetChanged(); //When scale changes we may have to adjust the offset to keep within bounds
                        }
                    }
                    break;
            }
        }
        #region Dependency Properties

        /// <summary>
        /// Zoom for X Direction
        /// </summary>
        public Zoom XZoom
        {
            get { return (Zoom)GetValue(XZoomProperty); }
            set { SetValue(XZoomProperty, value); }
        }

        /// <summary>
        /// Zoom for X Direction DP
        /// </summary>
        public static readonly DependencyProperty XZoomProperty =
            DependencyProperty.Register("XZoom", typeof(Zoom), typeof(ZoomCanvas),
            new PropertyMetadata(null, OnXZoomPropertyChanged));

        private static void OnXZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomCanvas).OnXZoomPropertyChanged(e);
            (d as ZoomCanvas).OnPropertyChanged("XZoom");
        }

        /// <summary>
        /// Internal OnXZoomPropertyChanged
        /// </summary>
        /// <param name="e"></param>
        private void OnXZoomPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The zoom is applied before the subscriptions move. Both axes share one handler, so a
            // single Zoom used for X and Y is subscribed twice and handles each change twice.
            OnZoomChanged();
            RefreshPropertyChangeSubscriptions(e);
        }

        /// <summary>
        /// Zoom for Y Direction
        /// </summary>
        public Zoom YZoom
        {
            get { return (Zoom)GetValue(YZoomProperty); }
            set { SetValue(YZoomProperty, value); }
        }

        /// <summary>
        /// Zoom for Y Direction DP
        /// </summary>
        public static readonly DependencyProperty YZoomProperty =
            DependencyProperty.Register("YZoom", typeof(Zoom), typeof(ZoomCanvas),
            new PropertyMetadata(null, OnYZoomPropertyChanged));

        private static void OnYZoomPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ZoomCanvas).OnYZoomPropertyChanged(e);
            (d as ZoomCanvas).OnPropertyChanged("YZoom");
        }

        /// <summary>
        /// Internal OnYZoomPropertyChanged
        /// </summary>
        /// <param name="e"></param>
        private void OnYZoomPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            OnZoomChanged();
            RefreshPropertyChangeSubscriptions(e);
        }

        #endregion Dependency Properties

        /// <summary>
        /// Event fired when the ZoomCanvas dependent properties are changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void RefreshPropertyChangeSubscriptions(DependencyPropertyChangedEventArgs e)
        {
            Zoom oldItem = e.OldValue as Zoom;
            if (oldItem != null)
            {
                // Unsubscribing stops a replaced Zoom from updating this control.
                oldItem.PropertyChanged -= Zoom_PropertyChanged;
            }

            Zoom nextItem = e.NewValue as Zoom;
            if (nextItem != null)
            {
                nextItem.PropertyChanged += Zoom_PropertyChanged;
            }
        }

        private static bool TransformationsAreEqual(TransformGroup tg1, TransformGroup tg2)
        {
            // Child pairs count as equal when either their translate or their scale values match;
            // children of any other transform type compare unequal.
            if (tg1 == null || tg2 == null)
            {
                return false;
            }

            TransformCollection c1 = tg1.Children;
            TransformCollection c2 = tg2.Children;

            if (c1.Count != c2.Count)
            {
                return false;
            }

            for (int n = 0; n < c1.Count; n++)
            {
                TranslateTransform t1 = c1[n] as TranslateTransform;
                TranslateTransform t2 = c2[n] as TranslateTransform;

                ScaleTransform s1 = c1[n] as ScaleTransform;
                ScaleTransform s2 = c2[n] as ScaleTransform;

                bool translateTransformsEqual = TransformationsAreEqual(t1, t2);
                bool scaleTransformsEqual = TransformationsAreEqual(s1, s2);

                if (!translateTransformsEqual && !scaleTransformsEqual)
                {
                    return false;
                }
            }

            return true;
        }

        private static bool TransformationsAreEqual(TranslateTransform t1, TranslateTransform t2)
        {
            if (t1 == null || t2 == null)
            {
                // A null side, such as the unset field on first use, counts as changed.
                return false; //just compare to the other
            }

            // Exact floating-point comparison, so any difference counts as a change.
            return (t1.X == t2.X && t1.Y == t2.Y);
        }

        private static bool TransformationsAreEqual(ScaleTransform t1, ScaleTransform t2)
        {
            if (t1 == null || t2 == null)
            {
                return false; //just compare to the other
            }

            return (t1.ScaleX == t2.ScaleX && t1.ScaleY == t2.ScaleY &&
                t1.CenterX == t2.CenterX && t1.CenterY == t2.CenterY);
        }

        /// <summary>
        /// Leverages the template's FindName method to retrieve the named object.
        /// </summary>
        /// <typeparam name="T">The difference object type.</typeparam>
        /// <param name="name">The name of the child to retrieve.</param>
        /// <returns>Any child element of the given type.</returns>
        protected T FindTemplateChild<T>(string name) where T : DependencyObject
        {
            // Returns null when no element of type T has that name.
            T child = GetTemplateChild(name) as T;

            if (child == null)
            {
                PrintToOutput.ShowDebugNotice(name, typeof(T).Name);
            }

            return child;
        }
    }
}
