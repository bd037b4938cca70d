/*
 * Builds the notification window shown when an achievement is received, drawn over a single
 * background image. A completed achievement gets its icon aligned to the top left of this window
 * itself. The name and description sit in a transparent inner window whose insets depend on
 * completion. An unfinished achievement shows its percentage before the name instead of an icon.
 */
using DorreVan;
using com.zenmetor.shared;
// ----------------------------------
// AchievementReceived Window
// ----------------------------------

internal class AchievementReceivedWindow : ImageWindow
{
	public AchievementReceivedWindow ( int currentProgress, int totalProgress, XString screenName, XString description, XString completedDescription, XString imageResourceId )
        :  base ( ImageWindow.EFillType.FT_SINGLE, new ImageRes ( "SUR_ACHIEVEMENT_BG" ) )
    {
	    bool achievement_completed = ( currentProgress == totalProgress );
	    // This value is used only in the unfinished branch: 7 of 20 gives 35 and the name becomes
	    // "35%  " plus the name, and no progress still shows "0%".
	    float achievement_progress = (float)( currentProgress * 100 ) / (float)( totalProgress );

	    int horz_inset_info = (int)new SScreenAdaptingConstant ( 3, 16 );
	    int vert_inset_info = (int)new SScreenAdaptingConstant ( 14, 28 );
	    int horz_inset_info_bit = (int)new SScreenAdaptingConstant ( 80, 140 );
	    int vert_inset_info_bit = (int)new SScreenAdaptingConstant ( 14, 28 );
        int horz_inset_icon = (int)new SScreenAdaptingConstant ( 12, 24 );
	
	    WindowTransparent info_window = new WindowTransparent ();

	    XString name_text = screenName;
	    // Column never changes here, since the icon is added to this window rather than to the
	    // inner grid, so name and description both use column 0.
	    int column = 0;
	    if ( achievement_completed ) {
		    CImageButton image = new CImageButton ();
		    image.AddImage ( imageResourceId.ToChar (), 0 , 0 );
		    image.SetOutsetSpacing ( horz_inset_icon, 0, 0, vert_inset_info );
		    image.SetLayoutType ( ELayoutType.LT_ALIGN );
		    image.SetAlign ( Window.LEFT | Window.TOP );
		    image.SetWidthByContent ( 0, 0 );
            AddToFront ( image );

		    // These are the same insets as in the unfinished case except the last one, which grows
		    // by a further screen-adapting constant.
		    info_window.SetInsetSpacing ( horz_inset_info, vert_inset_info_bit, horz_inset_info_bit, vert_inset_info + (int)new SScreenAdaptingConstant ( 48, 96 ) );
	    }
	    else {
		    name_text = (int)achievement_progress + "%  " + name_text;
		    info_window.SetInsetSpacing ( horz_inset_info, vert_inset_info_bit, horz_inset_info_bit, vert_inset_info );
        }

	    TextWindow name = new TextWindow ( name_text, CFontMgr.GetInstance ().GetFont ( eGameFont.FONT_NAMES_28_WHITE ) );
	    name.SetAlign ( Window.HCENTER | Window.VCENTER );
        info_window.AddToFront ( name, column, 0 );

	    TextWindow description_txt = new TextWindow ( (   achievement_completed ? new XString ( completedDescription ) : new XString ( description ) ), CFontMgr.GetInstance ().GetFont ( eGameFont.FONT_ITEMS_22_WHITE ) );
	    description_txt.SetAlign ( Window.HCENTER | Window.VCENTER );
	    description_txt.SetCellPos ( column, 1, 1, 1 );
        description_txt.SetPercentWidth ( 100, 0, 0 );
	    info_window.AddToFront ( description_txt );

	    AddToFront ( info_window );
    }
}
