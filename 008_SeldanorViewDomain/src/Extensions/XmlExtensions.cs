using System.Xml;

namespace Seldanor.View.Domain.Extensions
{
    public static class XmlExtensions
    {
        /// <summary>Appends a new element, with the given text if any, and returns it.</summary>
        public static XmlElement AppendElement(this XmlNode parent, string name, string text = null)
        {
            var document = parent as XmlDocument ?? parent.OwnerDocument;
            var element = document.CreateElement(name);
            if (text != null)
            {
                element.InnerText = text;
            }
            parent.AppendChild(element);
            return element;
        }
    }
}
