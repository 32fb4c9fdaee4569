// Stand-in for WPF's System.Windows.Media.SolidColorBrush and Brushes (PresentationCore), which
// Mono lacks: a brush is one ARGB colour, and only the named brushes ReputationLib's
// ColorDictionary uses are here.
namespace System.Windows.Media
{
    public sealed class SolidColorBrush
    {
        public SolidColorBrush(uint argb)
        {
            Argb = argb;
        }

        public uint Argb { get; private set; }

        public override string ToString()
        {
            return "#" + Argb.ToString("X8");
        }
    }

    public static class Brushes
    {
        public static SolidColorBrush DarkRed { get; } = new SolidColorBrush(0xFF8B0000);
        public static SolidColorBrush DarkGreen { get; } = new SolidColorBrush(0xFF006400);
        public static SolidColorBrush Magenta { get; } = new SolidColorBrush(0xFFFF00FF);
        public static SolidColorBrush Goldenrod { get; } = new SolidColorBrush(0xFFDAA520);
        public static SolidColorBrush Purple { get; } = new SolidColorBrush(0xFF800080);
        public static SolidColorBrush Olive { get; } = new SolidColorBrush(0xFF808000);
        public static SolidColorBrush LightSteelBlue { get; } = new SolidColorBrush(0xFFB0C4DE);
        public static SolidColorBrush Orange { get; } = new SolidColorBrush(0xFFFFA500);
    }
}
