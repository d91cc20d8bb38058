/*
 * Gathers Windows version details and hardware identity strings from Environment, the registry and
 * WMI, and caches most results in static fields so later calls skip the queries. The version
 * helpers read ReleaseId and UBR from HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion, opening
 * the registry view that matches the OS bitness. The serial helpers take the first Win32_BaseBoard
 * or Win32_BIOS instance and fall back to a GUID from ConfigEntityManager when the serial is
 * blank. GetUniqueIdentifier joins many WMI values read through identifier and hashes them into
 * one device ID. lockobj covers only the GUID fallback steps, not the cache fields.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace SyreBex.Utils.Helpers
{
    public class OSHelper
    {
        /// <summary>
        /// Cache for GetSerialNumber; while it is null or empty, the next call queries WMI again.
        /// </summary>
        private static string sn;
        /// <summary>
        /// Set to the last result of GetBiosSerialNumber.
        /// </summary>
        private static string biosSn;
        /// <summary>
        /// Cache for GetMicrosoftOSVersion; the local variable with the same name in
        /// GetOSVersionFromReg does not touch it.
        /// </summary>
        private static string osVersion;
        private static object lockobj = new object();

        /// <summary>
        /// Raw BIOS serial from the last GetBiosSerialNumber call, kept before filtering and before
        /// any GUID fallback.
        /// </summary>
        public static string OriginSN = string.Empty;

        /// <summary>
        /// Starts at 64 and is overwritten with the real length of the hash once
        /// GetUniqueIdentifier has run.
        /// </summary>
        public static int DEVICE_UNIQUEID_LENGTH = 64;

        /// <summary>
        /// Cache for GetUniqueIdentifier; empty means not yet computed.
        /// </summary>
        private static string uniqueIdentifier = string.Empty;

        /// <summary>
        /// 获取windows版本是否达标
        /// </summary>
        /// <returns></returns>
        public static bool IsQualifiedOsVersion()
        {
            bool result = false;
            Version v = Environment.OSVersion.Version;
            // A major version above 10 passes outright; major 10 passes only when ReleaseId
            // converts to 1709 or more, e.g. "1809" passes and "1703" fails. GetOSVersionFromReg
            // is called twice here, so the registry is read and logged twice.
            if (v.Major > 10)
            {
                result = true;
            }
            else if (v.Major == 10 && GetOSVersionFromReg() != null && Convert.ToInt32(GetOSVersionFromReg()) >= 1709)
            {
                result = true;
            }
            return result;
        }

        public static string GetOSVersionFromReg()
        {
            Microsoft.Win32.RegistryKey softWareKey;
            // Opening the view that matches the OS bitness makes a 32-bit process read the same
            // view a 64-bit one would on 64-bit Windows.
            if (Environment.Is64BitOperatingSystem)
            {
                softWareKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            }
            else
            {
                softWareKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            }
            // The result stays empty when the key cannot be opened. It becomes null when the key
            // exists but has no ReleaseId value, because the cast of a missing value gives null.
            string osVersion = string.Empty;
            if (softWareKey != null)
            {
                osVersion = (string)softWareKey.GetValue("ReleaseId");
                softWareKey.Close();
            }
            LogHelper.WriteTraceLog("Windows version:" + osVersion);
            return osVersion;
        }

        /// <summary>
        /// 获取操作系统版本
        /// </summary>
        /// <returns></returns>
        public static string GetOSVersion()
        {
            //获取操作系统的版本号
            Version v = Environment.OSVersion.Version;
            string OSName = "";
            // Maps major and minor numbers to a name. Any pair not listed, including every major
            // 10 version, leaves OSName empty, and the method then returns VersionString instead.
            if (v.Major == 4)
            {
                if (v.Minor == 0)
                {
                    OSName = "Microsoft Windows NT 4.0/Microsoft Windows 95";
                }
                else if (v.Minor == 10)
                {
                    OSName = "Microsoft Windows 98";
                }
                else if (v.Minor == 90)
                {
                    OSName = "Microsoft Windows Me";
                }
            }
            else if (v.Major == 5)
            {
                if (v.Minor == 0)
                {
                    OSName = "Microsoft Windows 2000";
                }
                else if (v.Minor == 1)
                {
                    OSName = "Microsoft Windows XP";
                }
                else if (v.Minor == 2)
                {
                    OSName = "Microsoft Windows Server 2003";
                }
                else
                {
                    OSName = "Microsoft Windows XP Professional x64 Edition/Microsoft Windows Server 2003 R2";
                }
            }
            else if (v.Major == 6)
            {
                if (v.Minor == 0)
                {
                    OSName = "Microsoft Windows Vista";
                }
                if (v.Minor == 1)
                {
                    OSName = "Microsoft Windows 7";
                }
                else if (v.Minor == 2)
                {
                    // On version 6.2, builds below 9200 are reported as Windows 8 and build 9200
                    // or higher as Windows 10.
                    if (v.Build < 9200)
                        OSName = "Microsoft Windows 8";
                    else
                        OSName = "Microsoft Windows 10";
                }
            }
            if (string.IsNullOrEmpty(OSName))
            {
                // windows 10 Version 10.0.16299.0
                OSName = Environment.OSVersion.VersionString;
            }
            return OSName;
        }

        /// <summary>
        /// 获取系统序列号
        /// </summary>
        /// <returns></returns>
        public static string GetSerialNumber()
        {
            // Once sn holds a non-empty value, whether the board serial or the fallback GUID, it
            // is returned without another WMI query.
            if (!string.IsNullOrEmpty(sn))
                return sn;
            ManagementClass mcb = new ManagementClass("Win32_BaseBoard");
            ManagementObjectCollection moc = mcb.GetInstances();
            String serial = null;
            foreach (ManagementObject mo in moc)
            {
                // Only the first Win32_BaseBoard instance is read. A missing value leaves serial null.
                serial = mo.Properties["SerialNumber"].Value?.ToString();
                break;
            }
            lock (lockobj)
            {
                // A null or all-whitespace board serial is replaced by the GUID from
                // ConfigEntityManager.
                if (serial == null || string.IsNullOrEmpty(serial.Trim()))
                {
                    serial = ConfigEntityManager.GetInstance().GetGuid();
                }
            }
            sn = serial;
            return serial;
        }

        /// <summary>
        /// 获取系统序列号
        /// </summary>
        /// <returns></returns>
        public static string GetBiosSerialNumber()
        {
            // Unlike GetSerialNumber, this method queries WMI on every call; biosSn is written at
            // the end but not checked here.
            string serial = GetBiosSerialOriginNumber();
            OriginSN = serial;

            lock (lockobj)
            {
                // Null, blank, or the text "null" in any letter case falls back to the GUID.
                // Otherwise only ASCII letters and digits are kept, so "AB-12 34" becomes
                // "AB1234". A serial with none of those characters also falls back to the GUID.
                if (serial == null || string.IsNullOrEmpty(serial.Trim()) || serial.ToLower().Equals("null"))
                {
                    serial = ConfigEntityManager.GetInstance().GetGuid();
                }
                else
                {
                    serial = GetNumberAlpha(serial);
                    if (string.IsNullOrEmpty(serial))
                        serial = ConfigEntityManager.GetInstance().GetGuid();
                }
                // Caps the result at 40 characters, whether it came from the serial or from the
                // GUID.
                if (serial.Length > 40)
                    serial = serial.Substring(0, 40);
            }

            biosSn = serial;

            return serial;
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <returns></returns>
        public static string GetBiosSerialOriginNumber()
        {
            string biosSerial = string.Empty;
            try
            {
                ManagementClass mcb = new ManagementClass("Win32_BIOS");
                foreach (ManagementObject mo in mcb.GetInstances())
                {
                    // A null SerialNumber makes ToString throw. The catch logs it and the method
                    // returns an empty string, which is also the result when WMI has no instance.
                    biosSerial = mo.Properties["SerialNumber"].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetBiosSerialOriginNumber:" + ex.Message);
            }
            return biosSerial;
        }

        public static string GetNumberAlpha(string source)
        {
            if (string.IsNullOrEmpty(source))
                return string.Empty;
            // Each match is a single ASCII letter or digit. Joining the matches drops every other
            // character, so "x-9 Y" gives "x9Y".
            string pattern = @"[A-Za-z0-9]";  //数字和英文大小写可以写在一个[]中
            string result = "";
            foreach (Match match in Regex.Matches(source, pattern))
            {
                result += match.ToString();   //Match转换成string   
            }
            return result;
        }

        /// <summary>
        /// 检查磁盘空间是否足够
        /// </summary>
        /// <param name="localPath"></param>
        /// <param name="fileSize"></param>
        /// <returns></returns>
        public static bool HasEnoughSpace(string localPath, long fileSize)
        {
            DirectoryInfo dir = new DirectoryInfo(localPath);
            DriveInfo info = new DriveInfo(dir.Root.Name);
            // Only the drive at the path's root is checked, so any path on the same drive gives
            // the same answer. Free space must be strictly greater than fileSize, so 100 free
            // bytes for a 100-byte file returns false. TotalFreeSpace counts all free space on the
            // drive, not just the share available to the current user.
            if (info.TotalFreeSpace > fileSize)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 使用cpu ID，显卡型号，主板序列号生成唯一ID
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueIdentifier()
        {
            // Cached after the first call, so hardware changes are not seen until the process
            // restarts.
            if (!string.IsNullOrEmpty(uniqueIdentifier))
                return uniqueIdentifier;
            String result = string.Empty;

            // identifier returns "" when a property is absent or null. That lets these fallbacks
            // use UniqueId when ProcessorId is missing and Name when Manufacturer is missing.
            String cpuid = identifier("Win32_Processor", "ProcessorId");
            if (cpuid == "")
            {
                //Uses first CPU unique ID if available
                cpuid = identifier("Win32_Processor", "UniqueId");
            }

            String cpu_manuf = identifier("Win32_Processor", "Manufacturer");
            if (cpu_manuf == "")
            {
                //Uses first CPU manufacturer name if available
                cpu_manuf = identifier("Win32_Processor", "Name");
            }
            String cpu_speed = identifier("Win32_Processor", "MaxClockSpeed");

            // Values are joined with no separator, in a fixed order. Reordering, adding or
            // separating them changes the resulting ID on every device.
            result = cpuid + cpu_manuf + cpu_speed;


            //BIOS Identifier
            String bios_manuf = identifier("Win32_BIOS", "Manufacturer");
            String bios_ver = identifier("Win32_BIOS", "SMBIOSBIOSVersion");
            String bios_ident = identifier("Win32_BIOS", "IdentificationCode");
            String bios_serial = identifier("Win32_BIOS", "SerialNumber");
            String bios_release = identifier("Win32_BIOS", "ReleaseDate");
            String bios_vers = identifier("Win32_BIOS", "Version");

            //Motherboard ID
            String mainboard_model = identifier("Win32_BaseBoard", "Model");
            String mainboard_manuf = identifier("Win32_BaseBoard", "Manufacturer");
            String mainboard_name = identifier("Win32_BaseBoard", "Name");
            String mainboard_serial = identifier("Win32_BaseBoard", "SerialNumber");

            String video_name = identifier("Win32_VideoController", "Name");
            // The joined CPU, BIOS, board and video values are hashed through
            // EncryptHelper.SHA256Encrypt to form the ID.
            result = EncryptHelper.SHA256Encrypt(result + bios_manuf + bios_ver + bios_ident + bios_serial + bios_release + bios_vers + mainboard_model + mainboard_manuf + mainboard_name + mainboard_serial + video_name);

            uniqueIdentifier = result;
            // Records the actual hash length for callers that read DEVICE_UNIQUEID_LENGTH; that
            // value is only accurate after this method has run.
            DEVICE_UNIQUEID_LENGTH = uniqueIdentifier.Length;
            return result;
        }

        /// <summary>
        /// Returns the named property, as a string, from the first instance of the WMI class whose
        /// value is non-null. A missing property or null value throws inside the try; that
        /// exception is swallowed and the next instance is tried. The method returns "" when no
        /// instance qualifies or the class has no instances.
        /// </summary>
        private static string identifier(string wmiClass, string wmiProperty)
        {
            String result = "";
            ManagementClass mc = new ManagementClass(wmiClass);
            ManagementObjectCollection moc = mc.GetInstances();
            foreach (ManagementObject mo in moc)
            {
                if (String.IsNullOrEmpty(result))
                {
                    try
                    {
                        result = mo.Properties[wmiProperty].Value.ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// GetMicrosoftOSVersion
        /// </summary>
        /// <returns></returns>
        public static string GetMicrosoftOSVersion()
        {
            Microsoft.Win32.RegistryKey softWareKey;
            if (Environment.Is64BitOperatingSystem)
            {
                softWareKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64).OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            }
            else
            {
                softWareKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
            }
            int ubr = 0;
            if (softWareKey != null)
            {
                // UBR is read on every call, even when the cached value is returned below. A
                // missing UBR value reads as 0.
                ubr = (int)softWareKey.GetValue("UBR", 0);
                softWareKey.Close();
            }
            // UBR has already been read by this point; when the version is cached, that read is
            // simply not used.
            if (!string.IsNullOrEmpty(osVersion))
                return osVersion;

            ManagementClass mcb = new ManagementClass("Win32_OperatingSystem");
            foreach (ManagementObject mo in mcb.GetInstances())
            {
                osVersion = mo.Properties["Version"].Value.ToString();
                break;
            }
            // Appends UBR to the WMI Version, so Version "10.0.19045" with UBR 1000 gives
            // "10.0.19045.1000". The cached string keeps the UBR read on this first call.
            osVersion = osVersion + "." + ubr;
            return osVersion;
        }
        /// <summary>
        /// Cache for GetBiosVendor; if it is empty, the next call queries again.
        /// </summary>
        public static string BiosVendor = string.Empty;
        /// <summary>
        /// 获取系统厂商
        /// </summary>
        /// <returns></returns>
        [HandleProcessCorruptedStateExceptions]
        public static string GetBiosVendor()
        {
            if (!string.IsNullOrEmpty(BiosVendor))
                return BiosVendor;
            // The HandleProcessCorruptedStateExceptions attribute lets this catch also receive
            // corrupted-state exceptions, such as access violations, raised during
            // GetDeviceVendor; the method then returns null instead of ending the process.
            try
            {
                StringBuilder model = new StringBuilder(1024);
                PCModelHelper.GetDeviceVendor(model);
                BiosVendor = model.ToString();
                // All whitespace is removed, and the result is then capped at 50 characters.
                BiosVendor = System.Text.RegularExpressions.Regex.Replace(BiosVendor, @"\s", "");
                if (BiosVendor.Length > 50)
                    BiosVendor = BiosVendor.Substring(0, 50);
                return BiosVendor;
            }
            catch (Exception e)
            {
                LogHelper.WriteTraceLog(e.Message);
                // Returns null on failure. The cache stays empty or partial, so the next call
                // tries again.
                return null;
            }
        }
        /// <summary>
        /// Cache for GetBiosManufacturer; empty means it has not been read yet or the read failed.
        /// </summary>
        public static string BiosManufacturer = string.Empty;
        /// <summary>
        /// 获取企业名称
        /// </summary>
        /// <returns></returns>
        public static string GetBiosManufacturer()
        {
            if (!string.IsNullOrEmpty(BiosManufacturer))
                return BiosManufacturer;
            // Reads Manufacturer from Win32_ComputerSystem through GetSystemInfo. GetSystemInfo
            // returns "" on failure, so Regex.Replace always gets a non-null string and an empty
            // result is retried on the next call.
            BiosManufacturer = GetSystemInfo("Manufacturer");
            BiosManufacturer = System.Text.RegularExpressions.Regex.Replace(BiosManufacturer, @"\s", "");
            if (BiosManufacturer.Length > 50)
                BiosManufacturer = BiosManufacturer.Substring(0, 50);
            return BiosManufacturer;
        }

        /// <summary>
        /// 获取系统信息
        /// </summary>
        /// <param name="deviceInfo">系统信息参数</param>
        /// <returns></returns>
        public static string GetSystemInfo(string deviceInfo)
        {
            string deviceInfoStr = string.Empty;
            try
            {
                // Manufacturer:制造商、Model：型号 
                ManagementClass mcb = new ManagementClass("Win32_ComputerSystem");
                foreach (ManagementObject mo in mcb.GetInstances())
                {
                    // Only the first instance is read. A missing property or null value throws, is
                    // logged, and leaves the result empty.
                    deviceInfoStr = mo.Properties[deviceInfo].Value.ToString();
                    break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog("GetBiosInfo:" + ex.Message);
            }
            return deviceInfoStr;
        }
    }
}
