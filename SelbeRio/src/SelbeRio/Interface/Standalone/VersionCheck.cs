/*
 * Fetches the update server's key-value document once, on the first read of State, and caches the
 * outcome, including ERROR, for the rest of the run. The request blocks the reading thread for up
 * to 10 seconds. LastResponse holds the parsed server data once parsing reaches it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Common;
using SelbeRio.Common;
using UnityEngine;

namespace SelbeRio.Interface.Standalone
{
    /// <summary>
    /// The update server's version document (VERSION, URL, SIZE lines) compared with the app's
    /// version; the server is asked once, when State is first read.
    /// </summary>
    public static class VersionCheck
    {
        public class VersionData
        {
            public string Version;
            public string URL;
            public long Size;

            public bool IsValid()
            {
                // An absolute URL with SIZE 1048576 is valid, whereas a missing URL or SIZE leaves
                // null or 0 and fails.
                return Uri.TryCreate(URL, UriKind.Absolute, out _) && Size > 0;
            }
        }

        public class Response
        {
            public VersionData Data;
        }

        private static VersionCheckState? state;

        public static Response LastResponse { get; private set; }

        public static VersionCheckState State
        {
            get
            {
                if (state == null)
                {
                    state = Check();
                }
                return state.Value;
            }
        }

        private static VersionCheckState Check()
        {
            try
            {
                string document;
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    document = client.GetStringAsync(ProductConfig.getInstance().UPDATE_SERVER).Result;
                }
                Dictionary<string, string> values = StringUtils.ReadKeyValues(document);
                // VERSION is required, and its absence throws and gives ERROR. URL and SIZE are
                // optional, and an unparsable SIZE stays 0.
                var data = new VersionData { Version = values["VERSION"] };
                values.TryGetValue("URL", out data.URL);
                string size;
                if (values.TryGetValue("SIZE", out size))
                {
                    long.TryParse(size, out data.Size);
                }
                LastResponse = new Response { Data = data };
                // System.Version compares numerically by part, so 1.10 is newer than 1.9. A
                // malformed version throws and gives ERROR, with LastResponse already set.
                return new Version(data.Version) > new Version(ProductConfig.getInstance().VERSION)
                    ? VersionCheckState.NEWER_ON_SERVER
                    : VersionCheckState.UP_TO_DATE;
            }
            catch (Exception e)
            {
                Debug.Log("[UPDATE]Version check failed: " + e.Message);
                return VersionCheckState.ERROR;
            }
        }
    }
}
