using Dalravia.CodeGen;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Dalravia.Charts
{
  /// <summary>
  /// Axis label plotted at AxisValue. Its text falls back from Text to FormattedValue to AxisValue,
  /// it sizes itself around its border, and it can switch on collision hiding of other axis labels.
  /// </summary>
  [DependencyPropertyDecl("AxisValue", "IComparable", null,
    "Gets or sets the value on the axis against which the label is plotted.")]
  [DependencyPropertyDecl("Orientation", "Orientation", System.Windows.Controls.Orientation.Horizontal,
    "Gets or sets the orientation of the label. This setting determines the layout of the label.")]
  [DependencyPropertyDecl("HideCollidingAxisLabels", "bool", false,
    "Gets or sets whether axis labels that would collide with this label should be hidden.")]
  [InheritsPropertyChangedMember]
  public class AdditionalLabel : AxisLabel, INotifyPropertyChanged
  {
    /// <summary>
    /// Added once on each side of the text, so 40-pixel-wide text becomes 42 before the border
    /// thickness is added.
    /// </summary>
    private const double _additionalLabelPadding = 1d;

    /// <summary>
    /// When RecalculateDimensions() is called, public AdditionalLabel
    /// increases the dimensions by 1 pixel to influence the edge stretching
    /// to show the border.
    /// </summary>
    public override double DesiredPadding
    {
      get
      {
        return _additionalLabelPadding;
      }
    }

    /// <summary>
    /// Gets or sets whether or not the AdditionalLabel will be InvalidateForced
    /// the full invalidate state.
    /// </summary>
    public bool ForceFullInvalidation { get; set; }

    /// <summary>
    /// Gets or sets whether or not the AdditionalLabel is in edit mode.
    /// </summary>
    public bool IsInEditMode { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="AdditionalLabel"/> class.
    /// </summary>
    public AdditionalLabel()
    {
      // Points the default style at this type, so the theme's AdditionalLabel style applies rather
      // than the base AxisLabel one.
      this.DefaultStyleKey = typeof(AdditionalLabel);
    }

    /// <summary>
    /// Updates ActualText.
    /// </summary>
    protected override void RefreshActualText()
    {
      // Priority 1: Text           
      if (ReadLocalValue(TextProperty) != DependencyProperty.UnsetValue)
        ActualText = Text;

      // Priority 2: FormattedValue     
      else if (ReadLocalValue(FormattedValueProperty) != DependencyProperty.UnsetValue)
        ActualText = FormattedValue;
      else
      {
        // Priority 3: AxisValue
        if (AxisValue != null)
          ActualText = AxisValue.ToString();
      }
    }


    /// <summary>
    /// Recomputes the size only once both LayoutRoot and TextLabel exist. The TextStyle is applied
    /// first so the measurements reflect it.
    /// </summary>
    protected override void RecalculateDimensions()
    {
      if (LayoutRoot != null && TextLabel != null)
      {
        TextLabel.Style = TextStyle;

        if (TextBorder != null)
        {
          // An unbounded measure gives the border's natural size, whatever space the label
          // currently has.
          TextBorder.Measure(new Size(double.MaxValue, double.MaxValue));
          var textWidth = TextBorder.DesiredSize.Width;
          var textHeight = TextBorder.DesiredSize.Height;

          // A horizontal label aligned Left or Right gets twice the text width and no padding.
          // With 40-pixel text that gives 80, while Center, Stretch or Vertical gives 40 + 2 = 42.
          if (Orientation == Orientation.Horizontal
               && HorizontalAlignment != HorizontalAlignment.Center
               && HorizontalAlignment != HorizontalAlignment.Stretch)
          {
            CalculatedWidth = 2 * textWidth;
          }
          else
          {
            CalculatedWidth = textWidth + (2 * DesiredPadding);
          }

          // Same rule for height, applied only to vertical labels. A horizontal label always gets
          // padded height, for example 16 + 2 = 18.
          if (Orientation == Orientation.Vertical
            && VerticalAlignment != VerticalAlignment.Center
            && VerticalAlignment != VerticalAlignment.Stretch)
          {
            CalculatedHeight = 2 * textHeight;
          }
          else
          {
            CalculatedHeight = textHeight + (2 * DesiredPadding);
          }

          // Border thickness is added on top of the measured size. A 1-pixel border turns 42 into
          // 44.
          CalculatedWidth += TextBorder.BorderThickness.Left + TextBorder.BorderThickness.Right;
          CalculatedHeight += TextBorder.BorderThickness.Top + TextBorder.BorderThickness.Bottom;
        }
        else
        {
          //ensure the label is sized for the new text - for all alignments.
          UpdateMeasurements();
          
          // Without a TextBorder, the larger of the control's desired size and the text's actual
          // size is used after remeasuring, for every alignment.
          this.CalculatedWidth= Math.Max(this.DesiredSize.Width, TextLabel.ActualWidth);
          this.CalculatedHeight = Math.Max(this.DesiredSize.Height, TextLabel.ActualHeight);
        }
      }
    }

    /// <summary>       
    /// Gets or sets the value on the axis against which the label is plotted.       
    /// <para>Type: <see cref="IComparable"/></para>       
    /// <para>DefaultValue: null</para>     
    /// </summary>
    public IComparable AxisValue
    {
      get { return (IComparable)GetValue(AxisValueProperty); }
      set { SetValue(AxisValueProperty, value); }
    }

    /// <summary>
    /// Runs the instance handler first, then raises PropertyChanged, so INotifyPropertyChanged
    /// listeners also see dependency property changes.
    /// </summary>
    private static void OnAxisValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((d as AdditionalLabel)).OnAxisValuePropertyChanged(e);
      (d as AdditionalLabel).OnPropertyChanged("AxisValue");
    }

    private void OnAxisValuePropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      InvalidateInternal();
    }

    #region Orientation Property

    /// <summary>       
    /// Gets or sets the orientation of the label. This setting determines the layout of the label       
    /// <para>Type: <see cref="Orientation"/></para>       
    /// <para>DefaultValue: System.Windows.Controls.Orientation.Horizontal</para>     
    /// </summary>
    public Orientation Orientation
    {
      get { return (Orientation)GetValue(OrientationProperty); }
      set { SetValue(OrientationProperty, value); }
    }

    private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((d as AdditionalLabel)).OnOrientationPropertyChanged(e);
      (d as AdditionalLabel).OnPropertyChanged("Orientation");
    }

    private void OnOrientationPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
    }

    #endregion

    #region HideCollidingAxisLabels Property

    /// <summary>       
    /// Gets or sets whether axis labels that would collide with this label should be hidden       
    /// <para>Type: <see cref="bool"/></para>       
    /// <para>DefaultValue: false</para>     
    /// </summary>
    public bool HideCollidingAxisLabels
    {
      get { return Convert.ToBoolean(GetValue(HideCollidingAxisLabelsProperty)); }
      set { SetValue(HideCollidingAxisLabelsProperty, value); }
    }

    private static void OnHideCollidingAxisLabelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((d as AdditionalLabel)).OnHideCollidingAxisLabelsPropertyChanged(e);
      (d as AdditionalLabel).OnPropertyChanged("HideCollidingAxisLabels");
    }

    private void OnHideCollidingAxisLabelsPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      // CheckForCollision follows this property: true switches collision checking on, false
      // switches it off.
      CheckForCollision = HideCollidingAxisLabels;
    }

    #endregion
    /// <summary>
    /// Defaults are null, Horizontal and false. Every change goes through the static callbacks
    /// above, which also raise PropertyChanged.
    /// </summary>
    public static readonly DependencyProperty AxisValueProperty = DependencyProperty.Register("AxisValue", typeof(IComparable), typeof(AdditionalLabel), new PropertyMetadata(null, new PropertyChangedCallback(OnAxisValuePropertyChanged)));
    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AdditionalLabel), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(OnOrientationPropertyChanged)));
    public static readonly DependencyProperty HideCollidingAxisLabelsProperty = DependencyProperty.Register("HideCollidingAxisLabels", typeof(bool), typeof(AdditionalLabel), new PropertyMetadata(false, new PropertyChangedCallback(OnHideCollidingAxisLabelsPropertyChanged)));
  }
}
