using System.Collections.Generic;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Receives the messages of the event ids it registers for. Each listener has a key, an owner
    /// and a handler; the handler gets the event and the listener itself.
    /// </summary>
    public class CEventListener
    {
        public delegate bool CEventListerner_EventHandler(CEvent eventIn, object pData);

        // Listeners of each event id, in registration order.
        private static Dictionary<uint, List<CEventListener>> s_listeners = new Dictionary<uint, List<CEventListener>>();

        protected uint m_key;
        protected object m_owner;
        protected CEventListerner_EventHandler m_handler;
        protected List<uint> m_registered = new List<uint>();

        public CEventListener()
        {
        }

        public void Initialize(uint key, object owner, CEventListerner_EventHandler handler)
        {
            m_key = key;
            m_owner = owner;
            m_handler = handler;
        }

        public object GetOwner()
        {
            return m_owner;
        }

        public void Register(uint eventId)
        {
            List<CEventListener> list;
            if (!s_listeners.TryGetValue(eventId, out list))
            {
                list = new List<CEventListener>();
                s_listeners.Add(eventId, list);
            }
            if (!list.Contains(this))
            {
                list.Add(this);
                m_registered.Add(eventId);
            }
        }

        /// <summary>
        /// Registers every id of a list that ends with 0.
        /// </summary>
        public void Register(uint[] eventIds)
        {
            for (int i = 0; i < eventIds.Length && eventIds[i] != 0; i++)
            {
                Register(eventIds[i]);
            }
        }

        public void UnregisterAll()
        {
            foreach (uint id in m_registered)
            {
                s_listeners[id].Remove(this);
            }
            m_registered.Clear();
        }

        internal static bool Dispatch(CEvent eventIn)
        {
            List<CEventListener> list;
            if (!s_listeners.TryGetValue(eventIn.GetId(), out list))
            {
                return false;
            }
            bool handled = false;
            // A copy, so a handler may register or unregister while the event is delivered.
            foreach (CEventListener listener in list.ToArray())
            {
                if (listener.m_handler(eventIn, listener))
                {
                    handled = true;
                }
            }
            return handled;
        }
    }
}
