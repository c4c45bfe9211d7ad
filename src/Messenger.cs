using System;
using System.Collections.Generic;

namespace JALTARIO
{
    /// <summary>
    /// Events by name, e.g. "event_unlock_level" after a purchase unlocks levels. Removing a
    /// listener that was never added does nothing.
    /// </summary>
    public static class Messenger
    {
        static Dictionary<string, Action> s_Events = new Dictionary<string, Action>();

        public static void AddListener(string eventType, Action handler)
        {
            Action listeners;
            s_Events.TryGetValue(eventType, out listeners);
            s_Events[eventType] = listeners + handler;
        }

        public static void RemoveListener(string eventType, Action handler)
        {
            Action listeners;
            if (s_Events.TryGetValue(eventType, out listeners))
            {
                s_Events[eventType] = listeners - handler;
            }
        }

        public static void Broadcast(string eventType)
        {
            Action listeners;
            if (s_Events.TryGetValue(eventType, out listeners) && listeners != null)
            {
                listeners();
            }
        }
    }
}
