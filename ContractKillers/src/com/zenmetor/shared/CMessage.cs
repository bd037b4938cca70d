namespace com.zenmetor.shared
{
    /// <summary>
    /// An event with a sender and typed parameters. Run hands it to every listener registered for
    /// its id, in the order they registered.
    /// </summary>
    public class CMessage : CEvent
    {
        /// <summary>
        /// One value of a message: m_type names the kind of data (a hash), m_data holds it.
        /// </summary>
        public class Parameter
        {
            public enum Access
            {
                CONSTANT,
                VARIABLE
            }

            public uint m_type;
            public Access m_access;
            public uint m_data;

            public Parameter(uint type, Access access, uint data)
            {
                m_type = type;
                m_access = access;
                m_data = data;
            }
        }

        protected object m_sender;
        protected uint m_flags;
        protected Parameter[] m_parameters;

        /// <summary>
        /// count says how many of the parameters that follow the message carries.
        /// </summary>
        public CMessage(object sender, uint id, uint flags, int count, params Parameter[] parameters)
            : base(id)
        {
            m_sender = sender;
            m_flags = flags;
            m_parameters = new Parameter[count];
            for (int i = 0; i < count; i++)
            {
                m_parameters[i] = parameters[i];
            }
        }

        public Parameter GetParameter(int index)
        {
            return m_parameters[index];
        }

        /// <summary>
        /// Delivers the message at once to the listeners of its id. Returns true when one of them
        /// reported it handled.
        /// </summary>
        public bool Run()
        {
            return CEventListener.Dispatch(this);
        }
    }
}
