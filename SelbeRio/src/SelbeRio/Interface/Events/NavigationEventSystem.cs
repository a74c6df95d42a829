/*
 * A lazily created singleton that forwards navigation start requests to its listeners and, for a
 * START on a CAPITOL target, loads the Interface_Capitol scene through Navigator.
 */
using System;
using SelbeRio.Interface.Navigation;

namespace SelbeRio.Interface.Events
{
    public class NavigationEventSystem
    {
        private static NavigationEventSystem instance;

        public static NavigationEventSystem getInstance()
        {
            if (instance == null)
            {
                instance = new NavigationEventSystem();
            }
            return instance;
        }

        public event Action<NavigationEventParams> NavigationStart;

        /// <summary>
        /// Tells the listeners; a chapter start goes back to the chapter screen.
        /// </summary>
        public void dispatchNavivigationStartEvent(NavigationEventParams eventParams)
        {
            if (NavigationStart != null)
            {
                NavigationStart(eventParams);
            }

            // Listeners run first, and the scene load follows; Navigator drops that load if
            // another load is already running.
            if (eventParams.eventType == NavigationEventParams.EventType.START && eventParams.targetType == NavigationEventParams.NavigationTargetType.CAPITOL)
            {
                Navigator.getInstance().LoadLevel("Interface_Capitol");
            }
        }
    }
}
