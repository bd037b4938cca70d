/*
 * Displays one render surface inside a window. The surface is drawn once with alignment, or tiled
 * horizontally, vertically or over the whole rect. The fill type also sets the desired size used
 * by layout. Optional scale, pixel shift and a time-driven blink blend are applied while painting.
 * The surface can come from an ImageRes, a raw surface or a resource id. An id-based surface is
 * released on Dispose or on the next SetImageById.
 */
using com.zenmetor.shared;

public class ImageWindow : Window
{
	/// <summary>
	/// FT_SINGLE sizes the window to the image. FT_HORIZ and FT_VERT stretch one axis to 100% and
	/// tile along it. FT_CONTENT stretches both axes and tiles the whole rect.
	/// </summary>
	public enum EFillType
	{
		FT_SINGLE,
		FT_HORIZ,
		FT_VERT,
		FT_CONTENT,	// Fills all rectanlge
	}
	
	protected ICRenderSurface m_imageSurface;
	protected EFillType m_fillType;
	
	/// <summary>
	/// The shift is added only in FT_SINGLE drawing.
	/// </summary>
	private int m_shiftX, m_shiftY;
	
	public void SetShift(int sx, int sy)
	{
		m_shiftX = sx;
		m_shiftY = sy;
	}
	
	private bool m_isBlinking;
	/// <summary>
	/// SetFillType reads these as fixed-point values through FixedToInt32, while Paint passes them
	/// raw to g.Scale. A value of 0 means unscaled.
	/// </summary>
	private int m_scaleX;
	private int m_scaleY;

	public void SetBlinking(bool blink)
	{
		m_isBlinking = blink;
	}
	
	protected ImageRes m_image = new ImageRes();
	/// <summary>
	/// Empty means no surface was acquired by id. Otherwise it holds the id this window must hand
	/// back to the surface manager.
	/// </summary>
	private string m_imgResId = "";
	
	public ImageWindow() : base(false)
	{
		m_scaleX = m_scaleY = 0;
		SetLayoutType(ELayoutType.LT_ALIGN);
		SetAlign(36);
		m_fillType = EFillType.FT_SINGLE;
		m_shiftX = m_shiftY = 0;
		m_imageSurface = null;
		m_isBlinking = false;
	}
	
	public ImageWindow(EFillType fillType, ImageRes image) : base(false)
	{
		m_scaleX = m_scaleY = 0;
		SetLayoutType(ELayoutType.LT_ALIGN);
		SetAlign(36);
		m_image = image;
		m_imageSurface = m_image.Surface;
		m_shiftX = m_shiftY = 0;
		SetFillType(fillType);
		m_isBlinking = false;
	}
	
	public override void Dispose()
	{
		if (m_imgResId.Length > 0) {
			App.SurfaceManager().ReleaseSurface(m_imgResId);
		}
		base.Dispose();
	}
	
	public void SetImage(ImageRes image)
	{
		m_image = image;
		m_imageSurface = m_image.Surface;
		SetFillType(m_fillType);
	}
	
	public void SetImage(ICRenderSurface image)
	{
		m_imageSurface = image;
		SetFillType(m_fillType);
	}
	
	/// <summary>
	/// The new surface is created before the previous id is released. The ImageRes from an earlier
	/// SetImage is released because drawing now uses the id-based surface.
	/// </summary>
	public void SetImageById(string resId)
	{
		m_imageSurface = App.SurfaceManager().CreateSurface(resId, true);
		if (m_imgResId.Length > 0) {
			App.SurfaceManager().ReleaseSurface(m_imgResId);
		}
		m_image.Release();
		m_imgResId = resId;
		SetFillType(m_fillType);
	}
	
	/// <summary>
	/// Desired size is recomputed from the current surface. Example: a 32x16 image with scaleX
	/// whose integer part is 2 gives a desired width of 64. An integer part of 0 or less keeps the
	/// image size.
	/// </summary>
	public void SetFillType(EFillType fillType)
	{
		m_fillType = fillType;
		
		int imgW = ImageWidth(m_imageSurface);
		int imgH = ImageHeight(m_imageSurface);
		if (CMathFixed.FixedToInt32(m_scaleX) > 0) {
			imgW *= CMathFixed.FixedToInt32(m_scaleX);
		}
		if (CMathFixed.FixedToInt32(m_scaleY) > 0) {
			imgH *= CMathFixed.FixedToInt32(m_scaleY);
		}
		
		switch (m_fillType) {
		case EFillType.FT_SINGLE:
			SetDesiredWidth(imgW);
			SetDesiredHeight(imgH);
			break;
		case EFillType.FT_HORIZ:
			SetPercentWidth(100);
			SetDesiredHeight(imgH);
			break;
		case EFillType.FT_VERT:
			SetDesiredWidth(imgW);
			SetPercentHeight(100);
			break;
		case EFillType.FT_CONTENT:
			SetPercentWidth(100);
			SetPercentHeight(100);
			break;
		}
	}
	
	public ICRenderSurface GetImage()
	{
		return m_imageSurface;
	}
	
	/// <summary>
	/// Does not re-run SetFillType, so the desired size reflects the new scale only after the next
	/// SetFillType or SetImage call.
	/// </summary>
	public void SetScale(int scaleX, int scaleY)
	{
		m_scaleX = scaleX;
		m_scaleY = scaleY;
	}
	
	/// <summary>
	/// The scale is applied first and undone at the end with App.GetScaleBack. Both steps run only
	/// when both scales are positive.
	/// </summary>
	public override void Paint(ref ICGraphics2d g)
	{
		if (m_scaleX > 0 && m_scaleY > 0) {
			g.Scale(m_scaleX, m_scaleY);
		}

		int flags;
		if (m_isBlinking)
		{
			flags = 600;
			// The blink period is 600 ms. The factor is |t - 300| / 360 + 0.2: about 1.03 at t =
			// 0, falling to 0.2 at t = 300, then rising again.
			BeginBlend(ref g, (MathLib.Abs((float)(ICStdUtil.GetUpTimeMS() % flags) - flags / 2) / (flags * 1.2f * 0.5f)) + 0.2f, 1.0f, 1.0f, 0, true, false);
		}

		// The variable is reused to hold alignment flags for the drawing below.
		flags = Align();
		switch (m_fillType) {
		case EFillType.FT_SINGLE:
		{
			int origX, origY;
			if ((flags & ALIGN_LEFT) != 0) {
				origX = 0;
			} else if ((flags & ALIGN_RIGHT) != 0) {
				origX = Width();
			} else {
				// With no left or right flag, HCENTER is added so DrawImage anchors the image's
				// centre at the window centre.
				flags |= ALIGN_HCENTER;
				origX = Width() / 2;
			}
			
			if ((flags & ALIGN_TOP) != 0) {
				origY = 0;
			} else if ((flags & ALIGN_BOTTOM) != 0) {
				origY = Height();
			} else {
				flags |= ALIGN_VCENTER;
				origY = Height() / 2;
			}
			DrawImage(ref g, m_imageSurface, origX + m_shiftX, origY + m_shiftY, flags);
			break;
		}
		case EFillType.FT_HORIZ:
		{
			int origY = 0;
			if ((flags & ALIGN_BOTTOM) != 0) {
				// Bottom alignment puts the image's lower edge on the window's lower edge. This
				// uses the unscaled image height.
				origY = Height() - ImageHeight(m_imageSurface);
			} else if ((flags & ALIGN_VCENTER) != 0) {
				origY = Height() / 2 - ImageHeight(m_imageSurface) / 2;
			}
			DrawTileImageHoriz(ref g, m_imageSurface, 0, origY,  Width());
			break;
		}
		case EFillType.FT_VERT:
		{
			int origX = 0;
			if ((flags & ALIGN_RIGHT) != 0) {
				origX = Width() - ImageWidth(m_imageSurface);
			} else if ((flags & ALIGN_HCENTER) != 0) {
				origX = Width() / 2 - ImageWidth(m_imageSurface) / 2;
			}
			DrawTileImageVert(ref g, m_imageSurface, origX, 0, Height());
			break;
		}
		case EFillType.FT_CONTENT:
			DrawTileImageRect(ref g, m_imageSurface);
			break;
		}
		
		if (m_isBlinking) 
		{
			EndBlend(ref g);
		}
 		if (m_scaleX > 0 && m_scaleY > 0) {
			g.Scale(App.GetScaleBack(m_scaleX), App.GetScaleBack(m_scaleY));
		}
	}
}
