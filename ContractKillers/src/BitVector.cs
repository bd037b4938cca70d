using com.zenmetor.shared;

/// <summary>
/// A row of bits read from a resource stream, packed 8 to a byte.
/// </summary>
public class BitVector
{
    private byte[] m_bits;

    /// <summary>
    /// Reads the bytes for count bits: (count + 7) / 8 of them.
    /// </summary>
    public void Init(uint count, CArrayInputStream dis)
    {
        m_bits = new byte[(count + 7) / 8];
        dis.Read(m_bits, (uint)m_bits.Length);
    }
}
