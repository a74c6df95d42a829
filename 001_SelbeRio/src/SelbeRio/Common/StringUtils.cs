using System;
using System.Text;

namespace SelbeRio.Common
{
    public static class StringUtils
    {
        public static string Base64Encode(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
