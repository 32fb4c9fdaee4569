using System.Xml.Linq;

namespace RepWPF
{
    /// <summary>
    /// Reading helpers for XElement (DBSeriesDataItem.XElement).
    /// </summary>
    public static class ExtendedXElement
    {
        /// <summary>
        /// Value of the child element <paramref name="name"/> of <paramref name="element"/>, or
        /// <paramref name="defaultValue"/> when there is no such child.
        /// </summary>
        public static string GetValue(XElement element, string name, string defaultValue)
        {
            XElement child = element.Element(name);
            return child != null ? child.Value : defaultValue;
        }
    }
}
