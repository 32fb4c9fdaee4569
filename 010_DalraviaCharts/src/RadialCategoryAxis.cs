using System;
using System.Collections.Generic;
using Dalravia.Charts.Primitives;
using System.Windows;
using System.ComponentModel;
using Dalravia.CodeGen;

namespace Dalravia.Charts
{
    /// <summary>
    /// Represents an axis categories, e.g. strings or ints, displayed around a radial 
    /// </summary>
    [InheritsPropertyChangedMember]
    [DependencyPropertyDecl("SortOrder", "SortOrder", SortOrder.Unspecified, "Gets or sets the sort order of the category labels.")]
    public class RadialCategoryAxis : RadialAxisBase<IComparable>, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="RadialCategoryAxis.SortOrder"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SortOrderProperty =
            DependencyProperty.Register(
                "SortOrder",
                typeof(SortOrder),
                typeof(RadialCategoryAxis),
                new PropertyMetadata(SortOrder.Unspecified, OnSortOrderPropertyChanged));

        /// <summary>
        /// Gets or sets a collection of categories which are displayed evenly across the axis.
        /// </summary>
        public SortableObservableCollection<IComparable> Categories
        { 
            get
            {
                // Before a range exists, an empty collection is returned; items added to it are
                // not kept by the axis.
                if (ActualCategoryRange == null)
                {
                    return new SortableObservableCollection<IComparable>();
                }
                return ActualCategoryRange.Categories;
            }
            set
            {
                // Setting categories creates a CategoryRange on demand so the cast below has a
                // range to work on.
                if (Range == null)
                {
                    Range = new CategoryRange();
                }

                ((CategoryRange)Range).Categories = value;
            }
        }

        internal CategoryRange ActualCategoryRange
        {
            get { return (CategoryRange)ActualRange; }
        }

        /// <summary>
        /// Creates a new instance of <see cref="RadialCategoryAxis"/>.
        /// </summary>
        public RadialCategoryAxis()
        {
            DefaultStyleKey = typeof(RadialCategoryAxis);
        }

        /// <summary>
        /// Creates a <see cref="CategoryRange"/> to be used as the axis range.
        /// </summary>
        /// <returns>a new CategoryRange</returns>
        public override IRange CreateRange()
        {
            return new CategoryRange();
        }

        /// <summary>
        /// Gets the angle, in degrees, at which the given category is displayed.
        /// </summary>
        /// <returns>The angle of the category.</returns>
        public override double GetDataValueAsAngle(IComparable dataValue)
        {
            // Spacing by Count, not Count - 1, keeps the last category from landing on top of the
            // first: with 4 categories the angles are 0, 90, 180 and 270. An empty list divides by
            // 1 so there is no division by zero.
            double divisor = Categories.Count < 1 ? 1 : Categories.Count;
            // A value that is not in the list gives IndexOf of -1, so it maps to a negative angle;
            // with 4 categories that is -90.
            double ratio = Categories.IndexOf(dataValue) / divisor;
            return 360 * ratio;
        }

        public override double GetDataValueAsRatio(IComparable dataValue)
        {
            // Unlike the angle, the ratio divides by Count - 1 so the first category is 0 and the
            // last is 1: with 5 categories the ratios are 0, 0.25, 0.5, 0.75 and 1. A single
            // category divides by 1, so its ratio is 0.
            double divisor = Categories.Count < 2 ? 1 : Categories.Count - 1;
            return Categories.IndexOf(dataValue) / divisor;
        }

        /// <summary>
        /// Gets the major tick values.
        /// </summary>
        /// <returns>List of tick values.</returns>
        public override IList<IComparable> GetMajorTickValues()
        {
            List<IComparable> majorTickValues = new List<IComparable>();

            if (ActualCategoryRange == null)
            {
                return majorTickValues;
            }

            // Duplicate categories produce one tick each, kept in first-seen order; Contains makes
            // this quadratic in the category count.
            for (int i = 0; i < ActualCategoryRange.Categories.Count; i++)
            {
                if (!majorTickValues.Contains(ActualCategoryRange.Categories[i]))
                    majorTickValues.Add(ActualCategoryRange.Categories[i]);
            }
            return majorTickValues;
        }

        /// <summary>
        /// Gets or sets any SortOrder applied to the axis' CategorySeries.
        /// </summary>
        public SortOrder SortOrder
        {
            get { return (SortOrder)GetValue(SortOrderProperty); }
            set { SetValue(SortOrderProperty, value); }
        }

        /// <summary>
        /// Gets the minor tick values.
        /// </summary>
        /// <returns>List of tick values.</returns>
        public override IList<IComparable> GetMinorTickValues()
        {
            //Categories do not have minor ticks.
            return new List<IComparable>();
        }

        /// <summary>
        /// The axis is re-sorted first and then PropertyChanged is raised, so listeners see the new
        /// order.
        /// </summary>
        private static void OnSortOrderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as RadialCategoryAxis).OnSortOrderPropertyChanged(e);
            (d as RadialCategoryAxis).OnPropertyChanged("SortOrder");
        }

        private void OnSortOrderPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Without a range there is nothing to sort; the new order is still stored in the
            // property.
            if (ActualCategoryRange == null) return;

            ActualCategoryRange.SortOrder = SortOrder;
            ActualCategoryRange.Sort();
            Invalidate();
        }
    }
}
