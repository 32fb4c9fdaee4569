using System.Windows.Media;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// Contains valid colour values for use by series within a chart
    /// </summary>
    class PaletteColors
    {
        #region Colors
        /// <summary>
        /// Each colour is fully opaque, alpha 255, so series drawn with these never let underlying
        /// chart elements show through.
        /// </summary>
        public static readonly Color DarkGreen = Color.FromArgb(255, 0, 100, 0);
        public static readonly Color DarkRed = Color.FromArgb(255, 139, 0, 0);
        public static readonly Color LightGreen = Color.FromArgb(255, 144, 238, 144);
        /// <summary>
        /// Hex form gives the same opaque colour as decimal 255, 178, 34, 34.
        /// </summary>
        public static readonly Color Firebrick = Color.FromArgb(0xFF, 0xB2, 0x22, 0x22);
        #endregion
    }
}
