/*
 * Text, FormattedValue and TextStyle share one change callback. It recomputes ActualText and the
 * label's size, then raises INotifyPropertyChanged under the changed property's name.
 * OnApplyTemplate looks up the template parts and runs the same recomputation, so a style given
 * before the template existed is applied to TextLabel at that point. The size comes from measuring
 * the control with unlimited room and adding DesiredPadding on both sides, which subclasses can
 * raise.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Dalravia.Charts
{
    /// <summary>
    /// A label beside an axis. It shows ActualText (Text when set, else FormattedValue) in the
    /// template's TextBorder/TextLabel and works out the size it needs (CalculatedWidth and
    /// CalculatedHeight) whenever its text or style changes.
    /// </summary>
    [TemplatePart(Name = "LayoutRoot", Type = typeof(Panel))]
    [TemplatePart(Name = "TextBorder", Type = typeof(Border))]
    [TemplatePart(Name = "TextLabel", Type = typeof(TextBlock))]
    public class AxisLabel : Control, INotifyPropertyChanged
    {
        public AxisLabel()
        {
            // Makes the control pick up its default style, and with it its template, by the
            // AxisLabel type.
            DefaultStyleKey = typeof(AxisLabel);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text",
            typeof(string), typeof(AxisLabel), new PropertyMetadata(null, OnTextPropertyChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The axis value as formatted by the axis' LabelFormatString.
        /// </summary>
        public static readonly DependencyProperty FormattedValueProperty = DependencyProperty.Register("FormattedValue",
            typeof(string), typeof(AxisLabel), new PropertyMetadata(null, OnTextPropertyChanged));

        public string FormattedValue
        {
            get { return (string)GetValue(FormattedValueProperty); }
            set { SetValue(FormattedValueProperty, value); }
        }

        /// <summary>
        /// ActualText has no change callback, so setting it does not start another recalculation.
        /// </summary>
        public static readonly DependencyProperty ActualTextProperty = DependencyProperty.Register("ActualText",
            typeof(string), typeof(AxisLabel), new PropertyMetadata(null));

        public string ActualText
        {
            get { return (string)GetValue(ActualTextProperty); }
            set { SetValue(ActualTextProperty, value); }
        }

        public static readonly DependencyProperty TextStyleProperty = DependencyProperty.Register("TextStyle",
            typeof(Style), typeof(AxisLabel), new PropertyMetadata(null, OnTextPropertyChanged));

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var label = (AxisLabel)d;
            label.InvalidateInternal();
            // The event carries the dependency property's registered name, for example
            // "FormattedValue".
            label.OnPropertyChanged(e.Property.Name);
        }

        /// <summary>
        /// Room added around the text on each side.
        /// </summary>
        public virtual double DesiredPadding
        {
            get { return 0.0; }
        }

        public double CalculatedWidth { get; protected set; }

        public double CalculatedHeight { get; protected set; }

        /// <summary>
        /// Whether the axis panel moves this label out of the way of colliding ones.
        /// </summary>
        public bool CheckForCollision
        {
            get { return AxisPanel.GetCheckForCollision(this); }
            set { AxisPanel.SetCheckForCollision(this, value); }
        }

        protected Panel LayoutRoot { get; private set; }

        protected Border TextBorder { get; private set; }

        protected TextBlock TextLabel { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Parts are fetched with as, so a template lacking one leaves that property null;
            // RecalculateDimensions checks TextLabel before using it.
            LayoutRoot = GetTemplateChild("LayoutRoot") as Panel;
            TextBorder = GetTemplateChild("TextBorder") as Border;
            TextLabel = GetTemplateChild("TextLabel") as TextBlock;
            InvalidateInternal();
        }

        protected void InvalidateInternal()
        {
            RefreshActualText();
            RecalculateDimensions();
        }

        protected virtual void RefreshActualText()
        {
            // Text wins whenever it is not null, even as an empty string; only a null Text falls
            // back to FormattedValue.
            ActualText = Text ?? FormattedValue;
        }

        protected virtual void RecalculateDimensions()
        {
            // Without a TextStyle, TextLabel keeps whatever style it had; the style is applied
            // before measuring so the size reflects it.
            if (TextLabel != null && TextStyle != null)
            {
                TextLabel.Style = TextStyle;
            }
            UpdateMeasurements();
            // For example, a desired size of 40 by 12 with the default padding of 0 gives 40 by
            // 12, while a subclass padding of 3 gives 46 by 18.
            CalculatedWidth = DesiredSize.Width + 2 * DesiredPadding;
            CalculatedHeight = DesiredSize.Height + 2 * DesiredPadding;
        }

        protected void UpdateMeasurements()
        {
            // Infinite room makes DesiredSize the label's natural size instead of one limited by
            // its current slot.
            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
