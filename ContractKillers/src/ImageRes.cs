/*
 * Wraps a render surface as a SmartRes that is valid only while it holds a surface, obtained by
 * name from the app's surface manager or attached directly.
 */
using System;
using com.zenmetor.shared;
public class ImageRes : SmartRes
	{
		private ICRenderSurface m_surface;

		public ImageRes()
		{
		}
		public ImageRes(string name)
			: base(name)
		{
		}
		//	for attach
		public ImageRes(ICRenderSurface surface)
		{
			m_surface = surface;
		}
		//	creation / init
		public override bool Create(string name)
		{
			// Names starting SUR_ are looked up under IDB_, so SUR_MAP becomes IDB_MAP.
			if (name.StartsWith("SUR_"))
				name = "IDB_" + name.Substring(4);
			m_surface = App.SurfaceManager().CreateSurface(name, true);
			return (m_surface != null);
		}
		//	accessor
		public ICRenderSurface Surface
		{
			get { return m_surface; }
		}
		//	edit - copy 
		public ImageRes CopyFrom(ImageRes b)
		{
			base.CopyFrom(b);
			// The surface reference is shared with b, not duplicated.
			m_surface = b.m_surface;
			return this;
		}

		/// <summary>
		///		surface を削除する
		/// </summary>
		public virtual void DeleteSurface()
		{
			if (m_surface != null)
			{
				// Only the reference is dropped; nothing is called on the surface itself.
				m_surface = null;
			}
		}

	
		public override bool IsValid()
		{
			return (m_surface != null);
		}
	}
