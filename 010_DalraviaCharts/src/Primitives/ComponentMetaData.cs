/*
 * Holds the size of a watermark logo and builds an Image control that shows it in the top-left
 * corner at an opacity the caller chooses.
 */
namespace Dalravia.Charts.Primitives
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Contains metadata about Core.
    /// </summary>
    internal static class ComponentMetaData
    {
        internal static int DalraviaWatermarkLogoWidth;

        internal static int DalraviaWatermarkLogoHeight;

        /// <summary>
        /// The static constructor sets the logo size to 112 by 19, and CreateWatermark copies these
        /// values into every Image it builds.
        /// </summary>
        static ComponentMetaData()
        {
            DalraviaWatermarkLogoWidth = 112;
            DalraviaWatermarkLogoHeight = 19;
        }

        internal static BitmapImage DalraviaWatermarkLogo { get; private set; }

        /// <summary>
        /// Stretch.None draws the bitmap unscaled inside the fixed box, 2 units in from the top and
        /// left. IsHitTestVisible false lets mouse input pass through to the elements beneath.
        /// </summary>
        internal static Image CreateWatermark(double watermarkImageOpacity)
        {
            return new Image
                       {
                           Source = DalraviaWatermarkLogo,
                           HorizontalAlignment = HorizontalAlignment.Left,
                           VerticalAlignment = VerticalAlignment.Top,
                           Stretch = Stretch.None,
                           Opacity = watermarkImageOpacity,
                           IsHitTestVisible = false,
                           Width = DalraviaWatermarkLogoWidth,
                           Height = DalraviaWatermarkLogoHeight,
                           Margin = new Thickness(2.0, 2.0, 0.0, 0.0)
                       };
        }
    }
}
