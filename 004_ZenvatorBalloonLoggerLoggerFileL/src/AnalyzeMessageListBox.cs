/*
 * A list box that draws each message in its own brush and drops any selection as soon as one is
 * made, so it only displays messages.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Zenvator.BalloonLogger.LoggerFileLib
{
    public class AnalyzeMessageListBox : ListBox
    {
        public AnalyzeMessageListBox()
            : base()
        {
            // Owner drawing is what makes the DrawItem handler run for each item.
            this.DrawMode = DrawMode.OwnerDrawFixed;
            this.BackColor = SystemColors.Control;

            this.DrawItem += new DrawItemEventHandler(listMessages_DrawItem);
            this.SelectedIndexChanged += new EventHandler(listMessages_SelectedIndexChanged);
        }

        private void listMessages_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing the selection on every change keeps any item from staying highlighted.
            this.SelectedIndex = -1;
        }

        private void listMessages_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
            {
                return;
            }

            if (this.Items.Count == 0)
            {
                return;
            }

            this.DrawMode = DrawMode.OwnerDrawFixed;
            e.DrawBackground();

            // Every item must be an AnalyzeMessageItem, or this cast throws. Its Brush sets the
            // text colour and its ToString supplies the text.
            Brush b = ((AnalyzeMessageItem)this.Items[e.Index]).Brush;

            e.Graphics.DrawString(this.Items[e.Index].ToString(),
                                    e.Font,
                                    b,
                                    e.Bounds,
                                    StringFormat.GenericDefault);

            e.DrawFocusRectangle();
        }
    }
}
