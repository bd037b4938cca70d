using System;

namespace com.zenmetor.shared
{
    public static class DHUtility
    {
        /// <summary>
        /// Calls body with each index from fromInclusive up to toExclusive, in order.
        /// </summary>
        public static void For(int fromInclusive, int toExclusive, Action<int> body)
        {
            for (int i = fromInclusive; i < toExclusive; i++)
                body(i);
        }
    }
}
