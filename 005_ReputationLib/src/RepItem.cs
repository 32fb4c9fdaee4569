/*
 * Holds one scraped reputation reading for a user and category, and raises PropertyChanged from
 * every settable property so bound views refresh. CategoryColor is not stored; it is derived from
 * Category through the shared Globals.CategoryColors table. The two Clone methods copy the five
 * stored fields, either into a new item or into one the caller passes.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace ReputationLib
{
    public class RepItem : INotifyPropertyChanged
    {
        #region notify property changed
        protected void OnPropertyChanged(string name)
        {
            // Copying the event to a local keeps the null check and the call on the same delegate
            // if a handler unsubscribes between them.
            PropertyChangedEventHandler handler = PropertyChanged;
            if ( handler != null )
            {
                handler(this,new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region properties
        private const int MAX_CPID_LENGTH = 12;

        public int ChangeValue
        {
            get { return m_changeValue; }
            set { m_changeValue = value; OnPropertyChanged("ChangeValue");  }
        }

        public int Value
        {
            get { return m_value; }
            set { m_value = value; OnPropertyChanged("Value"); }
        }

        public DateTime TimeScraped
        {
            get { return m_timeScraped; }
            set { m_timeScraped = value; OnPropertyChanged("TimeScraped"); }
        }

        public RepCategory Category
        {
            get { return m_category; }
            set { m_category = value; OnPropertyChanged("Category"); }
        }

        public int CPUserID
        {
            get { return m_cpUserID; }
            set { m_cpUserID = value; OnPropertyChanged("CPUserID"); }
        }

        /// <summary>
        /// The brush is looked up on each read. An item whose Category is Unknown, as the
        /// constructor sets it, throws KeyNotFoundException because the color table has no Unknown
        /// entry.
        /// </summary>
        public SolidColorBrush CategoryColor
        {
            get 
            {
                return Globals.CategoryColors[Category];
            }
        }

        private int m_value, m_cpUserID, m_changeValue;
        private DateTime m_timeScraped;
        private RepCategory m_category;

        #endregion

        #region constructor
        public RepItem()
        {
            Value = 0;
            ChangeValue = 0;
            TimeScraped = new DateTime( 0 );
            Category = RepCategory.Unknown;
            CPUserID = -1;
        }
        #endregion

        #region Clone
        public RepItem Clone ()
        {
            return new RepItem()
            {
                Category = this.Category,
                CPUserID = this.CPUserID,
                ChangeValue = this.ChangeValue,
                TimeScraped = this.TimeScraped,
                Value = this.Value
            };
        }

        /// <summary>
        /// Overwrites the given item's fields, raising its PropertyChanged for each one, and
        /// returns that same item; a null item throws.
        /// </summary>
        public RepItem Clone (RepItem item)
        {
            item.Category = this.Category;
            item.CPUserID = this.CPUserID;
            item.ChangeValue = this.ChangeValue;
            item.TimeScraped = this.TimeScraped;
            item.Value = this.Value;

            return item;
        }
        #endregion
    }
}
