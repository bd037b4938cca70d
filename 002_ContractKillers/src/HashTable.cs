using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmetor.shared;

// Token: 0x02000069 RID: 105
public class HashTable<tKey, tValue>
{
	// Token: 0x060001C4 RID: 452 RVA: 0x00007728 File Offset: 0x00005928
	public HashTable()
	{
		this.m_dict = new Dictionary<tKey, tValue>();
	}

	// Token: 0x060001C5 RID: 453 RVA: 0x00007735 File Offset: 0x00005935
	public HashTable(int capacity)
	{
		this.m_dict = new Dictionary<tKey, tValue>(capacity);
	}

	// Token: 0x060001C6 RID: 454 RVA: 0x00007742 File Offset: 0x00005942
	public void Clear()
	{
		this.m_dict.Clear();
	}

	// Token: 0x060001C7 RID: 455 RVA: 0x0000774F File Offset: 0x0000594F
	public void DeleteContents()
	{
		this.m_dict.Clear();
	}

	// Token: 0x060001C8 RID: 456 RVA: 0x0000775C File Offset: 0x0000595C
	public bool ContainsKey(tKey key)
	{
		return this.m_dict.ContainsKey(key);
	}

	// Token: 0x060001C9 RID: 457 RVA: 0x0000776A File Offset: 0x0000596A
	public tValue Get(tKey key)
	{
		// A missing key returns default(tValue), null or zero, which looks the same as a stored
		// default. Use ContainsKey or the two-argument GetValue to tell them apart.
		if (this.m_dict.ContainsKey(key))
		{
			return this.m_dict[key];
		}
		return default(tValue);
	}

	// Token: 0x060001CA RID: 458 RVA: 0x0000778E File Offset: 0x0000598E
	public tValue GetValue(tKey key)
	{
		return this.Get(key);
	}

	// Token: 0x060001CB RID: 459 RVA: 0x00007797 File Offset: 0x00005997
	public tValue GetValue(tKey key, tValue defaultVal)
	{
		if (this.m_dict.ContainsKey(key))
		{
			return this.Get(key);
		}
		return defaultVal;
	}

	// Token: 0x060001CC RID: 460 RVA: 0x000077B4 File Offset: 0x000059B4
	public tValue GetValueAt(int index)
	{
		tKey key;
		return this.GetAt(index, out key);
	}

	// Token: 0x060001CD RID: 461 RVA: 0x000077CB File Offset: 0x000059CB
	public void Set(tKey key, tValue value)
	{
		// Set overwrites an existing key and only inserts when the key is absent, so it never
		// throws on duplicates, unlike Add.
		if (this.m_dict.ContainsKey(key))
		{
			this.m_dict[key] = value;
			return;
		}
		this.Add(key, value);
	}

	// Token: 0x060001CE RID: 462 RVA: 0x000077DA File Offset: 0x000059DA
	public void Add(tKey key, tValue value)
	{
		// Dictionary.Add throws on a duplicate key, and also on a null key for reference key
		// types.
		this.m_dict.Add(key, value);
	}

	// Token: 0x060001CF RID: 463 RVA: 0x000077E9 File Offset: 0x000059E9
	public void Remove(tKey key)
	{
		// Removing a key that is not present does nothing.
		if (this.m_dict.ContainsKey(key))
		{
			this.m_dict.Remove(key);
		}
	}

	// Token: 0x060001D0 RID: 464 RVA: 0x00007808 File Offset: 0x00005A08
	public tValue GetAt(int index, out tKey key)
	{
		// Every call copies all keys, so cost grows with Count. Indexes follow the dictionary's
		// enumeration order. An index outside 0..Count-1 throws from the list indexer.
		List<tKey> list = this.m_dict.Keys.ToList<tKey>();
		key = list[index];
		return this.m_dict[key];
	}

	// Token: 0x060001D1 RID: 465 RVA: 0x0000783B File Offset: 0x00005A3B
	public int Count()
	{
		return this.m_dict.Count;
	}

	// Token: 0x060001D2 RID: 466 RVA: 0x00007848 File Offset: 0x00005A48
	public void ToKeys(ref CVector<tKey> vec)
	{
		// This replaces the caller's reference with a new vector and does not fill the one passed
		// in.
		vec = new CVector<tKey>(this.Count(), this.m_dict.Keys.ToArray<tKey>());
	}

	// Token: 0x040000D1 RID: 209
	private Dictionary<tKey, tValue> m_dict;
}
