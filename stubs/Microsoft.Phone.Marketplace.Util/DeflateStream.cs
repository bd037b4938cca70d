// Stands in for Microsoft.Phone.Marketplace.Util.DeflateStream: hands on to System.IO.Compression.DeflateStream.
using System.IO;

namespace Microsoft.Phone.Marketplace.Util
{
    public enum CompressionMode
    {
        Decompress,
    }

    public class DeflateStream : System.IO.Compression.DeflateStream
    {
        public DeflateStream(Stream stream, CompressionMode mode)
            : base(stream, System.IO.Compression.CompressionMode.Decompress)
        {
        }

        // The caller reads a whole entry with one Read, so this fills the buffer unless the data ends first.
        public override int Read(byte[] buffer, int offset, int count)
        {
            int total = 0;
            int read;
            while (total < count && (read = base.Read(buffer, offset + total, count - total)) > 0)
            {
                total += read;
            }
            return total;
        }
    }
}
