/*
 * Reads and writes ini values by loading the whole file as a list of lines, finding the section
 * header and then the key inside that section. Writes edit the list and rewrite the whole file.
 * Section and key names match case-insensitively after trimming, and the first match wins. Every
 * read and write holds one static lock shared by all instances in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SyreBex.Utils.Helpers
{
    /// <summary>
    /// ini 配置文件读写（[节] 下的 键=值）
    /// </summary>
    public class IniFileHelper
    {
        /// <summary>
        /// One lock for every file, so two helpers on the same file never interleave a rewrite.
        /// </summary>
        private static readonly object fileLock = new object();

        private readonly string path;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="iniPath">ini 文件路径</param>
        public IniFileHelper(string iniPath)
        {
            path = iniPath;
        }

        /// <summary>
        /// 写入值；节或键不存在时添加。文件以 UTF-16（带 BOM）保存，Windows 的 ini 接口按 Unicode 读取
        /// </summary>
        public void IniWriteValue(string section, string key, string value)
        {
            lock (fileLock)
            {
                // Each write reads and rewrites the entire file, so its cost grows with the file's
                // size.
                List<string> lines = ReadLines();
                int sectionLine = FindSection(lines, section);
                string entry = key + "=" + value;
                if (sectionLine < 0)
                {
                    // A missing section is appended at the end of the file together with its first
                    // key.
                    lines.Add("[" + section + "]");
                    lines.Add(entry);
                }
                else
                {
                    int end = SectionEnd(lines, sectionLine);
                    int keyLine = FindKey(lines, sectionLine, end, key);
                    if (keyLine < 0)
                    {
                        // New keys go at the section's end, just before the next header. Writing
                        // y=2 into "[A]","x=1","[B]" gives "[A]","x=1","y=2","[B]".
                        lines.Insert(end, entry);
                    }
                    else
                    {
                        // The whole line is replaced, so the old line's spacing around '=' is not
                        // kept.
                        lines[keyLine] = entry;
                    }
                }
                // Creates the parent folder so the first write succeeds when the folder does not
                // exist yet.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllLines(path, lines, Encoding.Unicode);
            }
        }

        /// <summary>
        /// 读取值；文件、节或键不存在时返回空串
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            lock (fileLock)
            {
                List<string> lines = ReadLines();
                int sectionLine = FindSection(lines, section);
                if (sectionLine < 0)
                {
                    return string.Empty;
                }
                int keyLine = FindKey(lines, sectionLine, SectionEnd(lines, sectionLine), key);
                if (keyLine < 0)
                {
                    return string.Empty;
                }
                string line = lines[keyLine];
                // Only the first '=' splits key from value, so "k = a=b" yields "a=b".
                return line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// 值与现有值不同（或不存在）时才写入
        /// </summary>
        public void IniCheckOrAddValue(string section, string key, string value)
        {
            // A missing key reads as "", so writing an empty value for it is skipped and the key
            // is not added.
            if (IniReadValue(section, key) != value)
            {
                IniWriteValue(section, key, value);
            }
        }

        private List<string> ReadLines()
        {
            // A missing file behaves as an empty one. File.ReadAllLines picks the encoding from
            // the BOM, so the UTF-16 files written above read back correctly.
            return File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]")
                    && string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index after the last line of the section that starts at sectionLine: the next
        /// section header or the end of the file.
        /// </summary>
        private static int SectionEnd(List<string> lines, int sectionLine)
        {
            int i = sectionLine + 1;
            // Any line whose first non-space character is '[' ends the section, even one that is
            // not a well-formed header.
            while (i < lines.Count && !lines[i].TrimStart().StartsWith("["))
            {
                i++;
            }
            return i;
        }

        private static int FindKey(List<string> lines, int sectionLine, int end, string key)
        {
            for (int i = sectionLine + 1; i < end; i++)
            {
                int equals = lines[i].IndexOf('=');
                // equals > 0 skips lines without '=' and lines that start with '=', so a blank key
                // never matches.
                if (equals > 0 && string.Equals(lines[i].Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
