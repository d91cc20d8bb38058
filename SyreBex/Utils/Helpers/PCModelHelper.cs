/*
 * Reads the system manufacturer name from the BIOS description in the registry and appends it to a
 * caller's StringBuilder.
 */
using Microsoft.Win32;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// 设备厂商信息
    /// </summary>
    public class PCModelHelper
    {
        /// <summary>
        /// 把设备厂商（固件报告的系统制造商）追加到 vendor；读不到时不追加
        /// </summary>
        public static void GetDeviceVendor(StringBuilder vendor)
        {
            // OpenSubKey returns null when the key is absent, and the ?. below turns that into a
            // null value.
            using (RegistryKey bios = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\BIOS"))
            {
                // A missing key, a missing value or a non-string value all give null, and
                // appending null adds nothing.
                vendor.Append(bios?.GetValue("SystemManufacturer") as string);
            }
        }
    }
}
