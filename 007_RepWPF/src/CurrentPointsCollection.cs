/*
 * Observable list of current-points entries, so a bound list view updates on changes.
 */
using System.Collections.ObjectModel;

namespace RepWPF
{
    public class CurrentPointsCollection: ObservableCollection<CurrentPointsItem>
    {
        public CurrentPointsCollection()
            : base()
        {
        }
    }
}
