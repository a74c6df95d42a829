/*
 * The outcome of VersionCheck; ERROR covers network, timeout and parse failures alike.
 */
namespace SelbeRio.Interface.Standalone
{
    public enum VersionCheckState
    {
        NEWER_ON_SERVER,
        UP_TO_DATE,
        ERROR,
    }
}
