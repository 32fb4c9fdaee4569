// Stand-in for WPF's System.Windows.Media.SolidColorBrush and Brushes (PresentationCore), which
// Mono lacks: only the type and the named brushes ReputationLib's ColorDictionary uses, one
// instance per name.
namespace System.Windows.Media
{
    public sealed class SolidColorBrush
    {
    }

    public static class Brushes
    {
        public static SolidColorBrush DarkRed { get; } = new SolidColorBrush();
        public static SolidColorBrush DarkGreen { get; } = new SolidColorBrush();
        public static SolidColorBrush Magenta { get; } = new SolidColorBrush();
        public static SolidColorBrush Goldenrod { get; } = new SolidColorBrush();
        public static SolidColorBrush Purple { get; } = new SolidColorBrush();
        public static SolidColorBrush Olive { get; } = new SolidColorBrush();
        public static SolidColorBrush LightSteelBlue { get; } = new SolidColorBrush();
        public static SolidColorBrush Orange { get; } = new SolidColorBrush();
    }
}
