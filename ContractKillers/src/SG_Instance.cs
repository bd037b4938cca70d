using System;
using System.Collections.Generic;
using com.zenmetor.shared;

/// <summary>
/// One loaded sprite set: its sprites and, per archetype and character, the animations. The set
/// is the data resource named by Init (the default set, Init(null), is "SG_DEFAULT"), read little
/// endian:
///   u16 palette count, SG_Palette each;  u16 tint count, SG_Tint each;
///   u16 image sprite count, SG_Imagesprite each;  u16 rect sprite count, SG_Rectsprite each;
///   u16 archetype count, and per archetype: u16 character count, and per character: SG_Character,
///   u16 animation count, and per animation: u16 frame count, and per frame: u16 duration in ms,
///   u8 layer count, and per layer: u8 sprite count, and per sprite: u16 sprite id, s16 x, s16 y.
/// Sprite ids count the image sprites first, then the rect sprites. A rect sprite with colour -1
/// is a collision box and is not drawn; any other is a fill. Images are loaded when a character
/// that draws them is loaded. Palettes are read with the set, but the PNG images carry their own
/// colours.
/// </summary>
public class SG_Instance
{
	public class Sprite
	{
		public int id, x, y;
	}

	public class Frame
	{
		public int duration;
		public Sprite[][] layers;
	}

	private string m_name;
	private bool m_initialized;
	private SG_Palette[] m_palettes;
	private SG_Tint[] m_tints;
	private SG_Imagesprite[] m_imagesprites;
	private SG_Rectsprite[] m_rectsprites;
	private SG_Character[][] m_characters;
	private Frame[][][][] m_animations;     // [archetype][character][animation][frame]
	private Dictionary<SG_Image, int> m_imageUsers = new Dictionary<SG_Image, int>();
	private HashSet<long> m_loaded = new HashSet<long>();
	private List<long> m_queue = new List<long>();
	private bool m_processing;

	public void Init(string name)
	{
		m_name = name ?? "SG_DEFAULT";
		DataInputStream dis = new DataInputStream(m_name);
		m_palettes = new SG_Palette[dis.ReadUInt16()];
		for (int i = 0; i < m_palettes.Length; i++)
			(m_palettes[i] = new SG_Palette()).Load(dis);
		m_tints = new SG_Tint[dis.ReadUInt16()];
		for (int i = 0; i < m_tints.Length; i++)
			(m_tints[i] = new SG_Tint()).Load(dis);
		m_imagesprites = new SG_Imagesprite[dis.ReadUInt16()];
		for (int i = 0; i < m_imagesprites.Length; i++)
			(m_imagesprites[i] = new SG_Imagesprite()).Load(dis);
		m_rectsprites = new SG_Rectsprite[dis.ReadUInt16()];
		for (int i = 0; i < m_rectsprites.Length; i++)
			(m_rectsprites[i] = new SG_Rectsprite()).Load(dis);
		m_characters = new SG_Character[dis.ReadUInt16()][];
		m_animations = new Frame[m_characters.Length][][][];
		for (int a = 0; a < m_characters.Length; a++)
		{
			m_characters[a] = new SG_Character[dis.ReadUInt16()];
			m_animations[a] = new Frame[m_characters[a].Length][][];
			for (int c = 0; c < m_characters[a].Length; c++)
			{
				(m_characters[a][c] = new SG_Character()).Load(dis, (ushort)m_imagesprites.Length);
				m_animations[a][c] = new Frame[dis.ReadUInt16()][];
				for (int n = 0; n < m_animations[a][c].Length; n++)
				{
					Frame[] frames = m_animations[a][c][n] = new Frame[dis.ReadUInt16()];
					for (int f = 0; f < frames.Length; f++)
					{
						frames[f] = new Frame();
						frames[f].duration = dis.ReadUInt16();
						frames[f].layers = new Sprite[dis.ReadUInt8()][];
						for (int l = 0; l < frames[f].layers.Length; l++)
						{
							Sprite[] sprites = frames[f].layers[l] = new Sprite[dis.ReadUInt8()];
							for (int s = 0; s < sprites.Length; s++)
							{
								sprites[s] = new Sprite();
								sprites[s].id = dis.ReadUInt16();
								sprites[s].x = dis.ReadInt16();
								sprites[s].y = dis.ReadInt16();
							}
						}
					}
				}
			}
		}
		m_initialized = !dis.GetFail();
	}

	public bool IsInitialized()
	{
		return m_initialized;
	}

	public void Destroy()
	{
		DumpAllArchetypeCharacters();
		m_initialized = false;
	}

	public Frame[] GetAnimation(int archetypeID, int characterID, int animationID)
	{
		return m_animations[archetypeID][characterID][animationID];
	}

	public bool IsLoadedArchetypeCharacter(int archetypeID, int characterID)
	{
		return m_loaded.Contains(Key(archetypeID, characterID));
	}

	/// <summary>
	/// Loads the images the character's animations draw.
	/// </summary>
	public void LoadArchetypeCharacter(int archetypeID, int characterID)
	{
		if (!m_loaded.Add(Key(archetypeID, characterID)))
			return;
		foreach (SG_Image image in ImagesOf(archetypeID, characterID))
		{
			int users;
			m_imageUsers.TryGetValue(image, out users);
			if (users == 0)
				image.m_surface = App.SurfaceManager().CreateSurface(ImageId(image));
			m_imageUsers[image] = users + 1;
		}
	}

	/// <summary>
	/// Releases the images that no other loaded character draws.
	/// </summary>
	public void DumpArchetypeCharacter(int archetypeID, int characterID)
	{
		if (!m_loaded.Remove(Key(archetypeID, characterID)))
			return;
		foreach (SG_Image image in ImagesOf(archetypeID, characterID))
		{
			if (--m_imageUsers[image] == 0)
			{
				App.SurfaceManager().ReleaseSurface(ImageId(image));
				image.m_surface = null;
			}
		}
	}

	public void DumpAllArchetypeCharacters()
	{
		foreach (long key in new List<long>(m_loaded))
			DumpArchetypeCharacter((int)(key >> 16), (int)(key & 0xFFFF));
	}

	public void QueueArchetypeCharacter(int archetypeID, int characterID)
	{
		m_queue.Add(Key(archetypeID, characterID));
	}

	/// <summary>
	/// Loads queued characters until timeLimitThisCall ms have passed; true while some remain.
	/// </summary>
	public bool LoadQueued(uint timeLimitThisCall, out bool out_success)
	{
		DateTime end = DateTime.Now.AddMilliseconds(timeLimitThisCall);
		m_processing = true;
		while (m_queue.Count > 0 && DateTime.Now < end)
		{
			long key = m_queue[0];
			m_queue.RemoveAt(0);
			LoadArchetypeCharacter((int)(key >> 16), (int)(key & 0xFFFF));
		}
		m_processing = m_queue.Count > 0;
		out_success = m_initialized;
		return m_processing;
	}

	public int GetQueuedCount()
	{
		return m_queue.Count;
	}

	public bool IsQueueBeingProcessed()
	{
		return m_processing;
	}

	public SG_QueueState GetQueueState()
	{
		if (m_processing)
			return SG_QueueState.SG_QueueState_PROCESSING;
		return m_queue.Count > 0 ? SG_QueueState.SG_QueueState_NONEMPTY : SG_QueueState.SG_QueueState_EMPTY;
	}

	public void AbortQueuePopulation()
	{
		m_queue.Clear();
		m_processing = false;
	}

	public bool IsImageSprite(int spriteID)
	{
		return spriteID < m_imagesprites.Length;
	}

	public bool IsRectSprite(int spriteID)
	{
		return !IsImageSprite(spriteID);
	}

	public bool IsFillSprite(int spriteID)
	{
		return IsRectSprite(spriteID) && m_rectsprites[spriteID - m_imagesprites.Length].color != -1;
	}

	public bool IsCollisionSprite(int spriteID)
	{
		return IsRectSprite(spriteID) && m_rectsprites[spriteID - m_imagesprites.Length].color == -1;
	}

	public int GetTag(int spriteID)
	{
		return IsImageSprite(spriteID) ? m_imagesprites[spriteID].tag : m_rectsprites[spriteID - m_imagesprites.Length].tag;
	}

	/// <summary>
	/// The size of a rect sprite, or of an image sprite's image while it is loaded (0 before).
	/// </summary>
	public void GetSize(int spriteID, out uint width, out uint height)
	{
		width = height = 0;
		if (IsRectSprite(spriteID))
		{
			width = m_rectsprites[spriteID - m_imagesprites.Length].width;
			height = m_rectsprites[spriteID - m_imagesprites.Length].height;
		}
		else if (GetImage(spriteID).m_surface != null)
			GetImage(spriteID).m_surface.GetWidthAndHeight(out width, out height);
	}

	public SG_Image GetImage(int spriteID)
	{
		return m_tints[m_imagesprites[spriteID].tintID].image;
	}

	public SG_Rectsprite GetRectsprite(int spriteID)
	{
		return m_rectsprites[spriteID - m_imagesprites.Length];
	}

	private IEnumerable<SG_Image> ImagesOf(int archetypeID, int characterID)
	{
		HashSet<SG_Image> images = new HashSet<SG_Image>();
		foreach (Frame[] animation in m_animations[archetypeID][characterID])
			foreach (Frame frame in animation)
				foreach (Sprite[] layer in frame.layers)
					foreach (Sprite sprite in layer)
						if (IsImageSprite(sprite.id))
							images.Add(GetImage(sprite.id));
		return images;
	}

	private string ImageId(SG_Image image)
	{
		return m_name + "_IMG_" + image.m_imageID;
	}

	private static long Key(int archetypeID, int characterID)
	{
		return ((long)archetypeID << 16) | (uint)characterID;
	}
}
