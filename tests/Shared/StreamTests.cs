/*
 * Writes numbers and strings through array-backed streams and reads them back. The checks cover
 * the exact bytes each byte order produces and the fail flag on a write or read that overflows.
 * They also cover the modified UTF-8 string forms with a 16-bit length and the gServe 32-bit
 * length.
 */
using com.zenmetor.shared;
using Xunit;

namespace Tests.Shared
{
    public class StreamTests
    {
        [Fact]
        public void NumbersFollowTheStreamByteOrder()
        {
            byte[] little = new byte[6];
            CArrayOutputStream o = new CArrayOutputStream();
            o.Open(little, 6);
            o.WriteInt32(0x01020304);
            o.WriteInt16(-2);
            // Little-endian is the default: 0x01020304 goes out low byte first, and -2 as a 16-bit
            // value is 0xFFFE, written FE FF.
            Assert.Equal(new byte[] { 4, 3, 2, 1, 0xFE, 0xFF }, little);

            byte[] big = new byte[6];
            // Reopening on a new buffer starts writing at its first byte, as the big-endian
            // assertion shows.
            o.Open(big, 6);
            o.m_BigEndian = true;
            o.WriteInt32(0x01020304);
            o.WriteInt16(-2);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 0xFF, 0xFE }, big);

            // A write that does not fit fails and leaves the buffer alone.
            o.WriteUInt8(9);
            Assert.True(o.GetFail());

            CArrayInputStream i = new CArrayInputStream();
            i.Open(big, 6);
            // As the assertion shows, SetEndian(false) reads the most significant byte first,
            // matching the big-endian bytes.
            i.SetEndian(false);
            Assert.Equal(0x01020304, i.ReadInt32());
            Assert.Equal(-2, i.ReadInt16());
            // A seventh byte lies past the 6-byte buffer, so this read yields 0 and sets the fail
            // flag.
            Assert.Equal(0, i.ReadUInt8());
            Assert.True(i.GetFail());
        }

        [Fact]
        public void JMUtfIsModifiedUtf8WithA16BitLength()
        {
            string text = "a\u00e9\0\u20ac";
            byte[] buf = new byte[16];
            CArrayOutputStream o = new CArrayOutputStream();
            o.Open(buf, 16);
            o.m_bigEndian = true;
            o.WriteJMUtf(text);
            // 'a' 1 byte, 'é' 2, '\0' as C0 80, '€' 3: 8 bytes after the length.
            Assert.Equal(new byte[] { 0, 8, 0x61, 0xC3, 0xA9, 0xC0, 0x80, 0xE2, 0x82, 0xAC }, buf[..10]);

            CArrayInputStream i = new CArrayInputStream();
            i.Open(buf, 16);
            i.m_bigEndian = true;
            char[] chars = new char[10];
            // The result counts characters, 4, not the 8 encoded bytes.
            Assert.Equal(4u, i.ReadJMUtf(chars, 10));
            Assert.Equal(text, new string(chars, 0, 4));

            // The gServe 32-bit form reads back what it wrote, whatever the stream's order.
            CArrayOutputStream_gServe og = new CArrayOutputStream_gServe();
            og.Open(buf, 16);
            og.WriteJMUtf32("x\u00e9".ToCharArray());
            // The 32-bit length 3 counts bytes: one for 'x' and two for 'é'.
            Assert.Equal(new byte[] { 0, 0, 0, 3, 0x78, 0xC3, 0xA9 }, buf[..7]);
            CArrayInputStream_gServe ig = new CArrayInputStream_gServe();
            ig.Open(buf, 16);
            Assert.Equal(2u, ig.ReadJMUtf32(chars, 10));
            Assert.Equal("x\u00e9", new string(chars, 0, 2));
        }
    }
}
