/*
 * Loads the Language resource into a dictionary on the first access to currentLanguage, and every
 * later getText reads from that cached instance.
 */
using System.Collections.Generic;
using SelbeRio.Common;
using UnityEngine;

namespace SelbeRio.Data
{
    /// <summary>
    /// The app's texts by key, from the Language resource (KEY=text lines).
    /// </summary>
    public class LanguageProvider
    {
        private static LanguageProvider current;
        private Dictionary<string, string> texts;

        public static LanguageProvider currentLanguage
        {
            get
            {
                if (current == null)
                {
                    current = new LanguageProvider { texts = StringUtils.ReadKeyValues(Resources.Load<TextAsset>("Language").text) };
                }
                return current;
            }
        }

        public string getText(string key)
        {
            // An unknown key throws KeyNotFoundException rather than returning a default text.
            return texts[key];
        }
    }
}
