/*
 * Reads values from a byte array in big-endian order, the layout of Java's DataOutputStream,
 * advancing one shared cursor on each read. Every multi-byte read is built from readByte, so
 * values must be read in the order they were written.
 */
using System;
using System.Linq;
using System.Text;
using com.zenmetor.shared;

public class JDataInputStream {
    private byte[] m_data;
    private int m_curPos;
    private int m_size;
    private bool m_versionConflict;

    public JDataInputStream(byte[] data, int size)
    {
        m_data = data;
        m_curPos = 0;
        m_size = size;
        m_versionConflict = false;
    }
    public JDataInputStream(com.zenmetor.shared.CBinary p_cb)
    {
        m_data = p_cb.GetData();
        m_curPos = 0;
        m_size = (int)p_cb.GetSize();
    }
    public void Dispose()
    {

    }

    /// <summary>
    /// This counts the bytes left between the cursor and the size given at construction, not the
    /// array length.
    /// </summary>
    public uint available()
    {
        return (uint)(m_size - m_curPos);
    }

    public byte readByte()
    {
        byte data = m_data[m_curPos];
        m_curPos++;
        return data;
    }

    public short readShort()
    {
        short value;
        // The high byte comes first, so the bytes 0x01 0x02 give 258.
        value = (short)(readByte() << 8);
        value = (short)(value | (short)(readByte() & 0xFF));
        return value;
    }

    public int readUnsignedShort()
    {
        return readShort() & 0xFFFF; ;
    }

    public int readInt()
    {
        int value;
        // Two unsigned halves are read, high half first, so the bytes 00 00 01 02 give 258. The
        // mask in readUnsignedShort keeps a negative low half from setting the top bits.
        value = readUnsignedShort() << 16;
        value = value | readUnsignedShort();
        return value;
    }

    public String readUTF()
    {
        CVector<byte> vect = new CVector<byte>();
        byte ch;
        do
        {
            ch = readByte();
            vect.AddElement(ch);
        } while (ch != 0);

        String val = "";
        for (int i = 0; i < vect.Size(); ++i)
        {
            val = StringFunctions.ChangeCharacter(val, i, (char)vect.ElementAt(i));
        }
        return val;
    }

    public String readWChar()
    {
        // A one-byte length prefix limits the string to 255 bytes, which GlobalFunctions.GetString
        // then decodes.
        int sz = readByte();
        String val = "";
        byte[] data = new byte[sz];
        read(data, (uint)sz);
        val = GlobalFunctions.GetString(data);
        return val;
    }

    public float readFloat()
    {
        uint readValue = (uint)readInt();

        float mantissa = 0;
        bool negative = (readValue & 0x80000000) != 0;
        // An IEEE 754 single is rebuilt from its bits: the 23 fraction bits plus the implied
        // leading 1.
        uint m_mantissa = (readValue & 0x7FFFFF) + 0x800000;

        // Bit k of the mantissa is weighted 2^(k−23), so the sum lies in [1, 2).
        for (uint i = 0x800000; i > 0;i >>= 1)
        {
          mantissa += (m_mantissa & 1) * 1.0f / i;
            m_mantissa >>= 1;
        }
        // For example, 0x3FC00000 has an exponent field of 127 and a fraction of 0x400000, giving
        // 1.5 × 2^0 = 1.5.
        int exponent = (int)((readValue & 0x7f800000) >> 23) - 127;
        float res = (float)(mantissa * System.Math.Pow(2, exponent));
        return negative ? -res : res;
    }

    public void read(byte[] dest, uint size)
    {
        for (uint i = 0; i < size; ++i)
        {
            dest[i] = readByte();
        }
    }

    private float pow(float val, int s)
    {
        if (s == 0)
        {
            return 1.0f;
        }
        else if (s > 0)
        {
            for (var i = 1; i < s; i++)
            {
                val *= 2;
            }
        }
        else
        {
            if (s == -127)
            {
                return 0.000000000000000000000000000000000000058774717541114375398436826861112f;
            }
            else
            {
                for (var i = s; i <= 0; i++)
                {
                    val *= 0.5f;
                }
            }
        }
        return val;
    }

    public bool versionConflict()
    {
        return m_versionConflict;
    }
};
