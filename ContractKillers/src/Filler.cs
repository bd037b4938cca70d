/*
 * Draws a framed rectangle from nine images: four edges, four corners and a centre filler, passed
 * with the window's full size to DrawBorderFillRect. Filler's fields start as empty ImageRes
 * objects, so a subclass must load them. InsetPanel loads the inset image set and derives the
 * inset spacing from one corner.
 */
using com.zenmetor.shared;

public class Filler : WindowTransparent
{
	protected ImageRes imgBorderLeft = new ImageRes();
	protected ImageRes imgBorderRight = new ImageRes();
	protected ImageRes imgBorderTop = new ImageRes();
	protected ImageRes imgBorderBottom = new ImageRes();

	protected ImageRes imgCornerLeftTop = new ImageRes();
	protected ImageRes imgCornerRightTop = new ImageRes();
	protected ImageRes imgCornerLeftBottom = new ImageRes();
	protected ImageRes imgCornerRightBottom = new ImageRes();

	protected ImageRes imgFiller = new ImageRes();
	
	public Filler()
	{
	}

	/// <summary>
	/// Releases the three top-edge images this panel holds. Call it after construction, because
	/// InsetPanel's constructor replaces every image field with a newly loaded ImageRes.
	/// </summary>
	public void DisableTop()
	{
		imgCornerLeftTop.Release();
		imgBorderTop.Release();
		imgCornerRightTop.Release();
	}
	
	public void DisableBottom()
	{
		imgCornerLeftBottom.Release();
		imgBorderBottom.Release();
		imgCornerRightBottom.Release();
	}
	
	/// <summary>
	/// The frame covers the whole window, starting at local 0,0 and spanning Width() by Height().
	/// </summary>
	public override void Paint(ref ICGraphics2d g)
	{
		DrawBorderFillRect(ref g, imgBorderLeft, imgCornerLeftTop, imgBorderTop, imgCornerRightTop, imgBorderRight,
			imgCornerRightBottom, imgBorderBottom, imgCornerLeftBottom, imgFiller, 0, 0, Width(), Height());
	}
}

public class InsetPanel : Filler
{
	public InsetPanel()
	{
		imgBorderLeft = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_SIDE_LEFT", true));
		imgBorderRight = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_SIDE_RIGHT", true));
		imgBorderTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_SIDE_TOP", true));
		imgBorderBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_SIDE_BOTTOM", true));

		imgCornerLeftTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_CORNER_LEFT_TOP", true));
		imgCornerRightTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_CORNER_RIGHT_TOP", true));
		imgCornerLeftBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_CORNER_LEFT_BOTTOM", true));
		imgCornerRightBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_CORNER_RIGHT_BOTTOM", true));

		imgFiller = new ImageRes(App.SurfaceManager().CreateSurface("IDB_INSET_FILLER", true));

		// Only the top-left corner is measured, so the other corners' sizes never change the inset
		// spacing.
		int cornerW, cornerH;
		GetImageSize(imgCornerLeftTop, out cornerW, out cornerH);
		SetInsetSpacing(cornerW, cornerH);
	}
}
