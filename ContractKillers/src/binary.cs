/// <summary>
/// A raw byte blob loaded through the ContentManager (Content.Load&lt;binary&gt;).
/// </summary>
public class binary
{
    public byte[] m_data;
}
