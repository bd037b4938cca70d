/// <summary>
/// Paints a thin red scroll indicator for a ScrollingContainer: a dark red track down the centre
/// and a bright red thumb. The thumb's length is the visible fraction of the content, and its
/// offset follows the container's scroll position. Nothing is drawn while all the content is
/// visible.
/// </summary>
public class VertScrollerSimpleRed : ScrollingContainer.VertScroller
{
	public static SScreenAdaptingConstant VERT_SCROLL_WIDTH = new SScreenAdaptingConstant(3, 6, -1);
	
	public static SScreenAdaptingConstant VERT_SCROLL_PADDING_X = new SScreenAdaptingConstant(10, 20, -1);

	public override void Paint(ref ICGraphics2d g)
	{
		float scrollPos, scrollLen;
		if (!m_container.IsFullVisible())
		{
			scrollPos = m_container.ScrollPos();
			scrollLen = m_container.Height() / (float)m_container.ContentHeight();
		}
		else
		{
			return;
		}
		// Thumb length has a floor of 15 percent. scrollPos scales the free track (1 - scrollLen).
		// Example: a 200-pixel view of 1000-pixel content gives 0.2; at scrollPos 0.5 that gives
		// fs 0.4, so on a 400-pixel track the thumb starts at 160 and is 80 long.
		scrollLen = MathLib.Max(scrollLen, 0.15f);
		float fs = (1.0f - scrollLen) * scrollPos;
		float height = Height();
		int dpos = MathLib.Round(height * fs);
		int len = MathLib.Round(height * scrollLen);
		int haf = Width() / 2;
		// gray scroll back
		CDrawUtil.FillRect(haf - (int)VERT_SCROLL_WIDTH, 0, haf + (int)VERT_SCROLL_WIDTH, Height(), Window.ARGB(255, 130, 11, 11).color);
		// red scroller
		CDrawUtil.FillRect(haf - (int)VERT_SCROLL_WIDTH, dpos, haf + (int)VERT_SCROLL_WIDTH, dpos + len, Window.ARGB(255, 255, 0, 0).color);
	}
	
	public VertScrollerSimpleRed(ScrollingContainer p_container)
	{
		m_container = p_container;
		// VERT_SCROLL_WIDTH is both the desired width and the half-width of the drawn track, so
		// the track is twice that wide and centred on Width() / 2.
		SetDesiredWidth((int)VERT_SCROLL_WIDTH);
		SetPercentHeight(100, 0, 0);
		SetOutsetSpacing(0, 0, 0, 1);
	}
}
