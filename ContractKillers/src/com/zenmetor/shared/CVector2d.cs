namespace com.zenmetor.shared
{
    /// <summary>
    /// A 2D vector in 16.16 fixed point.
    /// </summary>
    public class CVector2d
    {
        public int m_i, m_j;

        public CVector2d()
        {
        }

        public CVector2d(CVector2d v)
        {
            m_i = v.m_i;
            m_j = v.m_j;
        }
    }
}
