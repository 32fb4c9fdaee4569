/*
 * Shows one device as an icon, a name and a test text. Each of its three dependency properties has
 * a change callback. The callback copies the new value straight into a named element from the
 * markup. Bindings or setters therefore update the display at once, without the markup binding to
 * these properties itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Seldanor.View.GUI.Views.ConnectedSystems
{
    public partial class ConnectionIndicatorControl : UserControl
    {
        /// <summary>
        /// Only BaseUnit and Detector have explicit values. Online follows as 2 and None as 3.
        /// </summary>
        public enum DeviceTypeEnum
        {
            BaseUnit = 0,
            Detector = 1,
            Online,
            None
        }

        /// <summary>
        /// The default is null, so the image callback runs only once a non-null value is first set.
        /// </summary>
        public static readonly DependencyProperty DeviceImageProperty =DependencyProperty.Register("DeviceImage", typeof(BitmapImage), typeof(ConnectionIndicatorControl), new PropertyMetadata(null, DeviceImagePropertyChanged));

        public BitmapImage DeviceImage
        {
            get { return (BitmapImage)GetValue(DeviceImageProperty); }
            set { SetValue(DeviceImageProperty, value); }
        }

        public static readonly DependencyProperty DeviceNameProperty = DependencyProperty.Register("DeviceName", typeof(string), typeof(ConnectionIndicatorControl), new PropertyMetadata(null, DeviceNamePropertyChanged));

        public string DeviceName
        {
            get { return (string)GetValue(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }

        public static readonly DependencyProperty TestIndicatorProperty = DependencyProperty.Register("TestIndicator", typeof(string), typeof(ConnectionIndicatorControl), new PropertyMetadata(null, TestIndicatorPropertyChanged));

        public string TestIndicator
        {
            get { return (string)GetValue(TestIndicatorProperty); }
            set { SetValue(TestIndicatorProperty, value); }
        }

        public ConnectionIndicatorControl()
        {
            InitializeComponent();
        }

        private static void DeviceImagePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so it must recover the instance. Any other sender
            // is ignored.
            var control = source as ConnectionIndicatorControl;
            if (control == null) return;

            // A value that is not a BitmapImage clears the icon, because the "as" cast gives null.
            control.iconDevice.Source = e.NewValue as BitmapImage;
        }

        private static void DeviceNamePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = source as ConnectionIndicatorControl;
            if (control == null) return;

            // A null name empties the text element.
            control.textDevice.Text = (string)e.NewValue;
        }

        private static void TestIndicatorPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = source as ConnectionIndicatorControl;
            if (control == null) return;

            control.testIndicator.Text = (string)e.NewValue;
        }
    }
}
