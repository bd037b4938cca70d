/// <summary>
/// HUD progress bar built from a left cap, a tiled background, a colour fill and a right cap, with
/// an optional description image on the left. SetCurrValue and SetMaxValue go through
/// UpdateBarParams, which rebuilds the label from the display-mode bits and style and derives
/// m_percents. Paint fills that share of the width left over after the images. m_extraPercents
/// stays zero here; subclasses drive it to draw a second band in the extra colour. Surfaces are
/// loaded by resource id in CreateImpl and SetDescImage and released by id on Dispose.
/// </summary>
public class DRADARIA_ProgressBar : DRADARIA_Button
{
	public enum BarColors
	{
		COL_BLUE = 0,
		COL_BROWN = 1,
		COL_DARK_RED = 2,
		COL_GREEN = 3,
		COL_ORANGE = 4,
		COL_SWAMP = 5,

		COL_NONE = 6
	};

	public enum EStyle
	{
		STYLE_SLASH,
		STYLE_TIMER,

		STYLE_COUNT
	};

	/// <summary>
	/// These are display-mode bits combined with OR; CreateImpl defaults to current plus max, shown
	/// as "cur/max".
	/// </summary>
	public const int PB_MODE_CURRVALUE = 1 << 0;
	public const int PB_MODE_MAX_VALUE = 1 << 1;
	public const int PB_MODE_DONT_FILL_BAR = 1 << 2;
	public const int PB_MODE_JUST_BAR = 1 << 3;
	public const int PB_MODE_TEXT = 1 << 4;
	public const int PB_MODE_USE_SPECIAL_PERCENTS = 1 << 5;
	// Other names the screens use for the modes above and for the bar colours.
	public const int CURR_SLASH_MAX = PB_MODE_CURRVALUE | PB_MODE_MAX_VALUE, DISPLAY_RANGE = PB_MODE_JUST_BAR;
	public static class eDisplayMode { public const int CURR_FRACTION = CURR_SLASH_MAX; }
	public static class EDisplayMode { public const int DM_PER_FULL = CURR_SLASH_MAX; }
	public static class DisplayMode { public const int MONEY = PB_MODE_CURRVALUE; }
	public const int BAR_HEALTH = (int)BarColors.COL_DARK_RED, BAR_ARMOR = (int)BarColors.COL_BLUE, BAR_COUNTDOWN = (int)BarColors.COL_ORANGE;
	public static class EIndicatorType { public const int IT_PROGRESS_BAR = (int)BarColors.COL_GREEN; }
	public const int BUTTON_HEIGHT = 100;	// start width of a stats bar, as in CMainItemScreen

	/// <summary>
	/// Subclass animations empty their band over this time and start after half of it, 200 ms.
	/// </summary>
	public const float PROGRESS_DECREASE_TIME_MS = 400.0f;
	public const float PROGRESS_DECREASE_START_DELAY_MS = PROGRESS_DECREASE_TIME_MS / 2;

	/// <summary>
	/// Indexed by BarColors, so a colour argument must be 0 to 5; COL_NONE has no image.
	/// </summary>
	internal static string[] COLOR_IMAGES = new string[] {
		"IDB_HUD_PROGRESSBAR_BLUE",
		"IDB_HUD_PROGRESSBAR_BROWN",
		"IDB_HUD_PROGRESSBAR_DARK_RED",
		"IDB_HUD_PROGRESSBAR_GREEN",
		"IDB_HUD_PROGRESSBAR_ORANGE",
		"IDB_HUD_PROGRESSBAR_SWAMP"
	};

	protected float m_extraPercents;
	public static SScreenAdaptingConstant TEXT_Y_SHIFT = new SScreenAdaptingConstant(2, -1, -1);

	protected int m_maxValue;
	protected int m_currValue;
	XString m_textStr = new XString();
	protected float m_percents;

	private uint m_extraImageWidth;
	private uint m_extraImageHeight;

	private string m_imgId;

	private int m_trackingValue;

	private int m_displayMode;

	private TextAlign m_oldCrapAlign;
	private int m_textAlign;
	private int m_textX;
	private int m_textY;


	private string m_resLeft;
	private string m_resRight;
	private string m_resBar;
	private string m_resFill;
	private string m_extraFill;

	private com.zenmetor.shared.ICRenderSurface m_pFillImage;
	private com.zenmetor.shared.ICRenderSurface m_pExtraFillImage;
	private com.zenmetor.shared.ICRenderSurface m_pExtraImage;
	private com.zenmetor.shared.ICRenderSurface m_pLeftImage;
	private com.zenmetor.shared.ICRenderSurface m_pRightImage;
	private com.zenmetor.shared.ICRenderSurface m_pBackgroundImage;

	private EStyle m_style;

	private bool m_bShowLabel;

	public DRADARIA_ProgressBar(int color, int width, int extraColor = -1) 
	: base()
	{
		m_pExtraImage = null;
		m_resLeft = "IDB_HUD_PROGRESSBAR_LEFT";
		m_resRight = "IDB_HUD_PROGRESSBAR_RIGHT";
		m_resBar = "IDB_HUD_PROGRESSBAR";
		m_extraPercents = 0;
		m_bShowLabel = true;
		m_style = EStyle.STYLE_SLASH;
		m_percents = 0;
		m_resFill = COLOR_IMAGES[color];
		// A negative extraColor, the default, leaves m_extraFill null, so Paint draws no band.
		m_extraFill = extraColor >= 0 ? COLOR_IMAGES[extraColor] : null;
			
		CreateImpl(width);
	}

	public DRADARIA_ProgressBar(int width, string resColor, string resLeft, string resRight, string resBar, string resExtraColor = null)
		: base()
	{
		m_pExtraImage = null;
		m_resLeft = resLeft;
		m_resRight = resRight;
		m_resBar = resBar;
		m_resFill = resColor;
		m_extraFill = resExtraColor;
		m_bShowLabel = true;
		m_extraPercents = 0;
		m_style = EStyle.STYLE_SLASH;
		m_percents = 0;

		CreateImpl(width);
	}

	public void SetDescImage(string imgId)
	{
		// The previous description image is released by its id before a new one replaces it.
		if (m_pExtraImage != null && m_imgId != null)
		{
			App.SurfaceManager().ReleaseSurface(m_imgId);
		}

		m_pExtraImage = App.SurfaceManager().CreateSurface(imgId);
		m_imgId = imgId;
		// The bar takes the image's height, then the text position is recomputed for the new size
		// using the last alignment.
		m_height = (short)ImageHeight(m_pExtraImage);
		SetSize(Width(), (int)m_height);
		SetDesiredHeight((int)m_height);
		SetTextAlign(m_oldCrapAlign);
	}

	public void SetMaxValue(int maxValue)
	{
		// Equal values return early, so a changed style or display mode shows in the text only
		// after a value changes or UpdateBarParams is called directly.
		if (m_maxValue == maxValue)
			return;
		m_maxValue = maxValue;
		UpdateBarParams();
	}

	public virtual void SetCurrValue(int currValue)
	{
		if( m_currValue == currValue )
			return;
		m_currValue = currValue;
		UpdateBarParams();
	}
	
	public void SetText(XString text)
	{
		m_textStr = text;
	}
	
	public int GetCurrValue()
	{
		return m_currValue;
	}
	
	public int GetMaxValue()
	{
		return m_maxValue;
	}



	public void SetSpecialPercents(float percents)
	{
		m_percents = percents;
	}
	
	public float GetSpecialPercents()
	{
		return m_percents;
	}

	public void SetTextAlign(TextAlign align)
	{
		// Positions come from the current Width and Height, which is why SetDescImage reapplies
		// the stored alignment after resizing.
		m_oldCrapAlign = align;
		switch (align)
		{
		case TextAlign.TEXT_ALIGN_CENTER:
			m_textX = Width() / 2;
			m_textY = Height() / 2;
			m_textAlign = TEXT_ALIGN_CENTER | TEXT_ALIGN_VCENTER;
			break;
		case TextAlign.TEXT_ALIGN_RIGHT:
			// Right-aligned text is anchored past the fill area and right cap, plus a gap of 20
			// pixels on HD or 10 otherwise.
			m_textX = GetFillWidth() + ImageWidth(m_pRightImage) + (App.IsHD() ? 20 : 10);
			m_textY = Height() / 2;
			m_textAlign = TEXT_ALIGN_RIGHT | TEXT_ALIGN_VCENTER;
			break;
		case TextAlign.TEXT_ALIGN_LEFT:
			m_textX = ImageWidth(m_pExtraImage);
			m_textY = Height() / 2;
			m_textAlign = TEXT_ALIGN_LEFT;
			break;
		}
	}

	public void SetDisplayMode(int displayMode)
	{
		m_displayMode = displayMode;
	}

	public void UpdateBarParams()
	{
		// With both value bits the text is "cur/max", or just "cur" when max is 0 or less, or a
		// clock string in STYLE_TIMER. With only the current bit it is the number, and JUST_BAR
		// clears it. With none of these bits the text set by SetText stays.
		if ((m_displayMode & PB_MODE_CURRVALUE) != 0 && (m_displayMode & PB_MODE_MAX_VALUE) != 0)
		{
			m_textStr.Clear();
			switch (m_style) {
			case EStyle.STYLE_SLASH:
				m_textStr.Append(XString.ToString(m_currValue));
				if (m_maxValue > 0)
				{
					m_textStr.Append("/");
					m_textStr.Append(XString.ToString(m_maxValue));
				}
				break;
			case EStyle.STYLE_TIMER:
				m_textStr.Append("" + DGHelper.ClockStringFromSeconds((uint)m_currValue));
				break;
			}
		}
		else if ((m_displayMode & PB_MODE_CURRVALUE) != 0)
		{
			m_textStr.Clear();
			m_textStr = XString.ToString(m_currValue);
		}
		else if ((m_displayMode & PB_MODE_JUST_BAR) != 0)
		{
			m_textStr.Clear();
		}
		// The percent uses integer division: 37 of 120 gives 3700 / 120 = 30. With special
		// percents on, or max 0, m_percents keeps its previous value.
		if ((m_displayMode & PB_MODE_USE_SPECIAL_PERCENTS) == 0 && m_maxValue != 0)
		{
			m_percents = (m_currValue * 100) / m_maxValue;
		}
	}

	public void ShowLabel(bool isShown)
	{
		m_bShowLabel = isShown;
	}

	public void SetStyle(EStyle style)
	{
		m_style = style;
	}

	public override void Init()
	{
		base.Init();
	}
	
	public override void Update()
	{
		base.Update();
	}

	public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
	{
		int cX = 0;
		int cY = 0;
		// With a description image, the bar starts at half that image's width. It is centred
		// vertically against the image when the image is taller than the left cap.
		if (m_pExtraImage != null)
		{
			cX = (int)App.SurfaceManager().GetSurfaceWidth(m_pExtraImage) / 2;
			var extraHeight = App.SurfaceManager().GetSurfaceHeight(m_pExtraImage);
			var leftHeight = App.SurfaceManager().GetSurfaceHeight(m_pLeftImage);
			if (extraHeight > leftHeight)
				cY += (int)(extraHeight / 2 - leftHeight / 2);
		}
		DrawImage(ref g, m_pLeftImage, cX, cY, 0, 0);
		cX += (int)App.SurfaceManager().GetSurfaceWidth(m_pRightImage);
		DrawTileImageHoriz(ref g, m_pBackgroundImage, cX, cY, GetFillWidth());

		if ((m_displayMode & PB_MODE_DONT_FILL_BAR) == 0)
		{
			// The main fill covers the lower of the old and new percent, and the band covers the
			// gap. At 50 percent with a band of 30, the main fill ends at 50 and the band reaches
			// 80. At 70 with a band of -40, the main fill ends at 30 and the band reaches 70.
			float startItemPercents = m_percents;
			if (m_extraPercents < 0.0f)
				startItemPercents += m_extraPercents;
			float percents = MathLib.Max(m_percents, m_percents + m_extraPercents);
			if (!GlobalFunctions.CHECK(startItemPercents >= 0, "Percent should be zero"))
				startItemPercents = 0;
			int fillingWidth = (int)(percents * GetFillWidth() / 100);
			int startItemWidth = (int)(startItemPercents * GetFillWidth() / 100);
			if (startItemWidth > GetFillWidth())
				startItemWidth = GetFillWidth();
			DrawTileImageRect(ref g, m_pFillImage, cX, cY, startItemWidth, ImageHeight(m_pFillImage));

			// The band is drawn only when an extra colour exists and the band is nonzero.
			if (m_extraFill != null && m_extraPercents != 0.0f)
			{
				int itemWidth = fillingWidth - startItemWidth;
				DrawTileImageRect(ref g, m_pExtraFillImage, cX + startItemWidth, cY, itemWidth, ImageHeight(m_pExtraFillImage));
			}
		}

		DrawImage(ref g, m_pRightImage, cX + GetFillWidth(), cY, 0, 0);

		if (m_bShowLabel)
			DrawFontText(ref g, CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS), m_textStr, m_textX, m_textY + (int)TEXT_Y_SHIFT, m_textAlign);
		if (m_pExtraImage != null)
		{
			DrawImage(ref g, m_pExtraImage, 0, 0, 0, 0);
		}
		base.Paint(ref g);
	}

	protected virtual void ReleaseResources()
	{
		App.SurfaceManager().ReleaseSurface(m_resLeft);
		App.SurfaceManager().ReleaseSurface(m_resRight);
		App.SurfaceManager().ReleaseSurface(m_resBar);
		App.SurfaceManager().ReleaseSurface(m_resFill);
		// The optional surfaces are released only if they were loaded.
		if (m_imgId != null)
			App.SurfaceManager().ReleaseSurface(m_imgId);
		if (m_extraFill != null)
			App.SurfaceManager().ReleaseSurface(m_extraFill);
	}

	public override void Dispose()
	{
		base.Dispose();
		ReleaseResources();
	}

	private int GetFillWidth()
	{
		// The fill area is the bar width less the widths of the description image, the left cap
		// and the right cap.
		return (int)(Width() - App.SurfaceManager().GetSurfaceWidth(m_pExtraImage) - App.SurfaceManager().GetSurfaceWidth(m_pLeftImage) - App.SurfaceManager().GetSurfaceWidth(m_pRightImage));
	}

	private void CreateImpl(int width)
	{
		m_pLeftImage = App.SurfaceManager().CreateSurface(m_resLeft);
		m_pRightImage = App.SurfaceManager().CreateSurface(m_resRight);
		m_pBackgroundImage = App.SurfaceManager().CreateSurface(m_resBar);
		m_pFillImage = App.SurfaceManager().CreateSurface(m_resFill);
		if (m_extraFill != null)
 			m_pExtraFillImage = App.SurfaceManager().CreateSurface(m_extraFill);

		SetLayoutType(ELayoutType.LT_SIMPLE);
		int sy = (int)App.SurfaceManager().GetSurfaceHeight(m_pBackgroundImage);
		SetDesiredWidth(width);
		SetDesiredHeight(sy);
		SetSize(width, sy);
		// Values start at -1, and the label stays empty until a set call changes a value.
		m_maxValue = -1;
		m_currValue = -1;
		m_imgId = null;
		SetTextAlign(TextAlign.TEXT_ALIGN_CENTER);
		m_displayMode = PB_MODE_CURRVALUE | PB_MODE_MAX_VALUE;
	}
}
