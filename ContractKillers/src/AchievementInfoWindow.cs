/*
 * Builds the info panel for one achievement. An unfinished achievement fades the whole panel
 * according to its progress. A completed one gets its icon in a left column beside the text, and
 * an unfinished one with some progress gets a percentage before its name. A transparent inner
 * window holds the name row and the description row and is stretched to fill this window.
 */
using com.zenmetor.shared;
using DorreVan;

// -------------------------------
// AchievementInfoWindow
// -------------------------------

public class AchievementInfoWindow : ImageWindow
{
	public AchievementInfoWindow ( CAchievement achievement )
    {
	    // Completion needs exact equality, so a current value above the total counts as not
	    // completed and the opacity below is left unchanged.
	    bool achievement_completed = ( achievement.currentProgress == achievement.totalProgress );

		float achievement_progress = (float)( achievement.currentProgress * 100 ) / (float)( achievement.totalProgress );

	    if ( achievement.currentProgress < achievement.totalProgress ) {
		    float opacity = 0.25f;
		    if ( achievement.currentProgress > 0 ) {
                // This reduces to 0.5 plus half the completed fraction: 3 of 10 gives 0.5 +
                // 3/1000*50 = 0.65, so started achievements sit between 0.5 and 1 while untouched
                // ones stay at 0.25.
                opacity = 0.5f + ( (float)achievement.currentProgress / (float)( achievement.totalProgress * 100f ) * 50f );
		    }
		    SetOpacity ( opacity );
        }

	    Window main_window = new WindowTransparent ();
	    main_window.SetInsetSpacing ( (int)new SScreenAdaptingConstant ( 2, 10 ), 10 * App.Scale (), (int)new SScreenAdaptingConstant ( 20, 10 ), 10 * App.Scale () );

	    XString name_text = new XString ( achievement.screenName );
	    int column = 0;
	    if ( achievement_completed ) {
		    CImageButton image = new CImageButton ();
		    image.SetOutsetSpacing ( (int)new SScreenAdaptingConstant ( 7, 0 ), 0, (int)new SScreenAdaptingConstant ( 10, 0 ), 0 );
            image.AddImage ( achievement.imageResourceId, 0, 0 );
            // The icon takes column 0 across both rows, so column becomes 1 and the name and
            // description are laid out to its right.
            image.SetCellPos ( column++, 0, 1, 2 );
            image.SetWidthByContent ( 0, 0 );

		    main_window.AddToFront ( image );
	    }
	    else if ( achievement_progress > 0 ) {
		    // For example, 3 of 10 gives "30% " before the name, while zero progress adds nothing.
		    name_text = (int)achievement_progress + "% " + name_text;
        }

	    TextWindow name = new TextWindow ( name_text.Upper (), CFontMgr.GetInstance ().GetFont ( eGameFont.FONT_NAMES_28_WHITE ) );
	    name.SetAlign ( Window.HCENTER | Window.VCENTER );
        main_window.AddToFront ( name, column, 0 );

	    TextWindow description = new TextWindow ( (   achievement_completed 
		    ? new XString ( achievement.completedDescription ) 
		    : new XString ( achievement.description ) ), CFontMgr.GetInstance ().GetFont ( eGameFont.FONT_ITEMS_22_WHITE ) );
	    description.SetOutsetSpacing ( (int)new SScreenAdaptingConstant ( -2, 0 ), 0, 0, 0 );
	    description.SetAlign ( Window.HCENTER | Window.VCENTER );
	    description.SetCellPos ( column, 1, 1, 1 );
        description.SetPercentWidth ( 100, 0, 0 );
	    main_window.AddToFront ( description );

	    main_window.SetPercentWidth ( 100, 0, 0 );
        main_window.SetPercentHeight ( 100, 0, 0 );
	    AddToFront ( main_window );
    }

    public override void Paint ( ref ICGraphics2d g )
    {
        base.Paint ( ref g );
    }
}
