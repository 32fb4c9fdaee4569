/*
 * Observable list of category checkbox entries; bound controls see adds and removes.
 */
using System.Collections.ObjectModel;

namespace RepWPF
{
   public class CLBCategoryList : ObservableCollection<CLBCategoryItem>
    {
       public CLBCategoryList()
           : base()
       {
       }
    }
}
