/*
 * Event kinds sent to a MouseEventSystem; DOUBLE_CLICK always follows a CLICK.
 */
namespace SelbeRio.Events
{
    public enum MouseEventType
    {
        CLICK,
        DOUBLE_CLICK,
        ENTER,
        EXIT,
    }
}
