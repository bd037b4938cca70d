/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

using com.zenmetor.shared;

/// <summary>
/// Reads one length-prefixed text field. ReadJMUtf32 switches the stream to big-endian, reads a
/// 32-bit length, and then restores the caller's byte order. It then hands that length, the output
/// buffer and its size to ReadUtf8 and returns ReadUtf8's result. It reads the layout WriteJMUtf32
/// writes, where the prefix is a UTF-8 byte count.
/// </summary>
public class CArrayInputStream_gServe : CArrayInputStream
{
    // fill the output buffer w/a gServe length prefixed JM-UTF32-formatted TEXT and return the size in bytes processed, 
    // up to the number of elements in the buffer
    // **********************************************************
    // ALERT!!!  The given output buffer MUST be (szLen+1)*4 !!!
    // **********************************************************
    public uint ReadJMUtf32(char[] szOut, uint buflen)
    {
        // read the length prefix (gserve sends in big endian)
        bool oldEndian = m_bigEndian;
        m_bigEndian = true;
        uint szLen = (uint)base.ReadUInt32();
        m_bigEndian = oldEndian;

        // read up to the given max 
        return base.ReadUtf8(szLen, szOut, buflen);
    }
}
