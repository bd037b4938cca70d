/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

using com.zenmetor.shared;

/// <summary>
/// Writes text as a big-endian 32-bit UTF-8 byte count followed by those bytes, the layout
/// ReadJMUtf32 reads back. The stream's own byte order is restored right after the prefix.
/// </summary>
public class CArrayOutputStream_gServe : CArrayOutputStream
{
    // write the buffer w/a length prefix as BIG ENDIAN!! 
    public void WriteJMUtf32(char[] wszText)
    {
        // A null array writes nothing, not even a zero prefix.
        if (wszText != null)
        {
            // write length prefix: the UTF-8 byte count, which ReadJMUtf32 reads back
            byte[] szOutBytes8 = System.Text.Encoding.UTF8.GetBytes(wszText);
            // The prefix counts bytes, not chars: "né" is two chars but three bytes.
            uint szLen32 = (uint)szOutBytes8.Length;
            bool oldEndian = m_bigEndian;
            m_bigEndian = true;
            base.WriteUInt32(szLen32);
            m_bigEndian = oldEndian;

            // write the text
            base.Write(szOutBytes8, (uint)szOutBytes8.Length);
        }
    }
}
