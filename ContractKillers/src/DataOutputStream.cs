using System;
using System.Text;
using com.zenmetor.shared;

/// <summary>
/// Collects bytes in big-endian order: the high part of a value is written first.
/// </summary>
public class DataOutputStream
{
    public enum wchar_format_t {
      TERMINATED = 0,
      NOT_TERMINATED = 1,
      SIZE_PRE_WRITTEN = 2
    }

    static byte MAX_STR_LEN = 255;

    private CVector<byte> m_vData = new CVector<byte>();

    public DataOutputStream()
    {

    }

    public void Dispose()
    {
    }

    public void clear()
    {
        m_vData.RemoveAllElements();
    }

    /*
     * write the data into the byte array
     *
     * @param buf byte[]
     * @return void
     */
    public void write(byte[] data, uint size)
    {
        m_vData.EnsureCapacity((int)(m_vData.Size() + size));
        for (uint n = 0; n < size; ++n)
            m_vData.AddElement(data[n]);
    }

    public void writeByte(byte data)
    {
        m_vData.AddElement(data);
    }
    /*
     * write a short value into the byte[]
     * Note: since all devices running OSE are big endian, it is assumed that
     * all the data which needs to travel to the network will be interpreted on
     * a big endian platform.
     *
     * @param msg short
     * @return void
     */
    public void writeShort(short data)
    {
        // Despite the names, vLow holds the high byte and is written first. Example: 0x1234 writes
        // 0x12, 0x34.
        byte vLow = (byte)(data >> 8);
        byte vHigh = (byte)(data & 0x00FF);
        writeByte(vLow);
        writeByte(vHigh);
    }

    /*
     * write a int value into the byte[]
     * Note: since all devices running OSE are big endian, it is assumed that
     * all the data which needs to travel to the network will be interpreted on
     * a big endian platform.
     *
     * @param msg int
     * @return void
     */
    public void writeInt(int data)
    {
        // Example: 0x01020304 writes 01 02 03 04. The cast to short keeps the bit pattern, so
        // negative halves still come out right.
        short vLow = (short)(data >> 16);
        short vHigh = (short)(data & 0x0000FFFF);
        writeShort(vLow);
        writeShort(vHigh);
    }

    /*
     * write a long value into the byte[]
     * Note: since all devices running OSE are big endian, it is assumed that
     * all the data which needs to travel to the network will be interpreted on
     * a big endian platform.
     *
     * @param msg int
     * @return void
     */
    public void writeLong(long data)
    {
        // Splits into two 32-bit halves, high half first, giving 8 bytes in big-endian order.
        int vLow = (int)(data >> 32);
        int vHigh = (int)(data & 0xFFFFFFFFL);
        writeInt(vLow);
        writeInt(vHigh);
    }

    public void writeChar(string szData)
    {
        // UTF-16 little-endian, 2 bytes per code unit, with no length prefix or terminator, unlike
        // the big-endian numbers.
        byte[] vConvertedData = System.Text.Encoding.Unicode.GetBytes(szData);
        for (int i = 0; i < vConvertedData.Length; i++)
            writeByte(vConvertedData[i]);
    }

    public byte[] GetData()
    {
        return m_vData.GetArrayPtr();
    }

    public UInt32 GetDataSize()
    {
        return (UInt32)(m_vData.Size());
    }
};
