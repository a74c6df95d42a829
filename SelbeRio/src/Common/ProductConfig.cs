/*
 * Builds one ProductConfig from the ProductConfig text resource on the first getInstance call and
 * returns that same object afterwards. The update check reads UPDATE_SERVER and VERSION from it,
 * and the purchase box reads PRODUCT_ID and ACTIVATION_SERVER.
 */
using System.Collections.Generic;
using SelbeRio.Common;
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
                // All four keys must be present, because the dictionary indexer throws
                // KeyNotFoundException for a missing one and then nothing is cached.
                Dictionary<string, string> values = StringUtils.ReadKeyValues(Resources.Load<TextAsset>("ProductConfig").text);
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
