using System;
using System.Security.Cryptography;
using System.Text;

namespace SelbeRio.Interface.DRM.Code.IDProviders
{
    /// <summary>
    /// Hardware values a fingerprint is built from; each array holds one entry per device.
    /// </summary>
    public class HWHashRep
    {
        public string[] CPUName;
        public string[] DiskSerial;
        public string[] GPUName;
        public string[] RAMCapacity;
        public string[] UUID;
        public string[] MacAddress;

        /// <summary>
        /// The values joined in a fixed order, hashed (SHA-256, hex) when hashed is true, prefixed
        /// with the source they were read from.
        /// </summary>
        public string ToString(bool hashed, bool fromPowerShell)
        {
            string[][] parts = { CPUName, DiskSerial, GPUName, RAMCapacity, UUID, MacAddress };
            string joined = string.Join(";", Array.ConvertAll(parts, p => string.Join(",", p ?? new string[0])));
            if (hashed)
            {
                using (var sha = SHA256.Create())
                {
                    joined = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(joined))).Replace("-", "");
                }
            }
            return (fromPowerShell ? "PS:" : "WMIC:") + joined;
        }
    }
}
