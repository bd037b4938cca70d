namespace com.zenmetor.m3g
{
	using System.Runtime.InteropServices;
	using Support;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Content;
	using XnaGraphics = Microsoft.Xna.Framework.Graphics;

	/// <summary>
	/// Gathers the vertex arrays of a mesh: positions with a scale and bias, normals, colours (or
	/// one default colour), and texture coordinates for two units, each with a scale and bias. The
	/// arrays hold raw integers; Bind copies them into one interleaved device buffer, rebuilt only
	/// when an array, the alpha factor or a texture transform changed.
	/// </summary>
	public class VertexBuffer : Object3D
	{
		/// <summary>
		/// Names the arrays for getArray; TEXCOORDS_NULL names none.
		/// </summary>
		internal enum WhichData
		{
			POSITIONS,
			NORMALS,
			COLORS,
			TEXCOORDS0,
			TEXCOORDS1,
			TEXCOORDS_NULL
		}

		// The six interleaved vertex layouts, by what the buffer holds. Every layout has a position
		// F and a colour; normals and one or two texture units are added as present. Texture
		// coordinates are stored as Vector3 but declared as Vector2, so the effect reads (s, t).

		/// <summary>Position and colour.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct PositionColorEntry
		{
			public Vector3 F;
			public Color js;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(PositionColorEntry)), false, 0);
		}

		/// <summary>Position, normal and colour.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct NormalEntry
		{
			public Vector3 F;
			public Vector3 n;
			public Color ju;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(NormalEntry)), true, 0);
		}

		/// <summary>Position, colour and unit 0 coordinates in n.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct NormalColorEntry
		{
			public Vector3 F;
			public Color jw;
			public Vector3 n;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(NormalColorEntry)), false, 1);
		}

		/// <summary>Position, colour, unit 0 coordinates in d and unit 1 in n.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct PositionNormalEntry
		{
			public Vector3 F;
			public Color jy;
			public Vector3 d;
			public Vector3 n;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(PositionNormalEntry)), false, 2);
		}

		/// <summary>Position, normal, colour and unit 0 coordinates in d.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct DiffuseEntry
		{
			public Vector3 F;
			public Vector3 n;
			public Color ka;
			public Vector3 d;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(DiffuseEntry)), true, 1);
		}

		/// <summary>Position, normal, colour, unit 0 coordinates in d and unit 1 in kd.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TexCoordEntry
		{
			public Vector3 F;
			public Vector3 n;
			public Color kc;
			public Vector3 d;
			public Vector3 kd;
			internal static readonly XnaGraphics.VertexDeclaration Declaration = Declare(Marshal.SizeOf(typeof(TexCoordEntry)), true, 2);
		}

		/// <summary>
		/// Elements in field order: position, normal (if any), colour, then the texture units.
		/// </summary>
		private static XnaGraphics.VertexDeclaration Declare(int stride, bool normals, int units)
		{
			var elements = new System.Collections.Generic.List<XnaGraphics.VertexElement>();
			int offset = 0;
			elements.Add(new XnaGraphics.VertexElement(offset, XnaGraphics.VertexElementFormat.Vector3, XnaGraphics.VertexElementUsage.Position, 0));
			offset += 12;
			if (normals)
			{
				elements.Add(new XnaGraphics.VertexElement(offset, XnaGraphics.VertexElementFormat.Vector3, XnaGraphics.VertexElementUsage.Normal, 0));
				offset += 12;
			}
			elements.Add(new XnaGraphics.VertexElement(offset, XnaGraphics.VertexElementFormat.Color, XnaGraphics.VertexElementUsage.Color, 0));
			offset += 4;
			for (int i = 0; i < units; i++)
			{
				elements.Add(new XnaGraphics.VertexElement(offset, XnaGraphics.VertexElementFormat.Vector2, XnaGraphics.VertexElementUsage.TextureCoordinate, i));
				offset += 12;
			}
			return new XnaGraphics.VertexDeclaration(stride, elements.ToArray());
		}

		[ContentSerializer(ElementName = "Positions", SharedResource = true, Optional = true)]
		private VertexArray positions;
		[ContentSerializer(ElementName = "PositionScale")]
		private float positionScale;
		[ContentSerializer(ElementName = "PositionBias")]
		private Vector positionBias;
		[ContentSerializer(ElementName = "Normals", SharedResource = true, Optional = true)]
		private VertexArray normals;
		[ContentSerializer(ElementName = "Colors", SharedResource = true, Optional = true)]
		private VertexArray colors;
		[ContentSerializer(ElementName = "DefaultColor")]
		private Color defaultColor;
		[ContentSerializer(ElementName = "TexCoords")]
		private VertexArray[] texCoords = new VertexArray[2];
		[ContentSerializer(ElementName = "TexCoordScales")]
		private float[] texCoordScale = new float[2];
		[ContentSerializer(ElementName = "TexCoordBiases")]
		private Vector[] texCoordBias = new Vector[2];

		/// <summary>
		/// Device-side copy and what it was built from. dirty is set by every change to the arrays.
		/// </summary>
		private XnaGraphics.VertexBuffer deviceBuffer;
		private bool dirty = true;
		private int boundAlpha = -1;
		private Matrix[] boundTexMatrix = new Matrix[2];

		/// <summary>
		/// No arrays, scale 1, bias 0, opaque white default colour.
		/// </summary>
		public VertexBuffer()
		{
			positionScale = 1f;
			defaultColor = Color.White;
			texCoordScale[0] = texCoordScale[1] = 1f;
		}

		/// <summary>
		/// Shares the arrays with the source, as M3G duplicates do; the device copy is not shared.
		/// </summary>
		internal VertexBuffer(VertexBuffer source) : base(source)
		{
			setPositions(source.positions, source.positionScale, ref source.positionBias);
			setNormals(source.normals);
			setColors(source.colors);
			defaultColor = source.defaultColor;
			for (int i = 0; i < 2; i++)
			{
				setTextureCoordinates(i, source.texCoords[i], source.texCoordScale[i], ref source.texCoordBias[i]);
			}
		}

		/// <summary>
		/// After the base fields: positions (shared), scale, bias; normals (shared); colours
		/// (shared); default colour; then for units 0 and 1: coordinates (shared), scale, bias.
		/// </summary>
		internal override void ReadContent(ContentReader reader)
		{
			base.ReadContent(reader);
			reader.ReadSharedResource<VertexArray>(a => Attach(ref positions, a));
			positionScale = reader.ReadSingle();
			positionBias.ReadContent(reader);
			reader.ReadSharedResource<VertexArray>(a => Attach(ref normals, a));
			reader.ReadSharedResource<VertexArray>(a => Attach(ref colors, a));
			defaultColor = reader.ReadColor();
			for (int i = 0; i < 2; i++)
			{
				int unit = i;
				reader.ReadSharedResource<VertexArray>(a => Attach(ref texCoords[unit], a));
				texCoordScale[i] = reader.ReadSingle();
				texCoordBias[i].ReadContent(reader);
			}
		}

		/// <summary>
		/// Swaps an array slot, keeping the arrays' owner lists in step so their changes reach Q.
		/// </summary>
		private void Attach(ref VertexArray slot, VertexArray array)
		{
			if (slot != null)
			{
				slot.RemoveOwner(this);
			}
			slot = array;
			if (array != null)
			{
				array.AddOwner(this);
			}
			dirty = true;
		}

		/// <summary>
		/// Called by an owned array whenever its values change.
		/// </summary>
		internal void Q(VertexArray array)
		{
			dirty = true;
		}

		/// <summary>
		/// The vertex count of the first array set, in the order positions, normals, colours,
		/// units; 0 with no arrays.
		/// </summary>
		public int getVertexCount()
		{
			VertexArray array = positions ?? normals ?? colors ?? texCoords[0] ?? texCoords[1];
			return array == null ? 0 : array.getVertexCount();
		}

		public VertexArray getPositions()
		{
			return positions;
		}

		/// <summary>
		/// scaleBias, when given, receives the scale and then the three bias values.
		/// </summary>
		public VertexArray getPositions(float[] scaleBias)
		{
			if (scaleBias != null && positions != null)
			{
				scaleBias[0] = positionScale;
				scaleBias[1] = positionBias.vector.X;
				scaleBias[2] = positionBias.vector.Y;
				scaleBias[3] = positionBias.vector.Z;
			}
			return positions;
		}

		internal VertexArray getPrimaryArray()
		{
			return positions;
		}

		internal VertexArray GetPositionArray()
		{
			return positions;
		}

		public VertexArray getNormals()
		{
			return normals;
		}

		public VertexArray getColors()
		{
			return colors;
		}

		public VertexArray getTexCoords(int index)
		{
			return texCoords[index];
		}

		internal VertexArray getVertexArray(int index)
		{
			return texCoords[index];
		}

		internal VertexArray getArray(WhichData data)
		{
			switch (data)
			{
				case WhichData.POSITIONS:
					return positions;
				case WhichData.NORMALS:
					return normals;
				case WhichData.COLORS:
					return colors;
				case WhichData.TEXCOORDS0:
					return texCoords[0];
				case WhichData.TEXCOORDS1:
					return texCoords[1];
				default:
					return null;
			}
		}

		public float getPositionScale()
		{
			return positionScale;
		}

		internal float getDefaultPositionScale()
		{
			return positionScale;
		}

		internal float GetPositionScale()
		{
			return positionScale;
		}

		internal void getPositionBias(out Vector bias)
		{
			bias = positionBias;
		}

		internal void GetPositionBias(out Vector bias)
		{
			bias = positionBias;
		}

		internal void getDefaultPositionScaleBias(out Vector bias)
		{
			bias = positionBias;
		}

		public float getTexCoordScale(int index)
		{
			return texCoordScale[index];
		}

		internal float getDefaultTextureCoordScale(int index)
		{
			return texCoordScale[index];
		}

		internal float getDefaultTextureCoordinateScale(int index)
		{
			return texCoordScale[index];
		}

		internal void getTexCoordBias(int index, out Vector bias)
		{
			bias = texCoordBias[index];
		}

		internal void getDefaultTextureCoordinateScaleBias(int index, out Vector bias)
		{
			bias = texCoordBias[index];
		}

		/// <summary>
		/// The default colour as 0xAARRGGBB.
		/// </summary>
		public int getDefaultColor()
		{
			return (defaultColor.A << 24) | (defaultColor.R << 16) | (defaultColor.G << 8) | defaultColor.B;
		}

		internal void getDefaultColor(out Color color)
		{
			color = defaultColor;
		}

		internal void setDefaultColor(ref Color color)
		{
			defaultColor = color;
			dirty = true;
		}

		/// <summary>
		/// Each component runs 0..255.
		/// </summary>
		internal void setDefaultColor(int r, int g, int b, int a)
		{
			defaultColor = new Color(r, g, b, a);
			dirty = true;
		}

		/// <summary>
		/// A vertex position is the array value × scale + bias. A null array removes positions.
		/// </summary>
		internal void setPositions(VertexArray array, float scale, ref Vector bias)
		{
			Attach(ref positions, array);
			positionScale = scale;
			positionBias = bias;
		}

		internal void setPrimaryArray(VertexArray array, float scale, ref Vector bias)
		{
			setPositions(array, scale, ref bias);
		}

		public void setNormals(VertexArray array)
		{
			Attach(ref normals, array);
		}

		public void setColors(VertexArray array)
		{
			Attach(ref colors, array);
		}

		/// <summary>
		/// Coordinates of unit index are the array value × scale + bias, then the texture's own
		/// transform.
		/// </summary>
		internal void setTextureCoordinates(int index, VertexArray array, float scale, ref Vector bias)
		{
			Attach(ref texCoords[index], array);
			texCoordScale[index] = scale;
			texCoordBias[index] = bias;
		}

		internal void setArray(int index, VertexArray array, float scale, ref Vector bias)
		{
			setTextureCoordinates(index, array, scale, ref bias);
		}

		/// <summary>
		/// COLOR sets the default colour's RGB, ALPHA its alpha (0..1 tracks, clamped).
		/// </summary>
		internal override void ApplyTrackValues(int property, float[] values)
		{
			switch (property)
			{
				case AnimationTrack.COLOR:
					defaultColor = new Color(values[0], values[1], values[2], defaultColor.A / 255f);
					dirty = true;
					break;
				case AnimationTrack.ALPHA:
					defaultColor.A = (byte)(255f * MathHelper.Clamp(values[0], 0f, 1f));
					dirty = true;
					break;
			}
		}

		internal override Object3D CreateCopy()
		{
			return new VertexBuffer(this);
		}

		internal override bool VisitReferences(IObject3DVisitor visitor)
		{
			if (!visitor.Visit(positions) || !visitor.Visit(normals) || !visitor.Visit(colors) || !visitor.Visit(texCoords[0]) || !visitor.Visit(texCoords[1]))
			{
				return false;
			}
			return base.VisitReferences(visitor);
		}

		/// <summary>
		/// Scale, then bias, then the composite transform of the appearance's texture on that unit,
		/// as Mesh.Pick maps coordinates.
		/// </summary>
		private Matrix TexCoordMatrix(int unit, Appearance appearance)
		{
			Transform2 m = new Transform2(texCoordScale[unit], texCoordScale[unit], texCoordScale[unit]);
			m.TranslateBy(ref texCoordBias[unit]);
			Texture2D texture = appearance.getTexture(unit);
			if (texture != null)
			{
				((Transformable)texture).UpdateComposite();
				m.Multiply(ref texture.compositeTransform);
			}
			return m.Matrix;
		}

		/// <summary>
		/// Makes this buffer the device's vertex source. alphaFactor (0..1) scales the colour alpha.
		/// The device copy is rebuilt only when something it was built from changed.
		/// </summary>
		internal void Bind(XnaGraphics.GraphicsDevice device, float alphaFactor, Appearance appearance)
		{
			int alpha = (int)(alphaFactor * 255f);
			bool rebuild = dirty || alpha != boundAlpha || deviceBuffer == null || deviceBuffer.IsDisposed || deviceBuffer.GraphicsDevice != device;
			for (int unit = 0; unit < 2; unit++)
			{
				if (texCoords[unit] != null)
				{
					Matrix m = TexCoordMatrix(unit, appearance);
					if (m != boundTexMatrix[unit])
					{
						boundTexMatrix[unit] = m;
						rebuild = true;
					}
				}
			}

			if (rebuild)
			{
				Upload(device, alpha);
				boundAlpha = alpha;
				dirty = false;
			}
			device.SetVertexBuffer(deviceBuffer);
		}

		/// <summary>
		/// Picks the layout from the arrays present and fills it. A missing colour array gives
		/// every vertex the default colour, its alpha scaled like the array's.
		/// </summary>
		private void Upload(XnaGraphics.GraphicsDevice device, int alpha)
		{
			int count = getVertexCount();
			int units = texCoords[1] != null ? 2 : texCoords[0] != null ? 1 : 0;
			Color fill = defaultColor;
			if (alpha < 0xff)
			{
				fill.A = (byte)((alpha * fill.A + fill.A) >> 8);
			}

			if (normals == null)
			{
				if (units == 0)
				{
					var e = new PositionColorEntry[count];
					positions.CopyPositions(e);
					if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].js = fill;
					Store(device, e, PositionColorEntry.Declaration);
				}
				else if (units == 1)
				{
					var e = new NormalColorEntry[count];
					positions.CopyPositions(e);
					if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].jw = fill;
					texCoords[0].TransformPositions(ref boundTexMatrix[0], e);
					Store(device, e, NormalColorEntry.Declaration);
				}
				else
				{
					var e = new PositionNormalEntry[count];
					positions.CopyPositions(e);
					if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].jy = fill;
					if (texCoords[0] != null) texCoords[0].TransformPositions(ref boundTexMatrix[0], e);
					texCoords[1].TransformPositions2(ref boundTexMatrix[1], e);
					Store(device, e, PositionNormalEntry.Declaration);
				}
			}
			else if (units == 0)
			{
				var e = new NormalEntry[count];
				positions.CopyPositions(e);
				normals.CopyNormals(e);
				if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].ju = fill;
				Store(device, e, NormalEntry.Declaration);
			}
			else if (units == 1)
			{
				var e = new DiffuseEntry[count];
				positions.CopyPositions(e);
				normals.CopyNormals(e);
				if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].ka = fill;
				texCoords[0].TransformPositions(ref boundTexMatrix[0], e);
				Store(device, e, DiffuseEntry.Declaration);
			}
			else
			{
				var e = new TexCoordEntry[count];
				positions.CopyPositions(e);
				normals.CopyNormals(e);
				if (colors != null) colors.CopyColors(alpha, false, false, e); else for (int i = 0; i < count; i++) e[i].kc = fill;
				if (texCoords[0] != null) texCoords[0].TransformPositions(ref boundTexMatrix[0], e);
				texCoords[1].TransformPositions2(ref boundTexMatrix[1], e);
				Store(device, e, TexCoordEntry.Declaration);
			}
		}

		/// <summary>
		/// Reuses the device buffer when it has the same device, layout and size.
		/// </summary>
		private void Store<T>(XnaGraphics.GraphicsDevice device, T[] entries, XnaGraphics.VertexDeclaration declaration) where T : struct
		{
			if (deviceBuffer == null || deviceBuffer.IsDisposed || deviceBuffer.GraphicsDevice != device || deviceBuffer.VertexDeclaration != declaration || deviceBuffer.VertexCount != entries.Length)
			{
				if (deviceBuffer != null)
				{
					deviceBuffer.Dispose();
				}
				deviceBuffer = new XnaGraphics.VertexBuffer(device, declaration, entries.Length, XnaGraphics.BufferUsage.WriteOnly);
			}
			deviceBuffer.SetData(entries);
		}
	}
}
