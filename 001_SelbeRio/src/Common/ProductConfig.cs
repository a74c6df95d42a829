using System.Collections.Generic;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// Product settings read once from the ProductConfig resource (KEY=value lines).
    /// </summary>
    public class ProductConfig
    {
        private static ProductConfig instance;

        public string PRODUCT_ID;
        public string VERSION;
        public string UPDATE_SERVER;
        public string ACTIVATION_SERVER;

        public static ProductConfig getInstance()
        {
            if (instance == null)
            {
                var values = new Dictionary<string, string>();
                foreach (string line in Resources.Load<TextAsset>("ProductConfig").text.Split('\n'))
                {
                    int split = line.IndexOf('=');
                    if (split > 0)
                    {
                        values[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                    }
                }
                instance = new ProductConfig
                {
                    PRODUCT_ID = values["PRODUCT_ID"],
                    VERSION = values["VERSION"],
                    UPDATE_SERVER = values["UPDATE_SERVER"],
                    ACTIVATION_SERVER = values["ACTIVATION_SERVER"],
                };
            }
            return instance;
        }
    }
}
