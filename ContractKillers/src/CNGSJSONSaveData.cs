/*
 * Groups the fields of a JSON save record: version, data bytes and size, CRC, padding and mask.
 */
using com.zenmetor.shared;

public struct CNGSJSONSaveData
{
	public uint m_now;

	public int m_version;

	public int m_datasize;

	public uint m_crc;

	public int m_paddingsize;

	public byte[] m_data;

	public uint m_buffersize;

	public CStrWChar mask;
}
