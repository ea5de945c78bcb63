using System;
using System.IO;

namespace _3ShapeLinkDll
{
    /// <summary>
    /// Reads values from the INI file named by FileName. Sections and keys match without regard to
    /// case; a missing file, section or key gives the default.
    /// </summary>
    static class FileManager
    {
        public static string FileName { get; set; }

        public static string GetValueString(string section, string key, string defaultValue)
        {
            if (!File.Exists(FileName))
            {
                return defaultValue;
            }

            string currentSection = null;
            foreach (string rawLine in File.ReadAllLines(FileName))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }

                int separator = line.IndexOf('=');
                if (separator > 0 && !line.StartsWith(";")
                    && string.Equals(currentSection, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(separator + 1).Trim();
                }
            }

            return defaultValue;
        }
    }
}
