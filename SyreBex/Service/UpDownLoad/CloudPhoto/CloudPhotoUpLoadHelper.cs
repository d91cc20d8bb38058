/*
 * Derives upload metadata from a photo's EXIF. The Exif from GetExifInstance, which may be null,
 * feeds GetCreateTime and GetRotateAngle, and both fall back to defaults when it is null.
 */
using SyreBex.Utils;
using SyreBex.Utils.Helpers;
using System;
using System.Globalization;
using System.IO;

namespace SyreBex.Service.UpDownLoad.CloudPhoto
{
    /// <summary>
    /// 上传照片时从 EXIF 取的信息
    /// </summary>
    public static class CloudPhotoUpLoadHelper
    {
        /// <summary>
        /// 读取 EXIF；不是可读的图片时返回 null
        /// </summary>
        public static Exif GetExifInstance(string path)
        {
            try
            {
                return new Exif(path);
            }
            catch (Exception ex)
            {
                LogHelper.WriteTraceLog("GetExifInstance: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// 创建时间（毫秒时间戳）：EXIF 拍摄时间，没有时为文件的修改时间
        /// </summary>
        public static long GetCreateTime(string path, Exif exif)
        {
            DateTime time;
            // The EXIF value is accepted only in the exact colon-separated form yyyy:MM:dd
            // HH:mm:ss. Any other form, or no EXIF at all, falls back to the file's last write
            // time.
            if (exif == null || !DateTime.TryParseExact(exif.DateTimeOriginal, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
            {
                time = File.GetLastWriteTime(path);
            }
            return TimeHelper.ConvertDateTimeToLong(time);
        }

        /// <summary>
        /// 按 EXIF 方向需要旋转的角度："0"、"90"、"180" 或 "270"
        /// </summary>
        public static string GetRotateAngle(Exif exif)
        {
            // Orientation values 3, 6 and 8 map to 180, 90 and 270 degrees. Any other value,
            // including a missing EXIF, gives "0".
            switch (exif == null ? 0 : exif.Orientation)
            {
                case 3:
                    return "180";
                case 6:
                    return "90";
                case 8:
                    return "270";
                default:
                    return "0";
            }
        }
    }
}
