using System.ComponentModel;

namespace Dalravia.Charts
{
    /// <summary>
    /// Zoom of one axis: Scale 1 and Offset 0 show the whole actual range. ZoomCanvas listens to the
    /// "Scale" and "Offset" changes.
    /// </summary>
    public class Zoom : INotifyPropertyChanged
    {
        private double _scale = 1.0;
        private double _offset;

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; OnPropertyChanged("Scale"); }
        }

        public double Offset
        {
            get { return _offset; }
            set { _offset = value; OnPropertyChanged("Offset"); }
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
