/*
 * Holds rows of period name, earned points and projected points as strings; each setter raises
 * PropertyChanged, and the rows sit in an observable collection, so bound WPF views refresh when a
 * row's text changes or rows are added or removed.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace RepWPF
{
    public class EarnedPointsItem : INotifyPropertyChanged
    {
        private string m_periodName = "";
        private string m_pointsValue = "";
        private string m_pointsProjected = "";

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = PropertyChanged;
            if(handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public string PeriodName
        {
            get { return m_periodName; }
            // The event is raised on every assignment, even when the value is unchanged.
            set { m_periodName = value; OnPropertyChanged("PeriodName"); }
        }
        public string PointsValue
        {
            get { return m_pointsValue; }
            set { m_pointsValue = value; OnPropertyChanged("PointsValue"); }
        }
        public string PointsProjected
        {
            get { return m_pointsProjected; }
            set { m_pointsProjected = value; OnPropertyChanged("PointsProjected"); }
        }
    }

    /// <summary>
    /// An empty subclass that gives the generic collection a non-generic type name.
    /// </summary>
    public class EarnedPointsCollection : ObservableCollection<EarnedPointsItem>
    {
    }
}
