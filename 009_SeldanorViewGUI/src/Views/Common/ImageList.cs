/*
 * Extends a list of bitmap images with a constructor that copies any given sequence, treating null
 * as empty.
 */
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace Seldanor.View.GUI.Views.Common
{
    public class ImageList : List<BitmapImage>
    {
        public ImageList()
        {
            
        }

        public ImageList(IEnumerable<BitmapImage> images)
        {
            if (images == null) return;

            foreach (var image in images)
                Add(image);
        }
    }
}
