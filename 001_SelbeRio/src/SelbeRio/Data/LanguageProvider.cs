using System.Collections.Generic;
using UnityEngine;

namespace SelbeRio.Data
{
    /// <summary>
    /// The app's texts by key, from the Language resource (KEY=text lines).
    /// </summary>
    public class LanguageProvider
    {
        private static LanguageProvider current;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public static LanguageProvider currentLanguage
        {
            get
            {
                if (current == null)
                {
                    current = new LanguageProvider();
                    foreach (string line in Resources.Load<TextAsset>("Language").text.Split('\n'))
                    {
                        int split = line.IndexOf('=');
                        if (split > 0)
                        {
                            current.texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
                        }
                    }
                }
                return current;
            }
        }

        public string getText(string key)
        {
            return texts[key];
        }
    }
}
