/*
 * WindowTransparent is a Window whose Paint draws nothing, so only its children show.
 * HorizImageWindow builds a row of up to three ImageWindow children from left, middle and right
 * images. Each child is tiled horizontally or over the whole area depending on useVertFilling.
 */
using com.zenmetor.shared;

public class WindowTransparent : Window
{
	public WindowTransparent() : base(false)
	{
	}
	
	public override void Paint(ref ICGraphics2d g)
	{
	}
}

public class HorizImageWindow : WindowTransparent
{
	public HorizImageWindow(ImageRes left, ImageRes middle, ImageRes right, bool useVertFilling = false)
	{
		SetLayoutType(ELayoutType.LT_ALIGN);
		SetPercentWidth(100);
		if (useVertFilling){
			SetPercentHeight(100);
			SetAlign(64);
		}else{
			SetHeightByContent(0,0);
			SetAlign(36);
		}
		
		// col grows only for valid images, so a missing left image puts the middle one in cell 0.
		int col = 0;
		Window child;
		if (left.IsValid()) {
			child = new ImageWindow(useVertFilling ? ImageWindow.EFillType.FT_VERT : ImageWindow.EFillType.FT_SINGLE, left);
			child.SetCellPos(col++, 0, 1, 1);
			child.SetAlign(ALIGN_VCENTER);
			AddToFront(child);
		}
		if (middle.IsValid()) {
			child = new ImageWindow(useVertFilling ? ImageWindow.EFillType.FT_CONTENT : ImageWindow.EFillType.FT_HORIZ, middle);
			child.SetCellPos(col++, 0, 1, 1);
			child.SetAlign(ALIGN_VCENTER);
			AddToFront(child);
		}
		if (right.IsValid()) {
			child = new ImageWindow(useVertFilling ? ImageWindow.EFillType.FT_VERT : ImageWindow.EFillType.FT_SINGLE, right);
			child.SetCellPos(col++, 0, 1, 1);
			child.SetAlign(ALIGN_VCENTER);
			AddToFront(child);
		}
	}
}
