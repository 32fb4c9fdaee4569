/*
 * Represents one Bluetooth combo box entry as an icon and a text, raising PropertyChanged when
 * either changes. Icon and text are never null: the constructors reject null, and the setters
 * ignore it or replace it with a shared standby image. Equality and hashing use only the text.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Seldanor.View.GUI.ViewModels
{
    public sealed class BluetoothComboboxItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private const string standbyUri = "pack://application:,,,/resources/ico_bth_standby.png";

        /// <summary>
        /// Shared by every item as the default icon.
        /// </summary>
        private static readonly BitmapImage blank =
            new BitmapImage(new Uri(standbyUri, UriKind.RelativeOrAbsolute));

        private BitmapImage icon;
        private string text;

        public BitmapImage Icon
        {
            get
            {
                return icon;
            }

            set
            {
                // A null value means reset to the standby image; if the icon already is that
                // image, no event is raised.
                if (value == null && icon.Equals(blank))
                    return;

                icon = value ?? blank;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                // Null is ignored rather than stored, so text stays non-null for Equals,
                // GetHashCode and ToString.
                if (value == null || value.Equals(text))
                    return;

                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public BluetoothComboboxItem(string text)
        {
            Construct(blank, text);
        }

        public BluetoothComboboxItem(BitmapImage icon, string text)
        {
            Construct(icon, text);
        }

        private void Construct(BitmapImage icon, string text)
        {
            if (icon == null)
                throw new ArgumentNullException(nameof(icon));

            if (text == null)
                throw new ArgumentNullException(nameof(text));

            this.icon = icon;
            this.text = text;
        }

        #region overrides

        public override bool Equals(object other)
        {
            if (other == null)
                return false;

            if (this == other)
                return true;

            if (other.GetType() != GetType())
                return false;

            return Equals((BluetoothComboboxItem)other);
        }

        private bool Equals(BluetoothComboboxItem other)
        {
            // Two items with the same text are equal even if their icons differ; GetHashCode
            // matches this by hashing the text alone.
            return text.Equals(other.Text);
        }

        public override int GetHashCode()
        {
            return Text.GetHashCode();
        }

        public override string ToString()
        {
            return text;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate first so a handler removed between the check and the call cannot
            // cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion overrides
    }
}
