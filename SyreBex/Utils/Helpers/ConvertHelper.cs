/*
 * Formats byte counts as readable size strings in several styles, puts a thousands separator into
 * large numbers, converts bytes to hex and reads a timestamp from an extension dictionary. The
 * size formatters scale by 1024 up to GB, or by 1024 past a 900 threshold in CloudSpaceFilesize,
 * and fall back to a fixed string if formatting throws. Two of them pass values above 999 to
 * ConvertDouble for the separator. Decimal handling splits ToString output on '.', so it assumes a
 * culture that uses '.' as the decimal separator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SyreBex.Utils.Helpers
{
    public class ConvertHelper
    {
        /// <summary>
        /// file size string formater
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string HumanReadableFilesize(double size, int decimalDigits = 1, bool isCompleteTransferFileSize = false, bool isAlbumDisplayPrompty = false)
        {
            try
            {
                String[] units = new String[] { "B", "KB", "MB", "GB" };

                double mod = 1024.0;
                Int32 i = 0;
                // Scaling stops at GB, so 2 TB is shown as 2048 GB; i indexes units.
                while (size >= mod)
                {
                    if (i >= 3)
                    {
                        break;
                    }
                    size /= mod;
                    i++;
                }

                // With more than one decimal digit, values below 1 MB are still shown in MB, so
                // 1536 bytes with 2 digits becomes "0.00 MB". Zero or less is shown in B.
                if (decimalDigits > 1)
                {
                    if (size > 0)
                    {
                        if (i == 0)
                        {
                            size = (size / mod) / mod;
                            return size.ToString("F" + decimalDigits.ToString()) + " " + units[2];
                        }
                        else if (i == 1)
                        {
                            size = (size / mod);
                            return size.ToString("F" + decimalDigits.ToString()) + " " + units[2];
                        }

                        return size.ToString("F" + decimalDigits.ToString()) + " " + units[i];
                    }

                    return size.ToString("F" + decimalDigits.ToString()) + " " + units[0];
                }

                // Truncates instead of rounding to one decimal and puts no space before the unit:
                // 1.57 KB becomes "1.5KB".
                if (isCompleteTransferFileSize)
                {
                    return (Math.Truncate(size * 10) / 10) + units[i];
                }

                if (isAlbumDisplayPrompty)
                {
                    // Cuts the text after the first decimal digit, so 1.57 gives "1.5 KB"; whole
                    // numbers print unchanged.
                    if (size.ToString().Contains('.'))
                    {
                        return size.ToString().Substring(0, size.ToString().IndexOf('.') + 2) + " " + units[i];
                    }
                    else
                    {
                        return size.ToString() + " " + units[i];
                    }
                }

                // The default style rounds to one decimal: 1536 bytes gives "1.5 KB".
                return Math.Round(size, 1) + " " + units[i];
            }
            catch (Exception)
            {
                return "0 KB";
            }
        }

        /// <summary>
        /// For magnitudes of 1000 or more, puts one comma before the last three digits of the
        /// integer part: 1234.5 gives "1,234.5". Larger values still get only one comma, so 1234567
        /// gives "1234,567". Values below 1000 return their plain ToString.
        /// </summary>
        public static string ConvertDouble(double size)
        {
            string[] sizeDoubleVal = size.ToString().Split('.');
            string returnFileSizeVal = "";

            if (Math.Abs(size) < 1000)
            {
                returnFileSizeVal = size.ToString();
            }else
            {
                returnFileSizeVal = sizeDoubleVal[0].ToString().Substring(sizeDoubleVal[0].ToString().Length - 3, 3);
            }

            // The cast applies to size before the division, so k is the integer part divided by
            // 1000: 1234.5 gives 1.
            int k = (int)size / 1000;
            if (Math.Abs(k) > 0)
            {
                if(sizeDoubleVal.Length>1)
                {
                    returnFileSizeVal = k.ToString() + "," + returnFileSizeVal + "." + sizeDoubleVal[1];
                }else
                {
                    returnFileSizeVal = k.ToString() + "," + returnFileSizeVal;
                }
            }
            return returnFileSizeVal;
        }


        /// <summary>
        /// file size string formater
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string HumanReadFilesize(double size)
        {
            try
            {
                String[] units = new String[] { "B", "KB", "MB", "GB" };

                double mod = 1024.0;
                Int32 i = 0;
                while (size >= mod)
                {
                    if (i >= 3)
                    {
                        break;
                    }
                    size /= mod;
                    i++;
                }

                // Only values from 1000 to 1023 in a lower unit, or GB values above 999, reach
                // ConvertDouble; all others are rounded to two decimals.
                if (size > 999)
                {
                    return ConvertDouble(Math.Round(Convert.ToDouble(size.ToString()), 2)) + " " + units[i];
                }else
                {
                    return Math.Round(Convert.ToDouble(size.ToString()), 2) + " " + units[i];
                }
                
            }
            catch (Exception)
            {
                return "0 B";
            }
        }

        /// <summary>
        /// file size string formater
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        public static string CloudSpaceFilesize(double size)
        {
            try
            {
                String[] units = new String[] { "B", "KB", "MB", "GB" };
                int pos = 0;
                double scaledSize = size;
                int mod = 1024;
                // Moves up a unit once the value passes 900 instead of 1024, so 950 bytes shows as
                // "0.93 KB"; after three steps the value stays in GB.
                if (scaledSize > 900)
                {
                    pos = 1;
                    scaledSize = scaledSize / mod;
                }

                if (scaledSize > 900)
                {
                    pos = 2;
                    scaledSize = scaledSize / mod;
                }

                if (scaledSize > 900)
                {
                    pos = 3;
                    scaledSize = scaledSize / mod;
                }
                // Only GB values can still be above 999 here, and those get the comma from
                // ConvertDouble: 2000 GB gives "2,000 GB".
                if (scaledSize > 999)
                {
                    scaledSize = Math.Round(Convert.ToDouble(scaledSize.ToString()), 2);
                    return ConvertDouble(scaledSize) + " " + units[pos];
                }
                else
                {
                    scaledSize = Convert.ToDouble(scaledSize.ToString());
                    return Math.Round(scaledSize, 2) + " " + units[pos];
                }
            }
            catch (Exception)
            {
                return "0 B";
            }
        }

        ///<summary>
        ///字节数组转16进制字符串
        ///</summary>
        public static string ByteToHexString(byte[] bytes)
        {
            // Uppercase hex, two digits per byte; null gives an empty string.
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Returns createTime when the dictionary is null, has no first_update_time or holds an
        /// empty value there. A value that does not parse as a long gives 0, because TryParse sets
        /// its output to 0 on failure.
        /// </summary>
        public static long GetFirstUpdateTime(Dictionary<string, string> expand, long createTime)
        {
            if (null == expand)
            {
                return createTime;
            }

            if (expand.ContainsKey("first_update_time"))
            {
                string time = expand["first_update_time"];
                if (String.IsNullOrEmpty(time))
                {
                    return createTime;
                }
                long.TryParse(time, out long firstUpdateTime);
                return firstUpdateTime;
            }

            return createTime;
        }

    }
}
