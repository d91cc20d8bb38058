/*
 * Computes a CRC-32 of a string's UTF-8 bytes and uses it to pick two sample windows of a file.
 * The file's MD5 with the suffix "1", then "2", is passed to GetCRC32Str, and the result modulo
 * the file size gives each window's start. The lowercase hex MD5 of each window goes into a
 * two-element JSON-style array string such as ["<md5a>","<md5b>"]. The lookup table is static and
 * is rebuilt before each checksum.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// CRC32云空间加密
    /// </summary>
    public class CRC32Helper
    {
        /// <summary>
        /// Rebuilt on every GetCRC32Str call; each build fills its own array before it is swapped
        /// in, so overlapping calls never read a half-filled table.
        /// </summary>
        protected static ulong[] Crc32Table;

        /// <summary>
        /// 获取CRC32table
        /// </summary>
        public static void GetCRC32Table()
        {
            // Table-driven form of the reflected CRC-32 polynomial 0xedb88320. Each entry is its
            // index shifted right eight times, with the polynomial XORed in whenever a 1 bit drops
            // out; index 128 gives exactly 0xedb88320 after the eighth shift.
            ulong[] table = new ulong[256];
            for (int i = 0; i < 256; i++)
            {
                ulong dwCrc = (ulong)i;
                for (int j = 8; j > 0; j--)
                {
                    if ((dwCrc & 1) == 1)
                    {
                        dwCrc = (dwCrc >> 1) ^ 0xedb88320;
                    }
                    else
                    {
                        dwCrc >>= 1;
                    }
                }
                table[i] = dwCrc;
            }
            Crc32Table = table;
        }

        /// <summary>
        /// CRC32 FileName 云空间加密
        /// </summary>
        /// <param name="sInputString"></param>
        public static ulong GetCRC32Str(string sInputString)
        {
            GetCRC32Table();

            byte[] buffer = Encoding.UTF8.GetBytes(sInputString);
            // Starts at 0xffffffff and XORs with it again at the end, the usual CRC-32 form, so
            // "123456789" gives 0xCBF43926. The value always fits in 32 bits despite the ulong
            // type, and the table index stays below 256.
            ulong dwCrc32 = 0xffffffff;
            int iLen = buffer.Length;
            for (int i = 0; i < iLen; i++)
            {
                dwCrc32 = (dwCrc32 >> 8) ^ Crc32Table[(dwCrc32 & 0xFF) ^ buffer[i]];
            }
            dwCrc32 = dwCrc32 ^ 0xffffffff;

            return dwCrc32;
        }

        public static string GetFileRemote(string filePath, string md5 = null)
        {
            string fileMd5 = null;
            long fileSize = 0;
            string remote = null;

            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // A supplied md5 is used as it is, so its case and any dashes change the CRC and
                // therefore the sampled positions. A computed one is lowercased with its dashes
                // removed.
                if (md5 != null)
                {
                    fileMd5 = md5;
                }
                else
                {
                    fileMd5 = FileHelper.GetFileMd5(filePath, out fileSize).Replace("-", "").ToLower();
                }

                // The file size always comes from the open stream, overriding the output of
                // GetFileMd5. A zero-length file gives offset 0 and empty slices.
                fileSize = fs.Length;

                var fileMd51stSuffix = "1";
                var fileMd52ndSuffix = "2";
                var fileMd5suffixList = new List<string>
                {
                    fileMd51stSuffix,
                    fileMd52ndSuffix
                };

                for (int i = 0; i < fileMd5suffixList.Count; i++)
                {
                    // The start offset is the CRC modulo the file size: in a 10000-byte file, a
                    // CRC of 123453000 gives 3000.
                    var remotePos = fileSize == 0 ? 0 : (double)GetCRC32Str(fileMd5 + fileMd5suffixList[i]) % fileSize;

                    // A window normally spans 4097 bytes, both ends included. Past the end of the
                    // file it is cut at the last byte: start 8000 in a 10000-byte file gives bytes
                    // 8000 to 9999, which is 2000 bytes.
                    var end_num = remotePos + 4096;

                    if (end_num > fileSize)
                    {
                        end_num = fileSize - 1;
                    }

                    long maxPos = (long)(end_num - remotePos) + 1;
                    var data = new byte[maxPos];
                    fs.Seek((long)remotePos, SeekOrigin.Begin);

                    //数据文件长度大于int.max
                    var blockCount = (maxPos - (maxPos % ((Int64)int.MaxValue))) / (Int64)int.MaxValue + 1;
                    for (int j = 0; j < blockCount; j++)
                    {
                        if (j < blockCount - 1)
                        {
                            fs.Read(data, j * int.MaxValue, int.MaxValue);
                            fs.Seek((long)remotePos + int.MaxValue, SeekOrigin.Begin);
                        }
                        else
                        {
                            //最后一段长度不足int.max
                            fs.Read(data, j * int.MaxValue, (Int32)(maxPos - (j * j * Int32.MaxValue)));
                        }
                    }

                    var dataFileMd5 = EncryptHelper.MD5Encrypt(data);
                    // The first window's MD5 opens the array and the second closes it, so remote
                    // is complete only after both passes.
                    if (i == 0)
                    {
                        remote = "[\"" + dataFileMd5 + "\",";
                    }
                    else
                    {
                        remote = remote + "\"" + dataFileMd5 + "\"]";
                    }
                }
            }

            return remote;
        }

    }

}
