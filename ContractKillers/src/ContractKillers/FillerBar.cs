/*
 * Builds a horizontal bar from three progress-bar surfaces. The end caps' widths become inset
 * spacing, and a spacer the size of the middle image sets the content size and desired height.
 */
using com.zenmetor.shared;

namespace ContractKillers
{
	public class FillerBar : Filler
	{
		public FillerBar()
		{		
			imgCornerLeftTop.Create("SUR_HUD_PROGRESSBAR_LEFT");
			imgBorderTop.Create("SUR_HUD_PROGRESSBAR");
			imgCornerRightTop.Create("SUR_HUD_PROGRESSBAR_RIGHT");
			int height;
			int width, tempHeight;

			Window.GetImageSize(imgCornerRightTop, out width, out height);
			int imageCornerRightTopWidth = width;

			Window.GetImageSize(imgCornerLeftTop, out width, out tempHeight);
			int imageCornerLeftTopWidth = width;

			SetInsetSpacing(0, imageCornerRightTopWidth, 0, imageCornerLeftTopWidth);
			
			Window.GetImageSize(imgBorderTop, out width, out height);
			
			AddToFront(new SpacerWindow(width,height));
			SetDesiredHeight(height);
		}
	}
}
