/*
 * Wraps a Dictionary with lookups that return a fallback instead of throwing, an upsert through
 * Set, and access by position through GetAt. Clear and DeleteContents do the same thing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmetor.shared;

public class HashTable<tKey, tValue>
{
	public HashTable()
	{
		this.m_dict = new Dictionary<tKey, tValue>();
	}

	public HashTable(int capacity)
	{
		this.m_dict = new Dictionary<tKey, tValue>(capacity);
	}

	public void Clear()
	{
		this.m_dict.Clear();
	}

	public void DeleteContents()
	{
		this.m_dict.Clear();
	}

	public bool ContainsKey(tKey key)
	{
		return this.m_dict.ContainsKey(key);
	}

	/// <summary>
	/// A missing key yields default(tValue), so this cannot tell a missing key from a stored
	/// default. Use GetValue with a fallback or ContainsKey to check.
	/// </summary>
	public tValue Get(tKey key)
	{
		if (this.m_dict.ContainsKey(key))
		{
			return this.m_dict[key];
		}
		return default(tValue);
	}

	public tValue GetValue(tKey key)
	{
		return this.Get(key);
	}

	public tValue GetValue(tKey key, tValue defaultVal)
	{
		if (this.m_dict.ContainsKey(key))
		{
			return this.Get(key);
		}
		return defaultVal;
	}

	public tValue GetValueAt(int index)
	{
		tKey key;
		return this.GetAt(index, out key);
	}

	public void Set(tKey key, tValue value)
	{
		if (this.m_dict.ContainsKey(key))
		{
			this.m_dict[key] = value;
			return;
		}
		this.Add(key, value);
	}

	public void Add(tKey key, tValue value)
	{
		// Add throws ArgumentException on a duplicate key, while Set overwrites it.
		this.m_dict.Add(key, value);
	}

	public void Remove(tKey key)
	{
		if (this.m_dict.ContainsKey(key))
		{
			this.m_dict.Remove(key);
		}
	}

	public tValue GetAt(int index, out tKey key)
	{
		// The key list is rebuilt on every call, and the position follows Dictionary enumeration
		// order. An index outside 0..Count()-1 throws ArgumentOutOfRangeException.
		List<tKey> list = this.m_dict.Keys.ToList<tKey>();
		key = list[index];
		return this.m_dict[key];
	}

	public int Count()
	{
		return this.m_dict.Count;
	}

	public void ToKeys(ref CVector<tKey> vec)
	{
		vec = new CVector<tKey>(this.Count(), this.m_dict.Keys.ToArray<tKey>());
	}

	private Dictionary<tKey, tValue> m_dict;
}
