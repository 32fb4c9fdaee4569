/*
 * Shows an Excel connect button whose icon, label and tooltip follow the Connected dependency
 * property. Any change to Connected runs a callback that redraws the button's state. A click
 * executes the bound command only while disconnected. After that, the button re-reads Connected to
 * refresh its display.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Seldanor.View.Language;

namespace Seldanor.View.GUI.Views.Excel
{
    public partial class ExcelConnectButton : UserControl
    {
        /// <summary>
        /// The command is supplied from outside, usually by binding. While it is null, clicks do
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ExcelConnectButton), new PropertyMetadata(null));

        /// <summary>
        /// The default is false. Because the callback fires only on change, the constructor draws
        /// the initial state itself.
        /// </summary>
        public static readonly DependencyProperty ConnectedProperty =
            DependencyProperty.Register("Connected", typeof(bool), typeof(ExcelConnectButton), new PropertyMetadata(false, ConnectedChangedCallback));
        
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool Connected
        {
            get { return (bool) GetValue(ConnectedProperty); }
            set { SetValue(ConnectedProperty, value);  }
        }


        public ExcelConnectButton()
        {
            InitializeComponent();
            // When this runs, Connected is normally still at its false default, so the button
            // first shows the disconnected state.
            SetButtonState();
        }
        
        private void SetButtonState()
        {
            // The two images are exclusive: exactly one is visible for either value.
            _imageConnected.Visibility = Connected ? Visibility.Visible : Visibility.Collapsed;
            _imageDisconected.Visibility = Connected ? Visibility.Collapsed : Visibility.Visible;

            if (Connected)
            {
                textForButton.Text = Strings.ExcelConnectButton_ExcelConnected;
                ToolTip = Strings.ExcelConnectButton_ExcelConnected_Tip;
            }
            else
            {
                textForButton.Text = Strings.ExcelConnectButton_ExcelConnect;
                ToolTip = Strings.ExcelConnectButton_ExcelNotConnected_Tip;
            }
        }

        private static void ConnectedChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var excelConnectButton = obj as ExcelConnectButton;
            if (excelConnectButton == null) return;

            excelConnectButton.SetButtonState();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicks while connected are ignored, so the command never runs twice for an existing
            // connection.
            if (Command != null && !Connected)
            {
                    // The command always receives an empty string as its parameter.
                    Command.Execute("");
                    SetButtonState();
            }
        }
    }
}
