/*
 * Wraps Windows DPAPI for data at rest (ProtectedData) and data in memory (ProtectedMemory), with
 * hex conversion so protected bytes can be stored as text. The methods log errors and return an
 * empty array, or leave the data unchanged, instead of throwing, so callers must treat an empty
 * result as failure. isLM defaults to machine scope, and data must be unprotected with the same
 * isLM value used to protect it.
 */
using System;
using System.Security.Cryptography;

namespace SyreBex.Utils.Helpers
{
    public class SecurityHelper
    {
        public static byte[] Protect(byte[] data, bool isLM = true)
        {
            try
            {
                // Null or empty input returns an empty array without calling DPAPI.
                if (data == null || data.Length < 1)
                {
                    return new byte[0];
                }

                if (!isLM)
                {
                    // CurrentUser scope limits unprotecting to the same Windows user. The
                    // LocalMachine branch lets any user on this computer unprotect the data.
                    return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
                }
                else
                {
                    return ProtectedData.Protect(data, null, DataProtectionScope.LocalMachine);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.Protect" + e.GetType() + "]:" + e.Message);
                return new byte[0];
            }
        }

        public static byte[] Unprotect(byte[] data, bool isLM = true)
        {
            try
            {
                // An empty result means the input was empty or DPAPI failed, for example because
                // the scope differs from the one used to protect the data.
                if (data == null || data.Length < 1)
                {
                    return new byte[0];
                }

                if (!isLM)
                {
                    return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
                }
                else
                {
                    return ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.Unprotect " + e.GetType() + "]:" + e.Message);
                return new byte[0];
            }
        }


        public static byte[] Unprotect(string hexStr, bool isLM = true)
        {
            try
            {
                if (string.IsNullOrEmpty(hexStr))
                {
                    return new byte[0];
                }

                // Expects the hex text produced by ByteToHexStr. A bad hex digit throws inside
                // HexStrToByte and is caught below, giving an empty array.
                byte[] data = HexStrToByte(hexStr);

                if (!isLM)
                {
                    return ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
                }
                else
                {
                    return ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.Unprotect hexStr " + e.GetType() + "]:" + e.Message);
                return new byte[0];
            }
        }

        //将十六进制字符串转换为byte数组
        public static byte[] HexStrToByte(string hexString)
        {
            // Spaces are dropped, and an odd-length string is padded with a space so its last
            // single digit is parsed alone; "ABC" gives 0xAB, 0x0C. A non-hex character throws
            // FormatException.
            hexString = hexString.Replace(" ", "");
            if ((hexString.Length % 2) != 0) hexString += " ";
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
            {
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2).Trim(), 16);
            }

            return returnBytes;
        }

        /// <summary>
        /// 将byte[]转成16进制字符串
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteToHexStr(byte[] bytes)
        {
            string str = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Writes two uppercase digits per byte, so {0x0A, 0xFF} gives "0AFF"; null
                    // gives "".
                    str += bytes[i].ToString("X2");
                }
            }

            return str;
        }

        public static void ProtectMemory(byte[] data)
        {
            try
            {
                // Encrypts the array in place, and SameProcess scope means only this process can
                // reverse it. ProtectedMemory needs a length that is a multiple of 16 bytes;
                // otherwise it throws, the error is logged, and the data is left unchanged.
                ProtectedMemory.Protect(data, MemoryProtectionScope.SameProcess);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.ProtectMemory " + e.GetType() + "]:" + e.Message);
            }
        }

        public static void UnprotectMemory(byte[] data)
        {
            try
            {
                // Reverses ProtectMemory in place; it must run in the same process that protected
                // the array.
                ProtectedMemory.Unprotect(data, MemoryProtectionScope.SameProcess);
            }
            catch (Exception e)
            {
                LogHelper.WriteErrorLog("[SecurityHelper.UnprotectMemory " + e.GetType() + "]:" + e.Message);
            }
        }
    }
}
