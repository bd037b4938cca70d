using com.zenmetor.shared;

public class DRADARIA_GPSMinimap
{
	public DRADARIA_GPSMinimap(int mapWidth, int mapHeight, int viewRectWidth, int viewRecHeight)
	{
		m_pMapSurface = App.SurfaceManager().CreateSurface("IDB_CITY_MINIMAP", true);
		// Minimap pixels per map unit: a 200-pixel surface over a 4000-unit map gives 0.05.
		m_scaleFactorX = (float)(App.SurfaceManager().GetSurfaceWidth(m_pMapSurface)) / mapWidth;
		m_scaleFactorY = (float)(App.SurfaceManager().GetSurfaceHeight(m_pMapSurface)) / mapHeight;
		int w = (int)(mapWidth * m_scaleFactorX);
		int h = (int)(mapHeight * m_scaleFactorY);
		SetSize(w, h);
		// Setting position. Setting the minimap in the right bottom corner
		SetPos(WindowApp.Width() - w, WindowApp.Height() - h);

		// Finding the factors the view rect dimensions should be scaled with
		float viewWidthScaleFactor = (float)viewRectWidth / (float)mapWidth;
		// mapWidth and mapHeight must be nonzero; both view sizes are given in map units.
		float viewHeightScaleFactor = (float)viewRecHeight / (float)mapHeight;

		m_viewRect.m_x = GetX();	// View rectangle starts at the top-left corner of the minimap
		m_viewRect.m_y = GetY();
		// An 800-unit view of a 4000-unit map on a 200-pixel minimap gives a 40-pixel frame.
		m_viewRect.m_dx = (int)(GetWidth()*viewWidthScaleFactor);
		m_viewRect.m_dy = (int)(GetHeight()*viewHeightScaleFactor);
	}

	public void Dispose()
	{
		// Must match the name passed to CreateSurface.
		App.SurfaceManager().ReleaseSurface("IDB_CITY_MINIMAP");
	}

	public void SetPos(int x, int y)
	{
		m_x = x;
		m_y = y;
	}

	public void SetSize(int width, int height)
	{
		m_width = width;
		m_height = height;
	}

	public void Draw()
	{
		// Enabling clipping. Set small rect as a clipping rectangle
		ICGraphics2d pGraphics2d = ICGraphics2d.GetInstance();
		// Restored at the end so this clip doesn't cut off later drawing.
		CRectangle clipMemento = pGraphics2d.GetClip();
		pGraphics2d.SetClip(GetX(), GetY(), GetWidth(), GetHeight());

		// drawing background - image as a whole
		App.DGH().DrawImage(m_pMapSurface, GetX(), GetY(), 1.0f,
			DrawParams.DP_ALIGN_LEFT | DrawParams.DP_ALIGN_TOP,
			0, 0.0f, DrawParams.kNoScissor);

		// drawing the scene rect
		CDrawUtil.DrawFrame(m_viewRect,
			new Color_A8R8G8B8(255, 240, 0, 0).color,
			2, CDrawUtil.eDrawFrameFlags.kFill);

		// Disabling clipping
		pGraphics2d.SetClip(clipMemento);
	}

	public void Update()
	{
	}

	// Move view rect left or right
	public void MoveSelectionX(int delta)
	{
		// The value is being multiplied with factorX to make it relative to map width
		m_viewRect.m_x = (int)(GetX() - delta*m_scaleFactorX);
	}

	// Move view rect up or down
	public void MoveSelectionY(int delta)
	{
		// The value is being multiplied with factor Y to make it relative to map height
		m_viewRect.m_y = (int)(GetY() - delta*m_scaleFactorY);
	}

	// Getting x position
	public int GetX()
	{
		return m_x;
	}

	// Getting y position
	public int GetY()
	{
		return m_y;
	}

	// Getting width
	public int GetWidth()
	{
		return m_width;
	}

	// Getting height
	public int GetHeight()
	{
		return m_height;
	}

	private ICRenderSurface m_pMapSurface;
	private int m_x, m_y, m_width, m_height;
	/// <summary>
	/// MoveSelection places the frame at the origin minus delta times factor, so delta is a total
	/// offset; negative values move it right or down.
	/// </summary>
	private float m_scaleFactorX, m_scaleFactorY;
	private CRectangle m_viewRect = new CRectangle();
}
