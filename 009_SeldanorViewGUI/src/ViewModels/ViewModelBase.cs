/*
 * Base class that gives view models a PropertyChanged event and a protected helper raising it for
 * a named property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Seldanor.View.GUI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
        {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
