/*
 * Holds one entry of a checkable category list: a display name, a checked flag that starts true,
 * and the RepCategory it stands for. Each setter stores the value and then raises PropertyChanged
 * with the property's name, even when the value is unchanged, so bound controls refresh.
 */
using System.ComponentModel;
using ReputationLib;

namespace RepWPF
{
    public class CLBCategoryItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null handler to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        private string m_name = "";
        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                this.OnPropertyChanged("Name");
            }
        }

        private bool m_isChecked = true;
        public bool IsChecked
        {
            get { return m_isChecked; }
            set
            {
                m_isChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        private RepCategory m_enumValue;
        public RepCategory EnumValue 
        {
            get { return m_enumValue; }
            set
            {
                
                m_enumValue = value;
                this.OnPropertyChanged("EnumValue");
            }
        }

      
      
    }
}
