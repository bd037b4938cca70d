/// <summary>
/// A button built from stacked image windows with one replaceable caption window on top. AddImage
/// grows the button to fit the widest and tallest image; the string overload also records the
/// resource id so Dispose releases each surface it created. SetText closes the previous caption
/// before adding a new one, and UpdateText and SetFont act on that latest caption. Update dims the
/// button to 70 percent opacity while it is pressed and has a command.
/// </summary>
public class CImageButton : DRADARIA_Button
{
	// Caption alignments for SetText: above the images, or centred over them (the default).
	public static class EImageAlignType { public const int ABOVE = ALIGN_CENTER_TOP, BEHIND = ALIGN_CENTER; }

	override public void Update()
	{	
		base.Update();
		if (IsPressed() && HasCommand())
			SetOpacity(0.7f);
		else
			SetOpacity(1);
	}
	
	public CImageButton()
	{
		m_lastAddedTextWindow = null;
		m_extraHeight = 0;
		SetSize(0, 0);
		SetHeightByContent(0, 0);
		SetWidthByContent(0, 0);
	}
	
	public override void Dispose()
	{
		for (int i = 0; i < m_imageResIds.Size(); ++i)
			App.SurfaceManager().ReleaseSurface(m_imageResIds.ElementAt(i).ToChar());
		m_imageResIds.RemoveAllElements();
		base.Dispose();
	}
	
	public void AddImage(ICRenderSurface surf, int x = 0, int y = 0)
	{
		ImageWindow iw = new ImageWindow();
		iw.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		iw.SetImage(surf);
		// Each check can grow only one dimension, and both add m_extraHeight to the height, so
		// call SetExtraHeight before adding images. Example: with extra height 10, a 100x40 image
		// on an empty button first sets 100x10, then 100x50.
		if (Width() < Window.ImageWidth(surf))
			SetSize(Window.ImageWidth(surf), Height() + (int)m_extraHeight);
		if (Height() < Window.ImageHeight(surf))
			SetSize(Width(), Window.ImageHeight(surf) + (int)m_extraHeight);
		AddToFront(iw);
	}
	
	public void AddImage(string resId, int x = 0, int y = 0)
	{
		// The id is recorded so Dispose releases the surface created below; surfaces passed
		// straight to the other overload are not released here.
		m_imageResIds.AddElement(resId);
		AddImage(App.SurfaceManager().CreateSurface(resId, true), 0, 0);
	}
	
	// Sometimes it's necessary
	public void SetExtraHeight(uint height)
	{
		m_extraHeight = height;
	}
	
	public void SetText(XString text, int align = 36, CFont font = null, int shiftY = 0, int percentHeight = 0)
	{
		// Only one caption exists at a time; m_lastAddedTextWindow always points to the newest
		// one.
		if (m_lastAddedTextWindow != null)
			m_lastAddedTextWindow.Close();
		TextWindow textWnd = new TextWindow();
		if (font == null)
			font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		textWnd.SetText(text, font);
		textWnd.SetAlign(align);
		textWnd.SetHeightByContent(0, 0);
		if (percentHeight > 0)
			textWnd.SetPercentHeight(percentHeight, 0, 0);
		textWnd.setDebugBorders(true);
		textWnd.SetWidthByContent(0, 0);
		textWnd.SetOutsetSpacing(shiftY, 0, 0, 0);
		AddToFront(textWnd);
		m_lastAddedTextWindow = textWnd;
	}

	public void UpdateText(XString text)
	{
		if (m_lastAddedTextWindow != null)
			m_lastAddedTextWindow.SetText(text);
	}
	
	public void SetFont(CFont font)
	{
		// Must follow a SetText call, because m_lastAddedTextWindow starts out null.
		m_lastAddedTextWindow.SetFont(font);
	}
	
	private CVector<XString> m_imageResIds = new CVector<XString>();
	private uint m_extraHeight;
	
	private CFont m_pFont;
	private TextWindow m_lastAddedTextWindow;
}
