using com.zenmetor.shared;

/// <summary>
/// Plays one animation of an archetype's character from an SG_Instance: Update advances it by
/// elapsed ms, Draw draws the current frame's layers, first to last, with the frame's origin at
/// (x, y); image sprites are drawn as their images are stored. A looping animation starts over
/// after its last frame; one that does not loop stays on its last frame and has finished.
/// </summary>
public class SG_Presenter
{
	public SG_Instance m_pSGInstance;

	private int m_archetypeID;
	private int m_characterID;
	private SG_Instance.Frame[] m_frames;
	private int m_frame;
	private int m_frameTime;
	private bool m_loop = true;
	private bool m_finished;
	private SG_ISpecial m_special = new SG_SpecialImpl();

	public SG_Presenter(int archetypeID, int characterID)
	{
		m_archetypeID = archetypeID;
		m_characterID = characterID;
	}

	public void SetSGInstance(SG_Instance instance)
	{
		m_pSGInstance = instance;
	}

	public void SetAnimation(int animationID)
	{
		SetAnimation(animationID, m_loop);
	}

	public void SetAnimation(int animationID, bool loop)
	{
		m_frames = m_pSGInstance.GetAnimation(m_archetypeID, m_characterID, animationID);
		m_loop = loop;
		m_frame = 0;
		m_frameTime = 0;
		m_finished = false;
	}

	public void SetLoop(bool loop)
	{
		m_loop = loop;
	}

	public bool HasFinished()
	{
		return m_finished;
	}

	public void Update(int elapsedMS)
	{
		if (m_frames == null || m_frames.Length == 0 || m_finished)
			return;
		m_frameTime += elapsedMS;
		// a frame lasts at least 1 ms
		while (m_frameTime >= System.Math.Max(1, m_frames[m_frame].duration))
		{
			m_frameTime -= System.Math.Max(1, m_frames[m_frame].duration);
			if (m_frame + 1 < m_frames.Length)
				m_frame++;
			else if (m_loop)
				m_frame = 0;
			else
			{
				m_finished = true;
				return;
			}
		}
	}

	public void Draw(int x, int y)
	{
		if (m_frames == null || m_frames.Length == 0)
			return;
		SG_TraverseMode mode = SG_TraverseMode.SG_TraverseMode_DRAW;
		ICGraphics2d g = ICGraphics2d.GetInstance();
		SG_Instance.Frame frame = m_frames[m_frame];
		if (!m_special.DrawSpecialFramePre(mode, this, m_frame))
			return;
		for (int l = 0; l < frame.layers.Length; l++)
		{
			if (!m_special.DrawSpecialLayerPre(mode, this, m_frame, l))
				continue;
			foreach (SG_Instance.Sprite sprite in frame.layers[l])
			{
				int sx = x + sprite.x, sy = y + sprite.y;
				if (!m_special.DrawSpecialSpritePre(mode, this, m_frame, l, sprite.id, sx, sy))
					continue;
				if (m_pSGInstance.IsImageSprite(sprite.id))
				{
					ICRenderSurface surface = m_pSGInstance.GetImage(sprite.id).m_surface;
					if (surface != null)
					{
						g.PushTransform();
						g.Translate(CMathFixed.Int32ToFixed(sx), CMathFixed.Int32ToFixed(sy));
						g.Draw(surface);
						g.PopTransform();
					}
				}
				else if (m_pSGInstance.IsFillSprite(sprite.id))
				{
					SG_Rectsprite rect = m_pSGInstance.GetRectsprite(sprite.id);
					CDrawUtil.FillRect(sx, sy, sx + rect.width, sy + rect.height, (uint)rect.color);
				}
				m_special.DrawSpecialSpritePost(mode, this, m_frame, l, sprite.id, sx, sy);
			}
			m_special.DrawSpecialLayerPost(mode, this, m_frame, l);
		}
		m_special.DrawSpecialFramePost(mode, this, m_frame);
	}
}
