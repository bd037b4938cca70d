/*
 * Keeps a growable array together with a separate count of used slots. Add grows the capacity
 * through EnsureCapacity, which steps through 2, 4, 8 and 16 and then doubles from 32, while
 * Resize and SetCount set the size directly. SetCount and RemoveAt clear the slots between the old
 * and new count, so no stale items stay beyond Count. RemoveAt fills the hole with the last item,
 * so the order of items is not kept. GetStorage exposes the backing array itself, which can be
 * longer than Count.
 */
namespace Support
{
    using System;

    internal sealed class ResizableList<T>
    {
        private T[] m_storage;
        private int m_count;

        public ResizableList()
        {
            this.m_storage = null;
            this.m_count = 0;
        }

        public void Resize(int capacity)
        {
            if (this.Capacity != capacity)
            {
                Array.Resize<T>(ref this.m_storage, capacity);
                // Shrinking below Count lowers the count as well, because Array.Resize drops the
                // trailing items; growing leaves the count unchanged.
                this.m_count = Math.Min(this.Count, capacity);
            }
        }

        private void EnsureCapacity(int required)
        {
            int current = this.Capacity;
            if (required > current)
            {
                // GrowCapacity rounds the request up, so repeated Adds reallocate only a few
                // times.
                this.Resize(GrowCapacity(required, current));
            }
        }

        public int Count
        {
            get { return this.m_count; }
        }

        public int Capacity
        {
            get { return (this.m_storage == null) ? 0 : this.m_storage.Length; }
        }

        public void SetCount(int count)
        {
            int current = this.Capacity;
            if (count > current)
            {
                this.Resize(count);
            }
            // Capacity is grown to exactly the requested count, without rounding, before the slots
            // are cleared.
            this.ApplyCount(count);
        }

        private void ApplyCount(int count)
        {
            int low = this.Count;
            int high = count;
            // Swaps the bounds so low..high is the range between the old and new count in either
            // direction. For example, going from Count 5 to 2 clears indices 2 to 4, and going
            // from 2 to 5 clears the same range.
            if (low > high)
            {
                high = low;
                low = count;
            }
            if (low < high)
            {
                // Newly exposed slots start at default, and dropped slots release their
                // references.
                Array.Clear(this.m_storage, low, high - low);
            }
            this.m_count = count;
        }

        public void Add(T item)
        {
            this.EnsureCapacity(this.Count + 1);
            this.m_storage[this.m_count] = item;
            this.m_count++;
        }

        public void RemoveAt(int index)
        {
            int last = this.Count - 1;
            // Copies the last item into the removed slot unless the removed slot is the last one.
            // Removing index 1 from A,B,C,D leaves A,D,C, and ApplyCount then clears the old last
            // slot.
            if (index < last)
            {
                this.m_storage[index] = this.m_storage[last];
            }
            this.ApplyCount(last);
        }

        public T this[int index]
        {
            get { return this.m_storage[index]; }
            set { this.m_storage[index] = value; }
        }

        public T Get(int index)
        {
            return this.m_storage[index];
        }

        public T[] GetStorage()
        {
            // Returns the live backing array, not a copy. Its Length is Capacity, and only the
            // first Count entries are in use.
            return this.m_storage;
        }

        /// <summary>
        /// Rounds a request up to the next step. For example, 3 gives 4, 9 gives 16, and 33 doubles
        /// 32 to 64.
        /// </summary>
        private static int GrowCapacity(int required, int current)
        {
            if (required <= current)
            {
                return current;
            }
            switch (required)
            {
                case 0:
                case 1:
                case 2:
                    return required;

                case 3:
                case 4:
                    return 4;

                case 5:
                case 6:
                case 7:
                case 8:
                    return 8;

                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    return 16;

                default:
                    int capacity = 32;
                    while (required > capacity)
                    {
                        capacity += capacity;
                    }
                    return capacity;
            }
        }
    }
}
