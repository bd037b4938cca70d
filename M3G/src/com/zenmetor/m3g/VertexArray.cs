/*
 * Holds per-vertex integer components, two to four values per vertex, stored as signed bytes or
 * signed 16-bit values, and turns them into the float vectors and colors that VertexBuffer entry
 * arrays carry. Data comes in through ReadContent, the constructors, SetValues or
 * SetComponentsClamped. The two setters end with MarkDirty, which calls Q on each registered
 * VertexBuffer owner and raises the dirty flag. ComputeMaxMagnitude rescans only while that flag
 * is set and caches the largest absolute component and, for three-component data, per-axis bounds;
 * ScaledMax and ScaledMin refresh that cache before reading it. The Copy, CopyScaled and Transform
 * methods walk the flat array vertex by vertex and write one field of each entry struct.
 */
namespace com.zenmetor.m3g
{
	using Support;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;

	/// <summary>
	/// Components are interleaved: component c of vertex v sits at index v * ComponentCount + c in
	/// whichever of Components8 or Components16 matches ComponentSize. The other array is left
	/// null. For example, with three components, vertex 2's third value is at index 8.
	/// </summary>
	public class VertexArray : Object3D
	{

	    /// <summary>
	    /// Width in bytes of one component. A value of 1 selects Components8. ReadContent and the
	    /// constructors treat any other value as 2 and use Components16.
	    /// </summary>
	    [ContentSerializer(ElementName = "ComponentSize")]
	    internal int ComponentSize;
	    /// <summary>
	    /// Number of values per vertex. The public constructor accepts 2 to 4. CopyColors treats 4
	    /// as red, green, blue, alpha, and the scaled and transformed position copies treat 2 as an
	    /// XY pair with no stored Z.
	    /// </summary>
	    [ContentSerializer(ElementName = "ComponentCount")]
	    internal int ComponentCount;
	    /// <summary>
	    /// Number of vertices. Multiplied by ComponentCount it gives the length of the active
	    /// component array.
	    /// </summary>
	    [ContentSerializer(ElementName = "VertexCount")]
	    internal int VertexCount;

	    /// <summary>
	    /// Set only when ComponentSize is 1. It is optional in the content format because only one
	    /// of the two arrays is filled.
	    /// </summary>
	    [ContentSerializer(ElementName = "Components8", Optional = true)]
	    internal sbyte[] Components8;
	    /// <summary>
	    /// Set only when ComponentSize is not 1.
	    /// </summary>
	    [ContentSerializer(ElementName = "Components16", Optional = true)]
	    internal short[] Components16;
		/// <summary>
		/// True when the cached maxMagnitude and per-axis bounds may be stale. MarkDirty and every
		/// constructor set it, and ComputeMaxMagnitude clears it after a rescan.
		/// </summary>
		private bool dirty;
		/// <summary>
		/// Cached largest absolute component value, valid only while dirty is false.
		/// </summary>
		private int maxMagnitude;

		/// <summary>
		/// Reads three 32-bit ints for size, count and vertices, then exactly VertexCount *
		/// ComponentCount * ComponentSize raw bytes. The base class fields must be read first so
		/// the stream stays aligned.
		/// </summary>
		internal override void ReadContent(ContentReader reader)
		{
			base.ReadContent(reader);
			ComponentSize = reader.ReadInt32();
			ComponentCount = reader.ReadInt32();
			VertexCount = reader.ReadInt32();
			// Total number of components, for example 100 vertices times 3 components gives 300.
			int count = VertexCount * ComponentCount;
			// Each component takes ComponentSize bytes, so 300 two-byte components read 600 bytes.
			var bytes = reader.ReadBytes(count * ComponentSize);
			int i;
			if (ComponentSize == 1)
			{

				Components8 = new sbyte[count];

				for (i = 0; i < count; i++)
				{
					// Each byte is reinterpreted as signed, so 0xFF becomes -1.
					Components8[i] = (sbyte) bytes[i];
				}
			}
			else
			{
				Components16 = new short[count];
				// offset walks the byte buffer two bytes per component, while j walks the
				// component array.
				int offset = 0, value;
				for (int j = 0; j < count; j++)
				{
					// Values are little-endian: the low byte comes first. Bytes 0x34, 0x12 give
					// 0x1234, and 0xFF, 0xFF give 0xFFFF, which the short cast turns into -1.
					value = bytes[offset++];
					value |= bytes[offset++] << 8;
					Components16[j] = (short) value;
				}
			}
		}

		/// <summary>
		/// Per-axis maxima gathered by ComputeMaxMagnitude for three-component data. ScaledMax
		/// reads them.
		/// </summary>
		private int[] maxComponents = new int[3];
		/// <summary>
		/// Per-axis minima, filled alongside maxComponents and read by ScaledMin.
		/// </summary>
		private int[] minComponents = new int[3];
		/// <summary>
		/// VertexBuffers registered through AddOwner. MarkDirty calls Q on each of them. Duplicates
		/// are kept out by AddOwner.
		/// </summary>
		private ResizableList<VertexBuffer> owners = new ResizableList<VertexBuffer>();

		/// <summary>
		/// Starts with zero sizes, both arrays null and dirty set. Nothing is allocated until the
		/// sizes are known, for example through ReadContent.
		/// </summary>
		internal VertexArray()
		{
			VertexCount = 0;
			ComponentCount = 0;
			ComponentSize = 0;
			Components8 = null;
			Components16 = null;
			dirty = true;
		}

		/// <summary>
		/// Validates the shape and allocates a zeroed array for the chosen width. For example,
		/// (100, 3, 2) creates a 300-element Components16 and leaves Components8 null.
		/// </summary>
		public VertexArray(int numVertices, int numComponents, int componentSize)
		{
			// The vertex count must fit in 1..65535.
			if (numVertices < 1 || numVertices > 65535)
			{
				throw new System.ArgumentOutOfRangeException("numVertices");
			}

			// Only 2, 3 or 4 components per vertex are accepted.
			if (numComponents < 2 || numComponents > 4)
			{
				throw new System.ArgumentOutOfRangeException("numComponents");
			}

			// Component width is 1 or 2 bytes, and nothing else.
			if (componentSize < 1 || componentSize > 2)
			{
				throw new System.ArgumentOutOfRangeException("componentSize");
			}

			VertexCount = numVertices;
			ComponentCount = numComponents;
			ComponentSize = componentSize;
			Components8 = null;
			Components16 = null;
			// Array length in components, not bytes.
			int count = VertexCount * ComponentCount;

			if (ComponentSize == 1)
			{
				Components8 = new sbyte[count];
			}
			else
			{
				Components16 = new short[count];
			}

			dirty = true;
		}

		/// <summary>
		/// Copies the shape and clones the active array, so later edits on either object do not
		/// reach the other. The owners list is not copied: the copy starts with its own empty list
		/// from the field initializer.
		/// </summary>
		internal VertexArray(VertexArray source) : base(source)
		{
			VertexCount = source.VertexCount;
			ComponentCount = source.ComponentCount;
			ComponentSize = source.ComponentSize;
			Components8 = null;
			Components16 = null;

			if (ComponentSize == 1)
			{
				// Array.Clone gives a new array holding the same primitive values.
				Components8 = (sbyte[]) source.Components8.Clone();
			}
			else
			{
				Components16 = (short[]) source.Components16.Clone();
			}

			dirty = true;
		}

		/// <summary>
		/// Overwrites numVertices vertices starting at firstVertex with the first numVertices *
		/// ComponentCount shorts of values. The array must use 2-byte components.
		/// </summary>
		public void SetValues(int firstVertex, int numVertices, short[] values)
		{
			// A short source only fits Components16, so a byte-sized array refuses it.
			if (ComponentSize != 2)
			{
				throw new System.InvalidOperationException();
			}

			// values must hold at least the number of components to copy. Extra elements are
			// ignored.
			if (numVertices * ComponentCount > values.Length)
			{
				throw new System.ArgumentException();
			}

			// firstVertex must name an existing vertex and the run must end at or before
			// VertexCount. With VertexCount 10, firstVertex 8 and numVertices 3 are rejected
			// because 8 + 3 > 10.
			if (firstVertex < 0 || firstVertex >= VertexCount || firstVertex + numVertices > VertexCount)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			// Vertex indexes are converted to component indexes. For example, firstVertex 2,
			// numVertices 3 and ComponentCount 3 copy 9 values into indexes 6 through 14.
			System.Array.Copy(values, 0, Components16, firstVertex * ComponentCount, numVertices * ComponentCount);
			// Owners are notified and the bounds cache is invalidated, even when numVertices is 0
			// and nothing was copied.
			MarkDirty();
		}

		/// <summary>
		/// The sbyte counterpart of the short overload. It has the same three checks, but requires
		/// ComponentSize 1 and writes into Components8.
		/// </summary>
		public void SetValues(int firstVertex, int numVertices, sbyte[] values)
		{
			if (ComponentSize != 1)
			{
				throw new System.InvalidOperationException();
			}

			if (numVertices * ComponentCount > values.Length)
			{
				throw new System.ArgumentException();
			}

			if (firstVertex < 0 || firstVertex >= VertexCount || firstVertex + numVertices > VertexCount)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			System.Array.Copy(values, 0, Components8, firstVertex * ComponentCount, numVertices * ComponentCount);
			MarkDirty();
		}

		public int getVertexCount()
		{
			return VertexCount;
		}

		public int getComponentCount()
		{
			return ComponentCount;
		}

		/// <summary>
		/// Returns the component width in bytes, 1 or 2.
		/// </summary>
		public int getComponentType()
		{
			return ComponentSize;
		}

		/// <summary>
		/// Copies numVertices vertices starting at firstVertex out into values, using the same
		/// checks as SetValues. Reading leaves dirty and the owners untouched.
		/// </summary>
		public void GetValues(int firstVertex, int numVertices, short[] values)
		{
			if (ComponentSize != 2)
			{
				throw new System.InvalidOperationException();
			}

			if (numVertices * ComponentCount > values.Length)
			{
				throw new System.ArgumentException();
			}

			if (firstVertex < 0 || firstVertex >= VertexCount || firstVertex + numVertices > VertexCount)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			// The copy lands at the start of values, whatever firstVertex was.
			System.Array.Copy(Components16, firstVertex * ComponentCount, values, 0, numVertices * ComponentCount);
		}

		/// <summary>
		/// Forwards to the short GetValues with the same checks and exceptions.
		/// </summary>
		public void get(int firstVertex, int numVertices, short[] values)
		{
			GetValues(firstVertex, numVertices, values);
		}

		/// <summary>
		/// The sbyte counterpart of GetValues. It requires ComponentSize 1 and reads Components8.
		/// </summary>
		public void GetValues(int firstVertex, int numVertices, sbyte[] values)
		{
			if (ComponentSize != 1)
			{
				throw new System.InvalidOperationException();
			}

			if (numVertices * ComponentCount > values.Length)
			{
				throw new System.ArgumentException();
			}

			if (firstVertex < 0 || firstVertex >= VertexCount || firstVertex + numVertices > VertexCount)
			{
				throw new System.ArgumentOutOfRangeException();
			}

			System.Array.Copy(Components8, firstVertex * ComponentCount, values, 0, numVertices * ComponentCount);
		}

		/// <summary>
		/// Writes numVertices * ComponentCount integers, each divided by 256, into the active array
		/// from element offset onward. offset counts components, not vertices. No bounds or length
		/// checks are made here.
		/// </summary>
		internal void SetComponentsClamped(int offset, int numVertices, int[] values, bool clamp)
		{
			int count = numVertices * ComponentCount;

			if (ComponentSize == 1)
			{
				for (int i = 0; i < count; i++)
				{
					// Adding 127 before the 8-bit shift rounds to the nearest multiple of 256,
					// with halves going down: 384 gives 1 and 385 gives 2. The uint cast lets a
					// single upper comparison do the clamping.
					uint value = (uint) ((values[i] + 127) >> 8);

					if (clamp)
					{
						// With clamp set, results above 255 become 255; without it, only the low 8
						// bits are kept. For example, 76800 gives 300, which is stored as
						// (sbyte)255 = -1 when clamped, or as 300 & 255 = 44 otherwise.
						value = value > 255u ? 255u : value;
					}
					else
					{
						value = value & 255u;
					}

					Components8[offset + i] = (sbyte) value;
				}
			}
			else
			{
				for (int j = 0; j < count; j++)
				{
					// The 16-bit path ignores clamp and always keeps the low 16 bits. A result of
					// 40000 is stored as the short -25536.
					uint value = (uint) (((values[j] + 127) >> 8) & 65535);
					Components16[j + offset] = (short) value;
				}
			}

			MarkDirty();
		}

		/// <summary>
		/// Owners are told first, and then the magnitude cache is flagged as stale.
		/// </summary>
		internal void MarkDirty()
		{
			NotifyOwners();
			dirty = true;
		}

	    /// <summary>
	    /// Returns the same value as getVertexCount.
	    /// </summary>
	    internal int ReadVertexCount()
		{
			return VertexCount;
		}

	    internal int ReadComponentCount()
		{
			return ComponentCount;
		}

	    internal int ReadComponentType()
		{
			return ComponentSize;
		}

		/// <summary>
		/// Returns one component, widening a byte value to short. Indexes are not checked here, so
		/// an out-of-range vertex or component throws from the array access.
		/// </summary>
		internal short ComponentAt(int vertex, int component)
		{
			if (ComponentSize == 1)
			{
				return Components8[vertex * ComponentCount + component];
			}

			return Components16[vertex * ComponentCount + component];
		}

		/// <summary>
		/// Recomputes only when dirty is set, otherwise it returns the cached value. One pass gives
		/// the largest absolute component; with three components it also gives per-axis bounds. For
		/// example, vertices (-5, 3, 7) and (2, -9, 1) give max (2, 3, 7), min (-5, -9, 1) and
		/// magnitude 9.
		/// </summary>
		internal int ComputeMaxMagnitude()
		{
			if (dirty)
			{
				maxMagnitude = 0;
				// These starting values lie outside the short range in the right direction, so the
				// first real component replaces each of them.
				maxComponents[0] = maxComponents[1] = maxComponents[2] = -65535;
				minComponents[0] = minComponents[1] = minComponents[2] = 65535;
                int index;
				int vertex8, component8, value8, vertex16, component16, value16, i8, abs8, i16, abs16;

				// Per-axis bounds are gathered only for three-component data. For other counts,
				// the bounds arrays keep the values just reset above and only maxMagnitude is
				// found.
				if (ComponentCount == 3)
				{
					// index runs across the whole flat array while component8 or component16 picks
					// the axis slot.
					index = 0;
					if (ComponentSize == 1)
					{
						for (vertex8 = 0; vertex8 < VertexCount; vertex8++)
						{
							for (component8 = 0; component8 < ComponentCount; component8++)
							{
								value8 = Components8[index++];

								if (maxComponents[component8] < value8)
								{
									maxComponents[component8] = value8;
								}

								if (minComponents[component8] > value8)
								{
									minComponents[component8] = value8;
								}

								// The value is negated after the bounds update so min and max see
								// the signed value. Working in int means -32768 becomes 32768
								// without overflow.
								if (value8 < 0F)
								{
									value8 = -value8;
								}

								if (maxMagnitude < value8)
								{
									maxMagnitude = value8;
								}
							}
						}
					}
					else
					{
						for (vertex16 = 0; vertex16 < VertexCount; vertex16++)
						{
							for (component16 = 0; component16 < ComponentCount; component16++)
							{
								value16 = Components16[index++];

								if (maxComponents[component16] < value16)
								{
									maxComponents[component16] = value16;
								}

								if (minComponents[component16] > value16)
								{
									minComponents[component16] = value16;
								}

								if (value16 < 0F)
								{
									value16 = -value16;
								}

								if (maxMagnitude < value16)
								{
									maxMagnitude = value16;
								}
							}
						}
					}
				}
				else if (ComponentSize == 1)
				{
					// For two- or four-component data the array is scanned flat, with no per-axis
					// tracking.
					for (i8 = 0; i8 < Components8.Length; i8++)
					{
						abs8 = Components8[i8];

						if (abs8 < 0F)
						{
							abs8 = -abs8;
						}

						if (maxMagnitude < abs8)
						{
							maxMagnitude = abs8;
						}
					}
				}
				else
				{
					for (i16 = 0; i16 < Components16.Length; i16++)
					{
						abs16 = Components16[i16];

						if (abs16 < 0F)
						{
							abs16 = -abs16;
						}

						if (maxMagnitude < abs16)
						{
							maxMagnitude = abs16;
						}
					}
				}

				// The cache stays valid until the next MarkDirty.
				dirty = false;
			}

			return maxMagnitude;
		}

		/// <summary>
		/// Uses the copy constructor, so the copy gets its own cloned component array and no
		/// owners.
		/// </summary>
		internal override Object3D CreateCopy()
		{
			return new VertexArray(this);
		}

		/// <summary>
		/// Appends the three shape fields, then the base class fields. For example: "VertexCount:4
		/// ComponentCount:3 ComponentSize:2 " followed by the base text.
		/// </summary>
		internal override void AppendFields(System.Text.StringBuilder builder)
		{
			builder.Append("VertexCount:");
			builder.Append(VertexCount);
			builder.Append(" ComponentCount:");
			builder.Append(ComponentCount);
			builder.Append(" ComponentSize:");
			builder.Append(ComponentSize);
			builder.Append(' ');
			base.AppendFields(builder);
		}

		/// <summary>
		/// Converts each vertex's first three stored values to floats without scaling and stores
		/// them in entries[i].F. It steps three values per vertex whatever ComponentCount is.
		/// entries needs at least VertexCount elements.
		/// </summary>
		internal void CopyPositions(VertexBuffer.PositionColorEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			// This single vector is reused across the loop. Assigning it to an entry field copies
			// the struct, so later changes do not alter earlier entries.
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

				for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

		/// <summary>
		/// The same raw three-value conversion as the other CopyPositions overloads, for
		/// NormalColorEntry arrays.
		/// </summary>
		internal void CopyPositions(VertexBuffer.NormalColorEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

		/// <summary>
		/// The same raw three-value conversion, for PositionNormalEntry arrays.
		/// </summary>
		internal void CopyPositions(VertexBuffer.PositionNormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

	    /// <summary>
	    /// The same raw three-value conversion, for NormalEntry arrays.
	    /// </summary>
	    internal void CopyPositions(VertexBuffer.NormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

	    /// <summary>
	    /// The same raw three-value conversion, for DiffuseEntry arrays.
	    /// </summary>
	    internal void CopyPositions(VertexBuffer.DiffuseEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

	    /// <summary>
	    /// The same raw three-value conversion, for TexCoordEntry arrays.
	    /// </summary>
	    internal void CopyPositions(VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data8[index++];
					position.Y = data8[index++];
					position.Z = data8[index++];
					entries[i].F = position;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					position.X = data16[index++];
					position.Y = data16[index++];
					position.Z = data16[index++];
					entries[i].F = position;
				}
			}
		}

	    /// <summary>
	    /// Maps each of the first three stored values per vertex into floats around the range -1 to
	    /// 1 and stores the result in entries[i].n. The vector is not renormalized after
	    /// conversion.
	    /// </summary>
	    internal void CopyNormals(VertexBuffer.NormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 normal;
			normal = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					// Multiplying and adding this offset maps the byte range symmetrically: 127
					// gives about 1.0, -128 gives about -1.0, and 0 gives a small positive value
					// rather than exactly zero.
					normal.X = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Y = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Z = (data8[index++] * 0.007843138F) + 0.003921569F;
					entries[i].n = normal;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					// The 16-bit form of the same mapping: 32767 gives about 1.0 and -32768 gives
					// about -1.0.
					normal.X = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Y = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Z = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					entries[i].n = normal;
				}
			}
		}

	    /// <summary>
	    /// The same normal mapping as the NormalEntry overload, for DiffuseEntry arrays.
	    /// </summary>
	    internal void CopyNormals(VertexBuffer.DiffuseEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 normal;
			normal = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					normal.X = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Y = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Z = (data8[index++] * 0.007843138F) + 0.003921569F;
					entries[i].n = normal;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					normal.X = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Y = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Z = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					entries[i].n = normal;
				}
			}
		}

	    /// <summary>
	    /// The same normal mapping, written into TexCoordEntry arrays.
	    /// </summary>
	    internal void CopyNormals(VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 normal;
			normal = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

                for (var i = 0; i < VertexCount; i++)
				{
					normal.X = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Y = (data8[index++] * 0.007843138F) + 0.003921569F;
					normal.Z = (data8[index++] * 0.007843138F) + 0.003921569F;
					entries[i].n = normal;
				}
			}
			else
			{
				var data16 = Components16;

                for (var i = 0; i < VertexCount; i++)
				{
					normal.X = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Y = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					normal.Z = (data16[index++] * 3.0518044E-5F) + 1.5259022E-5F;
					entries[i].n = normal;
				}
			}
		}

		/// <summary>
		/// Builds one color per vertex into entries[i].js from Components8 only, so the data must
		/// be byte-sized. alphaFactor below 255 scales the stored alpha; with three-component data
		/// it becomes the alpha itself. The two ignore flags replace the stored color or alpha with
		/// full values.
		/// </summary>
		internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.PositionColorEntry[] entries)
		{
			int i;

			// With the color ignored, and either alpha ignored or no alpha stored, every vertex
			// becomes opaque white and nothing is read.
			if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (i = 0; i < VertexCount; i++)
					{
						entries[i].js = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			// Colors are read as bytes. The & 0xff below turns the signed storage back into
			// 0..255, so -1 reads as 255.
			var data = Components8;

			if (ComponentCount == 4)
			{
				// Only the stored alpha is used here, with the color forced to white.
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

                    for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						// This skips the three color bytes so index points at the vertex's alpha.
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							// This scales alpha by (alphaFactor + 1) / 256. For example,
							// alphaFactor 127 and alpha 200 give 200 * 128 >> 8 = 100. A factor of
							// 255 or more skips this and keeps the stored alpha.
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].js = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					// The stored alpha is ignored, so one shared alpha is computed once: 255
					// scaled by alphaFactor. A factor of 127 gives 128.
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						// b is read without advancing. The += 2 then steps over both blue and the
						// unused alpha, keeping four values per vertex.
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].js = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].js = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				// When ComponentCount isn't 4, three bytes per vertex are read as color and
				// alphaFactor is passed straight through as alpha, unscaled.
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].js = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

		/// <summary>
		/// The same color rules as the PositionColorEntry overload, writing entries[i].jw.
		/// </summary>
		internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.NormalColorEntry[] entries)
		{

		    if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						entries[i].jw = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			var data = Components8;

			if (ComponentCount == 4)
			{
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].jw = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].jw = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].jw = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].jw = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

		/// <summary>
		/// The same color rules, writing entries[i].jy of PositionNormalEntry arrays.
		/// </summary>
		internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.PositionNormalEntry[] entries)
		{
			int i;

			if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (i = 0; i < VertexCount; i++)
					{
						entries[i].jy = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			var data = Components8;

			if (ComponentCount == 4)
			{
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].jy = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].jy = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].jy = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].jy = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

	    /// <summary>
	    /// The same color rules, writing entries[i].ju of NormalEntry arrays.
	    /// </summary>
	    internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.NormalEntry[] entries)
		{
			int i;

			if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (i = 0; i < VertexCount; i++)
					{
						entries[i].ju = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			var data = Components8;

			if (ComponentCount == 4)
			{
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].ju = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].ju = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].ju = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].ju = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

		/// <summary>
		/// The same color rules, writing entries[i].ka of DiffuseEntry arrays.
		/// </summary>
		internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.DiffuseEntry[] entries)
		{
			int i;

			if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (i = 0; i < VertexCount; i++)
					{
						entries[i].ka = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			var data = Components8;

			if (ComponentCount == 4)
			{
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].ka = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].ka = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].ka = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].ka = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

		/// <summary>
		/// The same color rules, writing entries[i].kc of TexCoordEntry arrays.
		/// </summary>
		internal void CopyColors(int alphaFactor, bool ignoreRgb, bool ignoreAlpha, VertexBuffer.TexCoordEntry[] entries)
		{
			int i;

			if (ignoreRgb)
			{
				if (ignoreAlpha || ComponentCount < 4)
				{
					for (i = 0; i < VertexCount; i++)
					{
						entries[i].kc = Microsoft.Xna.Framework.Color.White;
					}

					return;
				}
			}

			int index = 0;
			var data = Components8;

			if (ComponentCount == 4)
			{
				if (ignoreRgb)
				{
					var red = 0xff;
					var green = 0xff;
					var blue = 0xff;

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						index += 3;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].kc = Microsoft.Xna.Framework.Color.FromNonPremultiplied(red, green, blue, a);
					}
				}
				else if (ignoreAlpha)
				{
					var a = 0xff;

					if (alphaFactor < 0xff)
					{
						a = ((alphaFactor * a) + a) >> 8;
					}

					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index] & 0xff;
						index += 2;
						entries[vertex].kc = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
				else
				{
					for (var vertex = 0; vertex < VertexCount; vertex++)
					{
						var r = data[index++] & 0xff;
						var g = data[index++] & 0xff;
						var b = data[index++] & 0xff;
						var a = data[index++] & 0xff;

						if (alphaFactor < 0xff)
						{
							a = ((alphaFactor * a) + a) >> 8;
						}

						entries[vertex].kc = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, a);
					}
				}
			}
			else
			{
				for (var vertex = 0; vertex < VertexCount; vertex++)
				{
					int r = data[index++] & 0xff;
					int g = data[index++] & 0xff;
					int b = data[index++] & 0xff;
					entries[vertex].kc = Microsoft.Xna.Framework.Color.FromNonPremultiplied(r, g, b, alphaFactor);
				}
			}
		}

		/// <summary>
		/// Computes value * scale + bias per axis and stores the result in entries[i].n.
		/// Two-component data takes Z straight from bias.Z. For three components, the second stored
		/// value is paired with bias.Z and the third with bias.Y.
		/// </summary>
		internal void CopyScaledPositions(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.NormalColorEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				// Two-component arrays advance two values per vertex, and any other count advances
				// three. A fourth component would therefore misalign the walk.
				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						// For example, stored 10 with scale 0.5 and bias.X 1 gives X = 6.
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].n = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						// The second and third stored values take their bias from Z and Y
						// respectively, not Y and Z.
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].n = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].n = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].n = position;
					}
				}
			}
		}

		/// <summary>
		/// The same scaled copy as CopyScaledPositions, for PositionNormalEntry arrays, writing
		/// field n.
		/// </summary>
		internal void CopyScaledPositions2(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.PositionNormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].n = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].n = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].n = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].n = position;
					}
				}
			}
		}

		/// <summary>
		/// The same scaled copy, for DiffuseEntry arrays, writing field d.
		/// </summary>
		internal void CopyScaledPositions(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.DiffuseEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
                    for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
		}

		/// <summary>
		/// The same scaled copy, for TexCoordEntry arrays, writing field d.
		/// </summary>
		internal void CopyScaledPositions(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
		}

		/// <summary>
		/// The same scaled copy, for PositionNormalEntry arrays, but writing field d rather than n.
		/// </summary>
		internal void CopyScaledPositions(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.PositionNormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].d = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].d = position;
					}
				}
			}
		}

		/// <summary>
		/// The same scaled copy, for TexCoordEntry arrays, writing field kd.
		/// </summary>
		internal void CopyScaledPositions2(float scale, ref Microsoft.Xna.Framework.Vector3 bias, VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].kd = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data8[index++] * scale) + bias.X;
						position.Y = (data8[index++] * scale) + bias.Z;
						position.Z = (data8[index++] * scale) + bias.Y;
						entries[i].kd = position;
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Y;
						position.Z = bias.Z;
						entries[i].kd = position;
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = (data16[index++] * scale) + bias.X;
						position.Y = (data16[index++] * scale) + bias.Z;
						position.Z = (data16[index++] * scale) + bias.Y;
						entries[i].kd = position;
					}
				}
			}
		}

		/// <summary>
		/// Multiplies each vertex, taken as a point, by transform and writes the result straight
		/// into entries[i].n. XNA's Vector3.Transform includes the matrix translation.
		/// </summary>
		internal void TransformPositions(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.NormalColorEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						// Z is never assigned in the two-component branch, so it stays 0 from the
						// initial vector, and each vertex is transformed as (x, y, 0).
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						// The second stored value fills Z and the third fills Y, so stored (1, 2,
						// 3) is transformed as (1, 3, 2).
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
			}
		}

		/// <summary>
		/// The same transform as TransformPositions, for PositionNormalEntry arrays, writing field
		/// n.
		/// </summary>
		internal void TransformPositions2(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.PositionNormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].n);
					}
				}
			}
		}

		/// <summary>
		/// The same transform, for DiffuseEntry arrays, writing field d.
		/// </summary>
		internal void TransformPositions(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.DiffuseEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
		}

		/// <summary>
		/// The same transform, for TexCoordEntry arrays, writing field d.
		/// </summary>
		internal void TransformPositions(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
		}

		/// <summary>
		/// The same transform, for TexCoordEntry arrays, writing field kd.
		/// </summary>
		internal void TransformPositions2(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.TexCoordEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].kd);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].kd);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].kd);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].kd);
					}
				}
			}
		}

		/// <summary>
		/// The same transform, for PositionNormalEntry arrays, writing field d.
		/// </summary>
		internal void TransformPositions(ref Microsoft.Xna.Framework.Matrix transform, VertexBuffer.PositionNormalEntry[] entries)
		{
			int index = 0;
			Microsoft.Xna.Framework.Vector3 position;
			position = new Microsoft.Xna.Framework.Vector3();

			if (ComponentSize == 1)
			{
				var data8 = Components8;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data8[index++];
						position.Z = data8[index++];
						position.Y = data8[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
			else
			{
				var data16 = Components16;

				if (ComponentCount == 2)
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
				else
				{
					for (var i = 0; i < VertexCount; i++)
					{
						position.X = data16[index++];
						position.Z = data16[index++];
						position.Y = data16[index++];
						Microsoft.Xna.Framework.Vector3.Transform(ref position, ref transform, out entries[i].d);
					}
				}
			}
		}

		/// <summary>
		/// Returns one vertex in stored order as a float vector, without scaling, swapping or
		/// transforming. A two-component vertex gets Z = 0.
		/// </summary>
		internal void ReadVertex(int index, out Vector result)
		{
			// The vertex index becomes the start of its components. With three components, vertex
			// 4 starts at index 12.
			index *= ComponentCount;
			result = new Vector();

			if (ComponentSize == 1)
			{
				result.vector.X = Components8[index++];
				result.vector.Y = Components8[index++];
				result.vector.Z = ComponentCount > 2 ? Components8[index] : 0F;
			}
			else
			{
				result.vector.X = Components16[index++];
				result.vector.Y = Components16[index++];
				result.vector.Z = ComponentCount > 2 ? Components16[index] : 0F;
			}
		}

		internal override void ApplyTrackValues(int property, float[] values)
		{
		}

		/// <summary>
		/// Refreshes the bounds if they are stale, then returns max * scale + bias per axis. For
		/// example, max (2, 3, 7), scale 0.5 and bias (1, 1, 1) give (2, 2.5, 4.5). The bounds are
		/// gathered only for three-component data.
		/// </summary>
		internal Vector ScaledMax(float scale, ref Vector bias)
		{
			ComputeMaxMagnitude();
			var max = new Vector(maxComponents[0], maxComponents[1], maxComponents[2]);
			return (max * scale) + bias;
		}

		/// <summary>
		/// The minimum counterpart of ScaledMax, using the same refresh and the same
		/// scale-then-bias formula.
		/// </summary>
		internal Vector ScaledMin(float scale, ref Vector bias)
		{
			ComputeMaxMagnitude();
			var min = new Vector(minComponents[0], minComponents[1], minComponents[2]);
			return (min * scale) + bias;
		}

		/// <summary>
		/// Calls Q on each registered owner, passing this array. The count is read once before the
		/// loop.
		/// </summary>
		private void NotifyOwners()
		{
			int count = owners.Count;

			for (int i = 0; i < count; i++)
			{
				owners[i].Q(this);
			}
		}

		/// <summary>
		/// Registers buffer once. An owner already in the list, matched with ==, is left as is, so
		/// repeated calls don't cause repeated notifications.
		/// </summary>
		internal void AddOwner(VertexBuffer buffer)
		{
			int count = owners.Count;

			for (int i = 0; i < count; i++)
			{
				if (owners[i] == buffer)
				{
					return;
				}
			}

			owners.Add(buffer);
		}

		/// <summary>
		/// Removes the first entry equal to buffer. Removing a buffer that was never added does
		/// nothing.
		/// </summary>
		internal void RemoveOwner(VertexBuffer buffer)
		{
			int count = owners.Count;

			for (int i = 0; i < count; i++)
			{
				if (owners[i] == buffer)
				{
					owners.RemoveAt(i);
					return;
				}
			}
		}

        /// <summary>
        /// Returns the stored array itself rather than a copy, so writes through it change this
        /// object without calling MarkDirty. It is null when ComponentSize is 2.
        /// </summary>
        internal sbyte[] GetComponents8Array()
        {
            return Components8;
        }

        /// <summary>
        /// Returns the stored 16-bit array itself. It is null when ComponentSize is 1, and writes
        /// through it skip MarkDirty.
        /// </summary>
        internal short[] GetComponents16Array()
        {
            return Components16;
        }

	}
}
