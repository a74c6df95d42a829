using System;
using System.IO;

namespace SelbeRio.Interface.DRM.Code.IDProviders
{
    /// <summary>
    /// Fingerprint of this machine from its name and machine id; answers at once.
    /// </summary>
    public class DefaultIDProvider : IDProviderBase
    {
        private readonly PlatformIDType idType = PlatformIDType.CreateNew("HW_ID", true);

        public override void RequestID()
        {
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : "";
            var hw = new HWHashRep { UUID = new[] { Environment.MachineName, machineId } };
            DispatchIDRecived(hw.ToString(true, false));
        }

        public override PlatformIDType GetIDType()
        {
            return idType;
        }
    }
}
