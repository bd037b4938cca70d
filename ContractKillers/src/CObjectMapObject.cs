/*
 * Stores an object node of a value tree as two parallel vectors, keys and values at matching
 * indexes, which addEntry grows together. getEntry casts both sides to CStrChar, scans linearly
 * and returns the first match or null. A duplicate key added later can therefore be reached only
 * by index. clone clones each value and gives the copy no parent.
 */
using com.zenmetor.shared;

public class CObjectMapObject: CObjectMapValue
{
	public CObjectMapValue parent;
	private CVector<CObjectMapValue> m_values = new CVector<CObjectMapValue>();
	private CVector<CStrWChar> m_keys =  new CVector<CStrWChar>();

	public CObjectMapObject()
	{
		parent = null;
	}

	public override void Dispose() 
	{
		for (int i = (int)(m_values.Size() - 1); i >= 0; --i)
		{
		}
	}

	public override CObjectMapValue clone()
	{
		CObjectMapObject value = new CObjectMapObject();
		for (int i = 0; i < m_values.Size(); i++)
		{
			// Values are cloned one by one; the clone gets its own key list below.
			value.m_values.AddElement(m_values.ElementAt(i).clone());
		}

		value.m_keys.AddAll(m_keys);
		value.parent = null;
		return value;
	}

	public override CObjectMapValue.CObjectMapType getType()
	{
		return CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT;
	}

	public void addEntry(CStrWChar key, CObjectMapValue value)
	{
		m_keys.AddElement(key);
		m_values.AddElement(value);
	}

	public CObjectMapValue getEntry(CStrWChar key)
	{
		CObjectMapValue value = null;
		for (int i = 0; i < m_keys.Size(); i++)
		{
			if ((CStrChar)m_keys.ElementAt(i) == (CStrChar)key)
			{
				value = m_values.ElementAt(i);
				break;
			}
		}
		return value;
	}

	public CStrWChar getKeyAt(int index)
	{
		return m_keys.ElementAt(index);
	}

	public CObjectMapValue getValueAt(int index)
	{
		return m_values.ElementAt(index);
	}

	public int getLength()
	{
		return m_values.Size();
	}
}
