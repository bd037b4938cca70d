/*
 * Base for types that write themselves to a DataOutputStream and read themselves back from a
 * JDataInputStream. Static helpers give each primitive a fixed width. Bools and bytes take one
 * byte, shorts take two, and int, uint and float take four, with float stored through Fixed as
 * fixed-point. The generic overloads route boxed values to these helpers and treat any other type
 * as a four-byte int. The vector and array helpers write a count and then each element, and the
 * readers read that count and then the elements. No type tags are written, so reads must follow
 * exactly the order and types used when writing.
 */
using com.zenmetor.shared;

public abstract class Serializable
{
	public abstract void Serialize(DataOutputStream dos);

	public abstract void DeSerialize(JDataInputStream jdis);

	public static void SerializeValue(bool value, DataOutputStream dos)
	{
		dos.writeByte((byte)(value ? 1 : 0));
	}

	public static void SerializeValue(int value, DataOutputStream dos)
	{
		dos.writeInt(value);
	}

	public static void SerializeValue(float value, DataOutputStream dos)
	{
		// Floats are converted to fixed-point, so they come back at Fixed's precision rather than
		// bit-exact.
		dos.writeInt(Fixed.toFixed(value));
	}

	public static void SerializeValue(uint value, DataOutputStream dos)
	{
		// The cast keeps the bits: uint.MaxValue is written as -1 and turned back into
		// uint.MaxValue by the reader's cast.
		dos.writeInt((int)value);
	}

	public static void SerializeValue(short value, DataOutputStream dos)
	{
		dos.writeShort(value);
	}

	public static void SerializeValue(ushort value, DataOutputStream dos)
	{
		// 65535 is written as the short -1, and readUnsignedShort in the reader restores 65535.
		dos.writeShort((short)value);
	}

	public static void SerializeValue(sbyte value, DataOutputStream dos)
	{
		dos.writeByte((byte)value);
	}

	public static void SerializeValue(byte value, DataOutputStream dos)
	{
		dos.writeByte(value);
	}

	/// <summary>
	/// Fallback for other types, chiefly enums: the plain value types above go to their own
	/// overloads; anything else is unboxed as int, so T must box to an int or the cast throws.
	/// </summary>
	public static void SerializeValue<T>(T value, DataOutputStream dos)
	{
		// Plain ints have no branch of their own, but they reach the final writeInt and produce
		// the same four bytes.
		object boxed = value;
		if (boxed is bool) SerializeValue((bool)boxed, dos);
		else if (boxed is float) SerializeValue((float)boxed, dos);
		else if (boxed is uint) SerializeValue((uint)boxed, dos);
		else if (boxed is short) SerializeValue((short)boxed, dos);
		else if (boxed is ushort) SerializeValue((ushort)boxed, dos);
		else if (boxed is sbyte) SerializeValue((sbyte)boxed, dos);
		else if (boxed is byte) SerializeValue((byte)boxed, dos);
		else dos.writeInt((int)boxed);
	}

	public static void DeSerializeValue(ref bool value, JDataInputStream jdis)
	{
		value = (jdis.readByte() != 0) ? true : false;
	}

	public static void DeSerializeValue(ref int value, JDataInputStream jdis)
	{
		value = jdis.readInt();
	}

	public static void DeSerializeValue(ref float value, JDataInputStream jdis)
	{
		value = Fixed.toFloat(jdis.readInt());
	}

	public static void DeSerializeValue(ref uint value, JDataInputStream jdis)
	{
		value = (uint)jdis.readInt();
	}

	public static void DeSerializeValue(ref short value, JDataInputStream jdis)
	{
		value = jdis.readShort();
	}

	public static void DeSerializeValue(ref ushort value, JDataInputStream jdis)
	{
		value = (ushort)jdis.readUnsignedShort();
	}

	public static void DeSerializeValue(ref sbyte value, JDataInputStream jdis)
	{
		value = (sbyte)jdis.readByte();
	}

	public static void DeSerializeValue(ref byte value, JDataInputStream jdis)
	{
		value = (byte)jdis.readByte();
	}

	public static void DeSerializeValue<T>(ref T value, JDataInputStream jdis)
	{
		object boxed;
		if (typeof(T) == typeof(bool)) { bool v = false; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(float)) { float v = 0f; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(uint)) { uint v = 0; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(short)) { short v = 0; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(ushort)) { ushort v = 0; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(sbyte)) { sbyte v = 0; DeSerializeValue(ref v, jdis); boxed = v; }
		else if (typeof(T) == typeof(byte)) { byte v = 0; DeSerializeValue(ref v, jdis); boxed = v; }
		else boxed = jdis.readInt();
		// Types not listed above are read as a four-byte int, matching the writer's fallback.
		value = (T)boxed;
	}

	public void SERIALIZE_VECTOR<T>(com.zenmetor.shared.CVector<T> vec, DataOutputStream dos) where T : Serializable
	{
		dos.writeInt(vec.Size());
		for (int i = 0; i < vec.Size(); i++)
		{
			T item = vec.ElementAt(i);
			item.Serialize(dos);
		}
	}

	/// <summary>
	/// The extra bool picks this overload, which writes each element as a plain value instead of
	/// calling Serialize.
	/// </summary>
	public void SERIALIZE_VECTOR<T>(com.zenmetor.shared.CVector<T> vec, DataOutputStream dos, bool foo)
	{
		dos.writeInt(vec.Size());
		for (int i = 0; i < vec.Size(); i++)
		{
			SerializeValue(vec.ElementAt(i), dos);
		}
	}

	/// <summary>
	/// The given size, not the array length, sets how many leading elements are written. That same
	/// size is the count read back.
	/// </summary>
	public void SERIALIZE_ARRAY<T>(T[] arr, int size, DataOutputStream dos)
	{
		dos.writeInt(size);
		for (int i = 0; i < size; i++)
		{
			T value = arr[i];
			SerializeValue(value, dos);
		}
	}

	/// <summary>
	/// Items are appended without clearing the vector first, so any elements already in it are
	/// kept.
	/// </summary>
	public void DESERIALIZE_VECTOR<T>(ref com.zenmetor.shared.CVector<T> vec, JDataInputStream jdis) where T : Serializable, new()
	{
		int count = jdis.readInt();
		for (int i = 0; i < count; i++)
		{
			T item = new T();
			item.DeSerialize(jdis);
			vec.AddElement(item);
		}
	}

	public void DESERIALIZE_VECTOR<T>(ref com.zenmetor.shared.CVector<T> vec, JDataInputStream jdis, bool foo)
	{
		int count = jdis.readInt();
		for (int i = 0; i < count; i++)
		{
			T value = default(T);
			DeSerializeValue(ref value, jdis);
			vec.AddElement(value);
		}
	}

	public int DESERIALIZE_ARRAY<T>(ref T[] arr, JDataInputStream jdis)
	{
		int count = jdis.readInt();
		// A count of 0 leaves the array null rather than empty. The returned count tells callers
		// how many elements were read.
		arr = ((count == 0) ? null : new T[count]);
		for (int i = 0; i < count; i++)
		{
			T value = default(T);
			DeSerializeValue(ref value, jdis);
			arr[i] = value;
		}
		return count;
	}
}
