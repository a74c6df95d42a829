/*
 * Enumeration of the two element kinds, LESSON and GAME.
 */
namespace SelbeRio.Interface.CapitolInterface
{
    public enum CapElementType
    {
        LESSON,
        GAME,
    }
}
