using System.Windows;
using System.Windows.Controls;
using Seldanor.View.GUI.ViewModels;

namespace Seldanor.View.GUI.Views.MeasurementView
{
    /// <summary>
    /// One session's content. The tab control shares one view between its tabs, so the view hands
    /// itself from the session it leaves to the session it shows.
    /// </summary>
    public partial class SessionView : UserControl
    {
        public SessionView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is SessionViewModel oldSession && oldSession.View == this)
            {
                UnregisterViewEvent(oldSession);
                oldSession.View = null;
            }

            if (e.NewValue is SessionViewModel newSession)
            {
                newSession.View = this;
                newSession.SelectAllMeasurements += measurementViewPanel.SelectAll;
            }
        }

        public void UnregisterViewEvent(SessionViewModel sessionViewModel)
        {
            sessionViewModel.SelectAllMeasurements -= measurementViewPanel.SelectAll;
        }
    }
}
