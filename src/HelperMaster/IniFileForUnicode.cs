/*
 * Sets one key under one section of an INI file next to the executable. If the file or the section
 * is missing, it is created. The whole file is read into lines, edited in memory and written back
 * as UTF-16 with a byte order mark.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace RPCFTViewer.HelperMaster
{
    // An INI file written as UTF-16 with its byte order mark, as Windows' INI readers take a Unicode INI file.
    public class IniFileForUnicode
    {
        private readonly string iniPath;

        public IniFileForUnicode(string fileName)
        {
            iniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }

        public void WriteUnicode(string key, string value, string section)
        {
            List<string> lines = File.Exists(iniPath) ? File.ReadAllLines(iniPath).ToList() : new List<string>();

            // Section headers match after trimming and without regard to case.
            int sectionLine = lines.FindIndex(l => l.Trim().Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase));
            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                sectionLine = lines.Count - 1;
            }

            // A section runs up to the next line starting with "[", or to the end of the file when
            // there is none.
            int sectionEnd = lines.FindIndex(sectionLine + 1, l => l.TrimStart().StartsWith("["));
            if (sectionEnd < 0)
                sectionEnd = lines.Count;

            int keyLine = lines.FindIndex(sectionLine + 1, sectionEnd - sectionLine - 1,
                l => l.Split('=')[0].Trim().Equals(key, StringComparison.OrdinalIgnoreCase));
            // A new key goes after the section's last line, so it stays ahead of the next header.
            if (keyLine < 0)
                lines.Insert(sectionEnd, key + "=" + value);
            else
                lines[keyLine] = key + "=" + value;

            File.WriteAllLines(iniPath, lines, Encoding.Unicode);
        }
    }
}
