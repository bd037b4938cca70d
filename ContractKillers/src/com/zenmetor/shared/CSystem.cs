using System.Collections.Generic;

namespace com.zenmetor.shared
{
    /// <summary>
    /// A set of named elements. Each element holds an object with its id, its type and flags;
    /// Run runs every element whose object is itself a system, in the order they were added.
    /// </summary>
    public class CSystem
    {
        public class Element
        {
            public uint m_id;
            public object m_object;
            public uint m_type;
            public uint m_flags;
        }

        protected List<Element> m_elements = new List<Element>();

        public Element CreateSystemElement(uint id, object obj, uint type)
        {
            return CreateSystemElement(id, obj, type, 0);
        }

        public Element CreateSystemElement(uint id, object obj, uint type, uint flags)
        {
            Element element = new Element();
            element.m_id = id;
            element.m_object = obj;
            element.m_type = type;
            element.m_flags = flags;
            return element;
        }

        public void Add(Element element)
        {
            m_elements.Add(element);
        }

        public virtual void Run()
        {
            foreach (Element element in m_elements.ToArray())
            {
                CSystem system = element.m_object as CSystem;
                if (system != null)
                {
                    system.Run();
                }
            }
        }
    }
}
