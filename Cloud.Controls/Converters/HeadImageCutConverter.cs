using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SyreBex.Controls.Converters
{
    /// <summary>
    /// 头像裁剪: cuts a picture to a given shape, for the user's head image used as a background.
    /// </summary>
    public class HeadImageCutConverter
    {
        public static HeadImageCutConverter Instance { get; } = new HeadImageCutConverter();

        /// <summary>
        /// The largest centred part of the image with the shape width:height (null for no image);
        /// frozen, so any thread may use it.
        /// </summary>
        public ImageSource CutImage(BitmapSource image, int width, int height)
        {
            if (image == null)
            {
                return null;
            }
            double scale = Math.Min(image.PixelWidth / (double)width, image.PixelHeight / (double)height);
            int cutWidth = Math.Max(1, (int)(width * scale));
            int cutHeight = Math.Max(1, (int)(height * scale));
            var cut = new CroppedBitmap(image, new Int32Rect((image.PixelWidth - cutWidth) / 2, (image.PixelHeight - cutHeight) / 2, cutWidth, cutHeight));
            cut.Freeze();
            return cut;
        }
    }
}
