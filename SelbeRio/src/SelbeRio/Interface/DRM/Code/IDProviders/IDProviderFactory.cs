namespace SelbeRio.Interface.DRM.Code.IDProviders
{
    public static class IDProviderFactory
    {
        private static IDProviderBase overwritten;
        private static IDProviderBase defaultProvider;

        /// <summary>The provider in use: the overwriting one, else the default one.</summary>
        public static IDProviderBase Provider
        {
            get { return overwritten ?? (defaultProvider ?? (defaultProvider = new DefaultIDProvider())); }
        }

        /// <summary>Puts provider in use; null goes back to the default one.</summary>
        public static void OverwrideProvider(IDProviderBase provider)
        {
            overwritten = provider;
        }
    }
}
