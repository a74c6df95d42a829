/*
 * Describes an ID type by name and primary flag; the values are set only through CreateNew and are
 * read-only afterwards.
 */
namespace SelbeRio.Interface.DRM.Code.IDProviders
{
    public class PlatformIDType
    {
        public string Name { get; private set; }
        public bool IsPrimary { get; private set; }

        public static PlatformIDType CreateNew(string name, bool isPrimary)
        {
            return new PlatformIDType { Name = name, IsPrimary = isPrimary };
        }
    }
}
