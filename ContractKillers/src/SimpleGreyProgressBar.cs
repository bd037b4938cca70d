/// <summary>
/// Draws a progress bar sized to its background image. The value is a fraction from 0 to 1 that
/// sets how much of the inner width the tiled grey fill covers, and both end caps are drawn only
/// when the value is above 0.
/// </summary>
public class SimpleGreyProgressBar : Window
{
	private float m_value;
	
	private ImageRes m_imageBG = new ImageRes();
	private ImageRes m_imageBar = new ImageRes();
	private ImageRes m_imageBarLeft = new ImageRes();
	private ImageRes m_imageBarRight = new ImageRes();
	
	public SimpleGreyProgressBar(float value) : base(false)
	{
		m_value = value;
		m_imageBG.Create("SUR_PROGRESSBAR_CAREER");
		m_imageBar.Create("SUR_PROGRESSBAR_CAREER_GREY");
		m_imageBarLeft.Create("SUR_PROGRESSBAR_CAREER_GREY_LEFT");
		m_imageBarRight.Create("SUR_PROGRESSBAR_CAREER_GREY_RIGHT");
		SetSize(Window.ImageWidth(m_imageBG), Window.ImageHeight(m_imageBG));
	}
	
	public override void Paint(ref ICGraphics2d g)
	{
		DrawImage(ref g, m_imageBG, 0, 0, 0, 0);
		if (m_value > 0)
			DrawImage(ref g, m_imageBarLeft, 0, 0, 0, 0);
		int pos = Window.ImageWidth(m_imageBarLeft);
		// The fill spans the width minus the two end-cap widths, scaled by m_value. Example: width
		// 300, caps 10 each and value 0.5 give a 140-pixel fill from x = 10, with the right cap
		// drawn at x = 150.
		int size = (int)((Width() - pos * 2) * m_value);
		DrawTileImageHoriz(ref g, m_imageBar, pos, 0, size);
		pos += size;
		if (m_value > 0)
			DrawImage(ref g, m_imageBarRight, pos, 0, 0, 0);
		base.Paint(ref g);
	}
}
