/*
 * Builds a small two-row panel showing the XP icon above a white "+nXP" label, for example "+50XP"
 * for 50.
 */
using System;

//GAMELOOP//

public class CDH_XPWidget : Window
{

	public CDH_XPWidget( int xpGained ) : base( false )
	{
		// Post-increments below place the logo in row 0 and the text holder in row 1.
		int tileRow = 0;																		// current row is zero

		ImageWindow hunterLogo = new ImageWindow( ImageWindow.EFillType.FT_SINGLE, new ImageRes( "SUR_XP" ));
		hunterLogo.SetCellPos( tileRow++, 0, 1, 1 );
		AddToFront( hunterLogo );

		CFont pWhiteFont = CFontMgr.GetInstance().GetFont( eGameFont.FONT_WHITE );

		Window xpHolder = new Window( false );
		xpHolder.SetWidthByContent(0, 0);
		xpHolder.SetHeightByContent(0, 0);
		AddToFront( xpHolder, tileRow++, 0 );

		TextWindow xpText = new TextWindow( String.Format("+{0}XP", xpGained), pWhiteFont );
		xpText.SetAlign( 33 );
		xpHolder.AddToFront( xpText );

		// The widget sizes to content after both rows are added.
		SetWidthByContent(0, 0);
		SetHeightByContent(0, 0);
	}
}
