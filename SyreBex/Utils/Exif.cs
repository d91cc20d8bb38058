/*
 * Opens the image with System.Drawing and scans its property items once. Only the original capture
 * time and the orientation tags are kept.
 */
using System.Drawing;
using System.Text;

namespace SyreBex.Utils
{
    /// <summary>
    /// 图片的 EXIF：拍摄时间和方向
    /// </summary>
    public class Exif
    {
        private const int DateTimeOriginalId = 0x9003;
        private const int OrientationId = 0x0112;

        /// <summary>
        /// 读取图片的 EXIF；不是图片时抛出异常
        /// </summary>
        public Exif(string path)
        {
            // Disposing the image releases the file, which Image.FromFile keeps open until then.
            using (Image image = Image.FromFile(path))
            {
                foreach (var item in image.PropertyItems)
                {
                    if (item.Id == DateTimeOriginalId)
                    {
                        // The ASCII value carries a terminating NUL, which is trimmed here.
                        DateTimeOriginal = Encoding.ASCII.GetString(item.Value).TrimEnd('\0');
                    }
                    else if (item.Id == OrientationId)
                    {
                        // The two bytes are read little-endian, so bytes 06 00 give 6.
                        Orientation = item.Value[0] | item.Value[1] << 8;
                    }
                }
            }
        }

        /// <summary>
        /// 拍摄时间，格式 "yyyy:MM:dd HH:mm:ss"；没有时为 null
        /// </summary>
        public string DateTimeOriginal { get; private set; }

        /// <summary>
        /// 方向（1 正常，3 旋转 180°，6 顺时针 90°，8 逆时针 90°）；没有时为 0
        /// </summary>
        public int Orientation { get; private set; }
    }
}
