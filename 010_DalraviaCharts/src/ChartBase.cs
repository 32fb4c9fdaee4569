using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Dalravia.Charts.Primitives;

namespace Dalravia.Charts
{
    /// <summary>
    /// Base of Chart and PieChart: the title, the default theme (ThemeLoader), and redrawing through
    /// the InvalidationHandler, which runs charts before their axes and series.
    /// </summary>
    public abstract class ChartBase : Control, IInvalidatable
    {
        /// <summary>
        /// One loader per chart: a loader clears the theme it loaded before when it loads again.
        /// </summary>
        private readonly ThemeLoader _themeLoader = new ThemeLoader();

        protected ChartBase()
        {
            if (!IsInDesignMode && Application.Current != null)
            {
                _themeLoader.LoadDefaultTheme(Resources, null);
            }
            Loaded += (sender, e) => Invalidate();
        }

        /// <summary>
        /// True in a designer, where nothing is redrawn; read once, as the handler asks every frame.
        /// </summary>
        public static bool IsInDesignMode { get; } = DesignerProperties.GetIsInDesignMode(new DependencyObject());

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(object), typeof(ChartBase), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public void Invalidate()
        {
            InvalidationHandler.RequestInvalidation(this);
        }

        public void DoInvalidate()
        {
            Render();
            if (InvalidationEnded != null)
            {
                InvalidationEnded(this, EventArgs.Empty);
            }
        }

        protected abstract void Render();

        public bool Rendered { get; set; }

        public event EventHandler InvalidationEnded;
    }
}
