using System;

namespace com.zenmetor.shared
{
    /// <summary>
    /// The game's one random number generator.
    /// </summary>
    public class CRandGen
    {
        private static CRandGen s_instance;

        private Random m_random = new Random();

        public static CRandGen GetInstance()
        {
            if (s_instance == null)
                s_instance = new CRandGen();
            return s_instance;
        }

        /// <summary>
        /// A number from 0 to max - 1 (0 when max is 0).
        /// </summary>
        public uint GetRand(long max)
        {
            return (uint)m_random.NextInt64(max);
        }

        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public int GetRandRange(long min, long max)
        {
            if (max <= min)
                return (int)min;
            return (int)m_random.NextInt64(min, max + 1);
        }
    }
}
