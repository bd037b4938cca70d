/*
 * Defines an image menu button whose touch area can reach past its drawn image by a margin on each
 * side. The window size is the image size, widened to the caption width when a caption is set,
 * plus twice m_extraTouchAreaSize. SetCorner, Left, Top, GetWidth and GetHeight take that margin
 * back out, so callers work in image coordinates. Paint draws the image, then either a blinking
 * overlay or the pressed image centred over it, then the caption. TButtonDescpription only holds
 * two image ids.
 */
using System.Linq;
using com.zenmetor.shared;

public class TButtonDescpription
{
	public string sideImageId;
	public string centerImageId;

	public TButtonDescpription()
	{
	}
}

/* Represents Image Button with optional caption.
 * By default has size of image but if caption is set,
 * size of button is adjusted to fit image or caption,
 * whichever is larger. In case of caption, button must
 * know Width() and Height() and re-position its image
 * and caption accordingly as it is possible candidate
 * for layout.
*/
public class DRADARIA_MenuButton : DRADARIA_Button
{
	public enum EMBEvent : uint { MB_EVENT_AVATAR_PRESSED = GlobalEventIds.EventId_ChangeAvatarButton }
	public const int CAPTION_SPACING = 0;
	private ICRenderSurface m_image;
	private ICRenderSurface m_pressedImage;
	private ICRenderSurface m_blinkImage;
	private CFont m_font;
	private int m_extraTouchAreaSize;
	private bool m_isBlinking;
	private int m_buttonType;

	private XString m_caption = new XString();

	/**
	 * default constructor;
	 */
	public DRADARIA_MenuButton()
	{
		m_image = null;
		m_pressedImage = null;
		m_isBlinking = false;
		m_blinkImage = null;
		m_buttonType = -1;
		m_extraTouchAreaSize = 0;
		m_font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
	}

	/// <summary>
	/// Example: a 100×40 image, a 120-pixel caption and a margin of 10 give a 140×60 window.
	/// m_image must already be set, since its size is read without a check.
	/// </summary>
	private void UpdateSize()
	{
		uint w, h;
		// Set image size
		m_image.GetWidthAndHeight(out w, out h);
		// Correct size if caption is bigger
		if (!m_caption.IsEmpty())
		{
			w = (uint)MathLib.Max(m_font.MeasureTextWidth(m_caption), (int)w);
		}
		SetSize(
			(int)w + 2 * m_extraTouchAreaSize,
			(int)h + 2 * m_extraTouchAreaSize);
	}

	private void setImage(ICRenderSurface image)
	{
		m_image = image;
		UpdateSize();
	}

	public override void Init()
	{
	}

	public override void Paint(ref ICGraphics2d g)
	{
		// Centres the image horizontally in the inner area: with Width 140, margin 10 and a
		// 100-wide image, x = (140 - 20 - 100) / 2 + 10 = 20.
		int x = (Width() - 2 * m_extraTouchAreaSize - Window.ImageWidth(m_image)) / 2 + m_extraTouchAreaSize;
		int y = m_extraTouchAreaSize;
		DrawImage(ref g, m_image, x, y);
		if (m_isBlinking && m_blinkImage != null)
		{
			int bliningPeriod = 600;
			// The blend factor follows a 600 ms triangle wave, |uptime % 600 - 300| / 360 + 0.2,
			// so it is 0.2 in the middle of each period and about 1.03 at its start.
			BeginBlend(ref g, MathLib.Abs(((int)(ICStdUtil.GetUpTimeMS() % bliningPeriod)) - bliningPeriod / 2) / (bliningPeriod * 0.5f * 1.2f) + 0.2f);
			DrawImage(ref g, m_blinkImage, (Window.ImageWidth(m_image) - Window.ImageWidth(m_blinkImage)) / 2 + x, (Window.ImageHeight(m_image) - Window.ImageHeight(m_blinkImage)) / 2 + y);
			EndBlend(ref g);
		}
		else if (IsPressed() && m_pressedImage != null)
		{
			DrawImage(ref g, m_pressedImage, (Window.ImageWidth(m_image) - Window.ImageWidth(m_pressedImage)) / 2 + x, (Window.ImageHeight(m_image) - Window.ImageHeight(m_pressedImage)) / 2 + y);
		}
		int fontHeight = m_font.GetFontHeight();
		if(!m_caption.IsEmpty())
		{
			DrawFontText(ref g, m_font, m_caption,
				 Width() / 2, (int)(App.SurfaceManager().GetSurfaceHeight(m_image) - fontHeight / 2),
				 36);
		}
	}

	/// <summary>
	/// Fields are nulled after release, so a second call releases nothing again.
	/// </summary>
	protected virtual void ReleaseResources()
	{
		if (m_image != null)
		{
			App.SurfaceManager().ReleaseSurface(m_image);
		}
		if (m_pressedImage != null)
		{
			App.SurfaceManager().ReleaseSurface(m_pressedImage);
		}
		if (m_blinkImage != null)
		{
			App.SurfaceManager().ReleaseSurface(m_blinkImage);
		}
		m_image = null;
		m_pressedImage = null;
		m_blinkImage = null;
	}

	public override void Dispose()
	{
		ReleaseResources();
		base.Dispose();
	}

	public int GetWidth()
	{
		return Width() - 2 * m_extraTouchAreaSize;
	}

	public int GetHeight()
	{
		return Height() - 2 * m_extraTouchAreaSize;
	}

	public override void SetCorner(int p_x, int p_y)
	{
		base.SetCorner(p_x - m_extraTouchAreaSize, p_y - m_extraTouchAreaSize);
	}

	public override int Left()
	{
		return base.Left() + m_extraTouchAreaSize;
	}

	public override int Top()
	{
		return base.Top() + m_extraTouchAreaSize;
	}

	public int GetButtonType()
	{
		return m_buttonType;
	}

	public void SetButtonType(int val)
	{
		m_buttonType = val;
	}

	/// <summary>
	/// Replaces the image and resizes the button. When an image with "_ACTIVE" appended to the id
	/// exists, it is also loaded as the pressed image.
	/// </summary>
	public void setImage(string imageId)
	{
		if (m_image != null)
		{
			App.SurfaceManager().ReleaseSurface(m_image);
		}
		setImage(App.SurfaceManager().CreateSurface(imageId, true));
		CStrChar pressedImageId = imageId;
		pressedImageId += "_ACTIVE";
		if (App.SurfaceManager().IsImageExists(pressedImageId.ToString()))
		{
			setPressedImage(App.SurfaceManager().CreateSurface(pressedImageId.ToString(), true));
		}
	}

	public void setPressedImage(ICRenderSurface image)
	{
		m_pressedImage = image;
	}

	public void setPressedImage(string imageId)
	{
		if (m_pressedImage != null)
		{
			App.SurfaceManager().ReleaseSurface(m_pressedImage);
		}
		m_pressedImage = App.SurfaceManager().CreateSurface(imageId, true);
	}

	/// <summary>
	/// The caption is resolved through Window.ResString before the size is recomputed, so an image
	/// must already be set.
	/// </summary>
	public void SetCaption(string ids)
	{
		m_caption = Window.ResString(ids);
		UpdateSize();
	}

	/// <summary>
	/// Same width rule as UpdateSize, but reports the desired size without the touch margin.
	/// </summary>
	public void SetDesiredSizes()
	{
		uint w, h;
		// Set image size
		m_image.GetWidthAndHeight(out w, out h);
		// Correct size if caption is bigger
		if (!m_caption.IsEmpty())
		{
			w = (uint)MathLib.Max(m_font.MeasureTextWidth(m_caption), (int)w);
		}
		SetDesiredWidth((int)w);
		SetDesiredHeight((int)h);
	}

	public int GetImageWidth()
	{
		return Window.ImageWidth(m_image);
	}

	/// <summary>
	/// The new margin changes the window size only at the next UpdateSize, run by setImage or
	/// SetCaption.
	/// </summary>
	public void SetExtraTouchAreaSize(int size)
	{
		m_extraTouchAreaSize = size;
	}

	public void SetBlinking(bool blink)
	{
		m_isBlinking = blink;
	}

	public void SetBlinkingImage(string blinkImageId)
	{
		if (m_blinkImage != null)
		{
			App.SurfaceManager().ReleaseSurface(m_blinkImage);
		}
		m_blinkImage = App.SurfaceManager().CreateSurface(blinkImageId, true);
	}

};
