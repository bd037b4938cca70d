namespace com.zenmetor.shared
{
    /// <summary>
    /// The linear part of a 2D transform in 16.16 fixed point: x' = m_a*x + m_c*y, y' = m_b*x + m_d*y.
    /// </summary>
    public class CMatrix2d
    {
        public int m_a = 0x10000, m_b, m_c, m_d = 0x10000;
    }
}
