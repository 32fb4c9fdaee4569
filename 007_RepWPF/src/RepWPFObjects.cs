/*
 * Holds the data objects behind the charts. DBItemBase and Expense raise PropertyChanged from
 * their setters so bound views refresh. DBSeriesDataItem is a named decimal value, built directly
 * or read from an XML element with Value and Name children. Expenses is an observable list of such
 * items under fixed names, and RepChartCollection owns the four chart objects, finds one by title
 * or name and switches which one is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.ComponentModel;
using Dalravia.Charts;
using ReputationLib;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace RepWPF
{
   public class DBItemBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the event to a local means a handler removed between the null check and the
            // call cannot make the call hit null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

   public class DBSeriesDataItem : DBItemBase
   {
       protected decimal m_value;
       protected string m_name;
       protected DateTime m_metricDate;
       protected bool m_fabricatedData;

       public decimal Value
       {
           get => m_value;
           set
           {
               m_value = value;
               OnPropertyChanged("Value");
           }
       } // end prop Value

       public string Name
       {
           get => m_name;
           set
           {
               m_name = value;
               OnPropertyChanged("Name");
           }
       } // end prop Name

       /// <summary>
       /// The getter always returns a new, empty SeriesData element and does not write out this
       /// item's values; only the setter reads anything.
       /// </summary>
       public XElement XElement
       {
           get
           {
               return new XElement("SeriesData");
           }
           set
           {
               if (value != null)
               {
                   string valueText = ExtendedXElement.GetValue(value, "Value", "");
                   // A missing, empty or unparsable Value leaves the current value, zero for a new
                   // item; "12.5" becomes 12.5.
                   if (!string.IsNullOrEmpty(valueText))
                   {
                       decimal output;
                       if (decimal.TryParse(valueText, out output))
                           this.Value = output;
                   }

                   // Name falls back to "UNK" when absent and is trimmed, so " Food " is stored as
                   // "Food".
                   this.Name = ExtendedXElement.GetValue(value, "Name", "UNK").Trim();
               }
           }
       }

       /// <summary>
       /// Plain field with no change notification, unlike Value and Name.
       /// </summary>
       public bool IsFabricatedData
       {
           get => m_fabricatedData;
           set => m_fabricatedData = value;
       }

       public DBSeriesDataItem(XElement element)
        {
            XElement = element;
        }

        public DBSeriesDataItem(string name, decimal value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Name-only items are flagged as fabricated and keep a Value of zero.
        /// </summary>
        public DBSeriesDataItem(string name)
        {
            Name = name;
            IsFabricatedData = true;
        }
    } // end class DBSeriesDataItem

    public class Expense : INotifyPropertyChanged
    {
        string m_name;
        double m_value;
        double m_goal;
       
        public string Name
        {
            get => m_name;
            set
            {
                m_name = value;
                OnPropertyChanged("Name");
            }
        }

        public double Value
        {
            get => m_value;
            set
            {
                m_value = value;
                OnPropertyChanged("Value");
            }
        }

        public double Goal
        {
            get => m_goal;
            set
            {
                m_goal = value;
                OnPropertyChanged("Goal");
            }
        }

        public Expense(string name, double value)
        {
            this.Name = name;
            this.Value = value;
            // Every expense starts with the same fixed goal of 35.
            this.Goal = 35;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public class Expenses : ObservableCollection<DBSeriesDataItem>
    {       

        public Expenses()
        {
            MakeExpense("Food", 50.0m);
            MakeExpense("Rent", 173.0m);
            MakeExpense("Car", 150.50m);
            MakeExpense("Water", 23.0m);
            MakeExpense("Phone", 46.0m);
        }

        /// <summary>
        /// Names are assigned by position and at most five are made: {10, 20} gives Food 10 and
        /// Rent 20, while a sixth entry is ignored.
        /// </summary>
        public Expenses(decimal [] values)
        {
            if (values.Length >= 1) MakeExpense("Food", values[0]);
            if (values.Length >= 2) MakeExpense("Rent", values[1]);
            if (values.Length >= 3) MakeExpense("Car", values[2]);
            if (values.Length >= 4) MakeExpense("Water", values[3]);
            if (values.Length >= 5) MakeExpense("Phone", values[4]);
        }

        private void MakeExpense(string name, decimal value)
        {
            this.Add(new DBSeriesDataItem(name, value));
        }

        /// <summary>
        /// Starting from zero means an empty list, or one holding only negative values, returns 0;
        /// the default set returns 173 (Rent).
        /// </summary>
        public decimal GetMaxValue()
        {
            decimal max = 0;
            foreach (var d in this)
                max = Math.Max(max, d.Value);
            return max;
        }
    } // end expenses   

    public class RepChartCollection : List<RepChart2>
    {
        /// <summary>
        /// Each chart is created once here with its title, and the order below is the order of
        /// iteration.
        /// </summary>
        public RepChartCollection()
        {
            Add(new ChartDailyChanges("Accumulated By Day"));
            Add(new ChartCurrentTrack("Current Track"));
            Add(new ChartOverall("Overall Breakdown"));
            Add(new ChartAccumulated("Accumulated Since"));
        }

        public RepChart2 GetChartByName(ChartNames name)
        {
            // Matches the chart control's Name against the enum member's text; gives null when
            // nothing matches.
            return this.Where(item => item.ChartObj.Name == name.ToString()).FirstOrDefault();
        }

        public RepChart2 GetChartByTitle(string title)
        {
            // Exact, case-sensitive match on TitlePrefix; null when no chart has that title.
            return this.Where(item => item.TitlePrefix == title).FirstOrDefault();
        }

        /// <summary>
        /// Hidden, not Collapsed, so the charts that are not shown still keep their layout space.
        /// </summary>
        public void ShowChart(string name)
        {
            foreach (var item in this)
                item.ChartObj.Visibility =  item.ChartObj.Name == name ? Visibility.Visible : Visibility.Hidden;
        }
    }
} // end namespace
