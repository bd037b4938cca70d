using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Growable array in the manner of Java's Vector. Elements are compared with Equals.
    /// </summary>
    public class CVector<T> : IEnumerable<T>
    {
        private List<T> m_data;

        public CVector() { m_data = new List<T>(); }

        /// <summary>
        /// Takes the first size elements of data.
        /// </summary>
        public CVector(int size, T[] data)
        {
            m_data = new List<T>(size);
            for (int i = 0; i < size; i++)
                m_data.Add(data[i]);
        }

        public int Size() { return m_data.Count; }
        public bool IsEmpty() { return m_data.Count == 0; }

        /// <summary>
        /// The element itself, not a copy: for a struct T, ElementAt(i).Move(...) changes the stored
        /// element.
        /// </summary>
        public ref T ElementAt(int i) { return ref CollectionsMarshal.AsSpan(m_data)[i]; }
        public T Get(int i) { return m_data[i]; }
        public T FirstElement() { return m_data[0]; }
        public T LastElement() { return m_data[m_data.Count - 1]; }
        public void Set(int i, T item) { m_data[i] = item; }

        public ref T this[int i] { get { return ref CollectionsMarshal.AsSpan(m_data)[i]; } }
        public ref T this[uint i] { get { return ref CollectionsMarshal.AsSpan(m_data)[(int)i]; } }

        public void AddElement(T item) { m_data.Add(item); }
        public void Add(T item) { m_data.Add(item); }
        public void AddAll(CVector<T> other) { m_data.AddRange(other.m_data); }

        /// <summary>
        /// Inserts at index, moving the element there and all after it one place up.
        /// </summary>
        public void InsertElementAt(T item, int index) { m_data.Insert(index, item); }

        public void RemoveElementAt(int index) { m_data.RemoveAt(index); }
        public void RemoveAt(int index) { m_data.RemoveAt(index); }

        /// <summary>
        /// Removes the first element equal to item; false if there is none.
        /// </summary>
        public bool RemoveElement(T item) { return m_data.Remove(item); }

        /// <summary>
        /// Removes every element that is also in other.
        /// </summary>
        public void RemoveAll(CVector<T> other) { m_data.RemoveAll(other.m_data.Contains); }

        public void RemoveAllElements() { m_data.Clear(); }
        public void Clear() { m_data.Clear(); }

        public bool Contains(T item) { return m_data.Contains(item); }
        public int IndexOf(T item) { return m_data.IndexOf(item); }

        /// <summary>
        /// Index of the first element equal to item at or after start, or -1.
        /// </summary>
        public int IndexOf(int start, T item) { return m_data.IndexOf(item, start); }

        /// <summary>
        /// Cuts the vector to size elements, or fills it up to size with default values.
        /// </summary>
        public void SetSize(int size)
        {
            if (size < m_data.Count)
                m_data.RemoveRange(size, m_data.Count - size);
            else
                while (m_data.Count < size)
                    m_data.Add(default(T));
        }

        public void EnsureCapacity(int capacity)
        {
            if (m_data.Capacity < capacity)
                m_data.Capacity = capacity;
        }

        public void TrimToSize() { m_data.TrimExcess(); }

        /// <summary>
        /// Reverses the order of the elements.
        /// </summary>
        public void Revert() { m_data.Reverse(); }

        /// <summary>
        /// A copy of the elements, exactly Size() long.
        /// </summary>
        public T[] GetArrayPtr() { return m_data.ToArray(); }

        public IEnumerator<T> GetEnumerator() { return m_data.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_data.GetEnumerator(); }

        public static implicit operator CVector<T>(T[] data) { return data == null ? null : new CVector<T>(data.Length, data); }
    }
}
