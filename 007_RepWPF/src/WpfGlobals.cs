/*
 * Holds the single shared scraper, chart collection, points collections and category check list
 * that the window and its panels use, all created once in the static constructor. Each property
 * has a private setter, so only that constructor assigns them, and callers change the collections'
 * contents rather than replacing them.
 */
using System;
using System.Linq;
using ReputationLib;

namespace RepWPF
{
    public static class WpfGlobals
    {
        private static RepScraper m_scraper;
        public static RepScraper Scraper
        {
            get { return WpfGlobals.m_scraper; }
            private set { WpfGlobals.m_scraper = value; }
        }

        private static RepChartCollection m_charts;
        public static RepChartCollection Charts
        {
            get { return WpfGlobals.m_charts; }
            private set { WpfGlobals.m_charts = value; }
        }

        private static CurrentPointsCollection m_currentPointsCollection;
        public static CurrentPointsCollection CurrentPoints
        {
            get { return WpfGlobals.m_currentPointsCollection; }
            private set { WpfGlobals.m_currentPointsCollection = value; }
        }

        private static EarnedPointsCollection m_earnedPointsCollection;
        public static EarnedPointsCollection EarnedPoints
        {
            get { return WpfGlobals.m_earnedPointsCollection; }
            private set { WpfGlobals.m_earnedPointsCollection = value; }
        }

        private static CLBCategoryList m_clbCategories;
        public static CLBCategoryList CLBCategories
        {
            get { return WpfGlobals.m_clbCategories; }
            private set { WpfGlobals.m_clbCategories = value; }
        }

        /// <summary>
        /// Every category except Unknown starts ticked, so the first chart shows all of them.
        /// </summary>
        static WpfGlobals()
        {
            // The scraper's Reputations data is loaded by MainWindow's constructor, not here.
            Scraper = new RepScraper(false);
            Charts = new RepChartCollection();
            CurrentPoints = new CurrentPointsCollection();
            EarnedPoints = new EarnedPointsCollection();
            CLBCategories = new CLBCategoryList();

            foreach (RepCategory item in Enum.GetValues(typeof(RepCategory)))
            {
                if (item != RepCategory.Unknown)
                {
                    // Each item pairs the enum value that RenderChart adds to its categories with
                    // a display name; IsChecked is the state the category check list toggles.
                    CLBCategories.Add(new CLBCategoryItem() { EnumValue = item, IsChecked = true, Name = item.ToString() });
                }
            }
        }
    }
}
