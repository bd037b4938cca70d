using System.Linq;

// Resolution independent constants.
class config_constants
{
	// DialogHandler side spacing in pixels.
	public const int DLG_DEF_SIDE_SPACE = 16;

	// In pixels:
	public const int PLAYER_ITEMS_WINDOW_colSpans = 6;
	public const int PLAYER_ITEMS_WINDOW_rowSpans = 1;

	public const int MONEY_WINDOW_OUTSET_RIGHT = 20;

	/// <summary>
	/// A count of strings, not a pixel value.
	/// </summary>
	public const int PROSHOP_STRINGS_FOR_CLUB_DESCRIPTION = 3;

	// space around menu dialog to be touch "outside the dialog" for cancel action.
	public const int MENU_DIALOG_TOP_OFFSET = ((10));
	public const int MENU_DIALOG_BOTTOM_OFFSET = ((30));

	// lines down/across from the top-left corner item to the top-left corner details stuff
	public const int ACHIEVMENT_OUTSET_VERT = 10;
	/// <summary>
	/// Zero keeps the details aligned with the item's left edge.
	/// </summary>
	public const int ACHIEVMENT_OUTSET_HOR = 0;
	// relative to window left & top+tabheight & bottom:
	// amount of space inbetween the top-corner & the vert.scrollingbar
	public const int ACHIEVMENT_INSET_VERT = 20;		// y-inset
	public const int ACHIEVMENT_INSET_HOR = 10;		// x-inset

	// for score dialogs such as final results & level complete

	public const int SCORE_DIALOG_INSET_HORIZ = 30;
	public const int SCORE_DIALOG_NUM_HORIZ_SPACES = 5;
	public const int SCORE_DIALOG_PAR_RIGHT_SPACES = 5;		// needed to squeeze everything in @20 characters across & have the par amt align with the right edge

	/// <summary>
	/// Upper end of the media volume range; unlike the layout values above, not a pixel size.
	/// </summary>
	public const int MAX_MEDIA_VOLUME = 10;

}
