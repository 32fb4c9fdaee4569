/*
 * Maps each reputation category except Unknown to a fixed WPF brush. Globals keeps one shared
 * instance, and RepItem.CategoryColor reads it.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace ReputationLib
{
    public class ColorDictionary : Dictionary<RepCategory, SolidColorBrush>
    {
        public ColorDictionary() : base()
        {
            // Add throws on a duplicate key, so each category can appear only once.
            Add(RepCategory.Author, Brushes.DarkRed);
            Add(RepCategory.Authority, Brushes.DarkGreen);
            Add(RepCategory.Debator, Brushes.Magenta);
            Add(RepCategory.Editor, Brushes.Goldenrod);
            Add(RepCategory.Enquirer, Brushes.Purple);
            Add(RepCategory.Organiser, Brushes.Olive);
            Add(RepCategory.Participant, Brushes.LightSteelBlue);
            Add(RepCategory.Total, Brushes.Orange);
        }
    }

}
