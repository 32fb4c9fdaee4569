/*
 * Holds one analysis message with its severity and maps that severity to a drawing colour, so a
 * list of messages can be painted and sorted by severity. Track.GetMessages builds these items and
 * sorts the list before returning it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class AnalyzeMessageItem : IComparable
    {
        string text;
        AnalyzeMessageType type;

        public AnalyzeMessageItem(String text, AnalyzeMessageType type)
        {
            this.text = text;
            this.type = type;
        }

        /// <summary>
        /// The brush used to paint the text. A type other than the three listed falls back to red
        /// here, while Color below falls back to black.
        /// </summary>
        public Brush Brush
        {
            get
            {
                switch (type)
                {
                    case AnalyzeMessageType.Error:
                        return Brushes.Red;
                    case AnalyzeMessageType.Ok:
                        return Brushes.Green;
                    case AnalyzeMessageType.Warning:
                        return Brushes.Orange;
                    default:
                        return Brushes.Red;
                }
            }
        }

        public Color Color
        {
            get
            {
                switch (type)
                {
                    case AnalyzeMessageType.Error:
                        return Color.Red;
                    case AnalyzeMessageType.Ok:
                        return Color.Green;
                    case AnalyzeMessageType.Warning:
                        return Color.Orange;
                    default:
                        return Color.Black;
                }
            }
        }

        /// <summary>
        /// Returns only the text, so a list control showing these items displays the message
        /// without its severity.
        /// </summary>
        public override string ToString()
        {
            return text;
        }

        /// <summary>
        /// Sorting ascending puts Ok before Warning before Error, and same-type messages are
        /// ordered by text.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is AnalyzeMessageItem)
            {
                AnalyzeMessageItem other = (AnalyzeMessageItem)obj;
                // Items of the same type are ordered by a culture-sensitive comparison of their
                // text.
                if (other.type == type)
                {
                    return text.CompareTo(other.text);
                }
                // For different types, Error ranks above everything and Warning ranks only above
                // Ok; every other case returns -1. For example, Warning against Error gives -1 and
                // Warning against Ok gives 1.
                if (type == AnalyzeMessageType.Error) return 1;
                if (type == AnalyzeMessageType.Warning) 
                {
                    if (other.type == AnalyzeMessageType.Ok) return 1;
                }
                return -1;
            }
            // Comparing with anything that is not an item, including null, throws instead of
            // returning an order.
            throw new ArgumentException("obj is not MessageItem");
        }

        public AnalyzeMessageType MessageType { get { return type; } }

        public string MessageText { get { return text; } }

    }
}
