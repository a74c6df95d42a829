/*
 * Parses KEY=value text into a dictionary of strings, and encodes a string as UTF-8 Base64.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SelbeRio.Common
{
    public static class StringUtils
    {
        /// <summary>
        /// The KEY=value lines of a settings or text file; the value keeps its spaces.
        /// </summary>
        public static Dictionary<string, string> ReadKeyValues(string text)
        {
            var values = new Dictionary<string, string>();
            foreach (string line in text.Split('\n'))
            {
                int split = line.IndexOf('=');
                // split > 0 skips lines without '=' and lines that start with '=', which would
                // give an empty key.
                if (split > 0)
                {
                    // A repeated key keeps its last value. Only the key is trimmed; the value
                    // loses just a trailing '\r' from CRLF text, so "A = b c\r" gives "A" -> " b
                    // c".
                    values[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
                }
            }
            return values;
        }

        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
