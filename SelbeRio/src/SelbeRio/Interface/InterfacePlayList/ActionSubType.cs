/*
 * Two-value enumeration that tells VISUAL actions from NON_VISUAL ones.
 */
namespace SelbeRio.Interface.InterfacePlayList
{
    public enum ActionSubType
    {
        VISUAL,
        NON_VISUAL,
    }
}
