/*
 * Reads and writes key=value lines under [section] headers in a UTF-8 text file by scanning every
 * line. Section and key names are trimmed and matched case-insensitively. ReadValue returns the
 * first match, and WriteValue rewrites the whole file after replacing or inserting one line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CDCS_Util
{
    /// <summary>
    /// ini文件读写
    /// </summary>
    public static class IniUtil
    {
        /// <summary>
        /// 读取键值，没有时返回""
        /// </summary>
        public static string ReadValue(string section, string key, string path)
        {
            path = FileUtil.ToLocalPath(path);
            // A missing file reads as "", the same as a missing key.
            if (!File.Exists(path))
            {
                return "";
            }
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Each header resets inSection, so keys come only from inside the named
                    // section, and a section that appears twice is searched again.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                }
                else if (inSection && line.Contains("="))
                {
                    int idx = line.IndexOf('=');
                    if (string.Equals(line.Substring(0, idx).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The value is everything after the first '=', trimmed, so values may
                        // themselves contain '='.
                        return line.Substring(idx + 1).Trim();
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 写入键值，文件或节不存在时创建
        /// </summary>
        public static void WriteValue(string section, string key, string value, string path)
        {
            path = FileUtil.ToLocalPath(path);
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            int sectionEnd = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (inSection)
                    {
                        // The next header after the target section ends the search.
                        break;
                    }
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                    {
                        sectionEnd = i + 1;
                    }
                }
                else if (inSection)
                {
                    int idx = line.IndexOf('=');
                    if (idx > 0 && string.Equals(line.Substring(0, idx).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    {
                        // The whole line is replaced with key=value as given, so its original
                        // spacing is lost.
                        lines[i] = key + "=" + value;
                        File.WriteAllLines(path, lines, Encoding.UTF8);
                        return;
                    }
                    if (line.Length > 0)
                    {
                        // sectionEnd follows the section's last non-empty line, so a new key goes
                        // before trailing blank lines: for "[S]", "a=1", "", "[T]" it is inserted
                        // at index 2.
                        sectionEnd = i + 1;
                    }
                }
            }
            if (sectionEnd < 0)
            {
                // A section that does not exist is appended at the end of the file, with the key
                // right after it.
                lines.Add("[" + section + "]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, key + "=" + value);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }
    }
}
