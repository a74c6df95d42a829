using System;

namespace SelbeRio.Interface.DRM.Code.IDProviders
{
    /// <summary>
    /// Source of a machine fingerprint; RequestID answers later through listeners.
    /// </summary>
    public abstract class IDProviderBase
    {
        public const string INVALID_ID = "INVALID_ID";

        public event Action<string> listeners;

        public abstract void RequestID();

        public abstract PlatformIDType GetIDType();

        protected void DispatchIDRecived(string id)
        {
            listeners?.Invoke(id);
        }
    }
}
