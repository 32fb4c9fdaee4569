using System.Windows;
using System.Windows.Media.Effects;

namespace Dalravia.Charts.Primitives
{
    /// <summary>
    /// An effect set through SafeEffect, applied to the element it is attached to.
    /// </summary>
    public class EffectType
    {
        public Effect Effect { get; set; }

        public void Apply(UIElement element)
        {
            element.Effect = Effect;
        }
    }
}
