/*
 * Stores up to a fixed number of items in an array allocated once by reserve. push_back appends
 * while room remains, remove_at fills the gap with the last item, and clear only resets the count
 * so the array is reused. When a GlobalFunctions.CHECK condition fails, the call returns without
 * changing the vector.
 */
using System;
using com.zenmetor.shared;
using DorreVan;
using Microsoft.Xna.Framework.Graphics;

namespace ContractKillers
{
    class CFixedVector<T>
    {
        private T[] m_pData;
        private int m_size;  // vector size ( how many elements in the vector? )
        private int m_capacity; // internal buffer size ( for how many element was buffer allocated? )

        public CFixedVector()
        {
            m_pData = null;
            m_size = 0;
            m_capacity = 0;
        }

        public virtual void Dispose()
        {
            m_pData = null;
        }

        /// <summary>
        /// Works only once and only with a positive capacity; a second call, or a value of zero or
        /// less, leaves the vector as it was.
        /// </summary>
        public void reserve(int capacity)
        {
            if (!GlobalFunctions.CHECK((capacity > 0), "Capacity must be more than zero"))
            {
                return;
            }

            if (!GlobalFunctions.CHECK((m_pData == null), "Repeated initialization"))
            {
                return;
            }

            m_pData = new T[capacity];

            if (m_pData != null)
            {
                m_capacity = capacity;
            }
        }

        /// <summary>
        /// Leaves the array and the capacity in place; old items stay in the array until they are
        /// overwritten.
        /// </summary>
        public void clear()
        {
            m_size = 0;
        }

        /// <summary>
        /// Before reserve the capacity is 0, so every push fails the check.
        /// </summary>
        public void push_back(T item)
        {
            if (!GlobalFunctions.CHECK((m_size < m_capacity), "FixedVector overflow"))
            {
                return;
            }

            m_pData[m_size] = item;
            m_size++;
        }

        public void remove_at(int pos)
        {
            if (!GlobalFunctions.CHECK((pos >= 0 && pos < m_size), "Index out of range"))
            {
                return;
            }

            // Order is not kept: removing index 1 from a, b, c, d copies d into that position,
            // giving a, d, c.
            if (m_size > 1)
            {
                // move the last element at the position
                m_pData[pos] = m_pData[m_size - 1];
            }
            m_size--;
        }

        public T this[int pos]
        {// Indexer declaration
            get
            {
                if (!GlobalFunctions.CHECK((pos >= 0 && pos < m_size), "Index out of range"))
                {
                    return m_pData[pos];
                }
                return m_pData[pos];
            }
        }

        public int size()
        {
            return m_size;
        }

        public bool IsEmpty()
        {
            return m_size <= 0;
        }
    }

}
