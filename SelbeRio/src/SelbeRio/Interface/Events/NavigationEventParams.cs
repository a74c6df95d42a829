/*
 * Immutable description of a navigation request: the event kind, target kind and target name are
 * set once in the constructor and never change.
 */
namespace SelbeRio.Interface.Events
{
    public class NavigationEventParams
    {
        public enum EventType
        {
            START,
        }

        public enum NavigationTargetType
        {
            CAPITOL,
        }

        public readonly EventType eventType;
        public readonly NavigationTargetType targetType;
        public readonly string targetName;

        public NavigationEventParams(EventType eventType, NavigationTargetType targetType, string targetName)
        {
            this.eventType = eventType;
            this.targetType = targetType;
            this.targetName = targetName;
        }
    }
}
