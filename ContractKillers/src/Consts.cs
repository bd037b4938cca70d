/*
 * Shared tuning values for the game, kept in one static class: screen sizes, timings, menu and
 * high-score counts, vibration lengths, UI insets, the font resource table, ARGB colors and the UI
 * color roles mapped onto them, and the resource file name. Most values are compile-time consts or
 * readonly fields. A few, such as the menu and score counts, are mutable statics. Static fields
 * are set in the order they are written, so kNumScoreTables gets its value before the array and
 * NAV_SCORES_ITEMS that read it at type start-up.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

using com.zenmetor.shared;

/// <summary>
/// Members marked const are copied into each calling assembly when it is built. Changing one of
/// them means rebuilding everything that uses it, not only this file.
/// </summary>
public static class Consts
{
		
	/* IDs */
	public const uint UINT_NEG1 = 0xffffffff;
	
	/* Resolution */
	public const int XGA_WIDTH	 = 1024;
	/// <summary>
	/// The XGA pair has a 4:3 aspect ratio, since 1024 / 768 = 4 / 3.
	/// </summary>
	public const int XGA_HEIGHT = 768;
	public const int VGA_WIDTH  = 800;
	/// <summary>
	/// The VGA pair has a 5:3 aspect ratio, since 800 / 480 = 5 / 3.
	/// </summary>
	public const int VGA_HEIGHT = 480;

	/* State time */
	public const string ID_NULL			   = null;
	/// <summary>
	/// Both ID constants are null, so testing an id against either one is a plain null check.
	/// </summary>
	public const string ID_UNDEFINED		= ID_NULL;
	/// <summary>
	/// 2000 ms, which is 2 seconds.
	/// </summary>
	public const int   kScreenDisplayTimeMS = 2000;	

	/// <summary>
	/// These counts are static but not readonly, so any code can change them while the game runs.
	/// </summary>
	public static int kMaxMenuItems			= 10;
	public static int kHighscoreChars		= 5;
	public static int kMaxHighscores		= 5;
	/// <summary>
	/// Only the start-up value is used to size kTableNavScores and to set NAV_SCORES_ITEMS.
	/// Assigning a new value later changes neither of them.
	/// </summary>
	public static int kNumScoreTables		= 1;
	/// <summary>
	/// The array has one element for each score table, which is 1 with the current value, and every
	/// element starts as null.
	/// </summary>
	public static readonly string[] kTableNavScores = new string[kNumScoreTables];	
	
	/// <summary>
	/// Both vibration lengths are mutable floats, unlike the const timings above.
	/// </summary>
	public static float VIBRATE_TIME_SHORT = 500F;
	public static float VIBRATE_TIME_LONG = 2000F;
	
	/// <summary>
	/// This must stay equal to the length of kTableMenuConfirmation. Index 0 holds the "no" id and
	/// index 1 the "yes" id.
	/// </summary>
	public const int MENU_CONFIRMATION_ITEMS = 2;
	public static readonly string[] kTableMenuConfirmation = {"IDS_NO", "IDS_YES" };
	/// <summary>
	/// This is a one-time copy made at type start-up, not a live alias of kNumScoreTables.
	/// </summary>
	public static int NAV_SCORES_ITEMS				= kNumScoreTables;

	/* UI layout */
	public const int UI_INSET_X = 10;
	/// <summary>
	/// The horizontal and vertical insets are the same, 10 each.
	/// </summary>
	public const int UI_INSET_Y = 10;
	public const int UI_POP_UP_WIDTH = 2;
	/// <summary>
	/// A gap of 0 means pop-up parts are placed with no spacing between them.
	/// </summary>
	public const int UI_POP_UP_GAP = 0;

	/* Mapped to strings in res/core/text/locale */
	public static readonly tFontInfo[] kTableGameFontInfo = 
	{
		new tFontInfo("BIN_FONT_HEAD", 					"SUR_FONT_HEAD"),
		new tFontInfo("BIN_FONT_TEXT", 					"SUR_FONT_TEXT"),
		new tFontInfo("BIN_FONT_YELLOW", 				"SUR_FONT_YELLOW"),
		new tFontInfo("BIN_FONT_BLACK",  				"SUR_FONT_BLACK"),
		new tFontInfo("BIN_FONT_WHITE",  				"SUR_FONT_WHITE"),
		new tFontInfo("BIN_FONT_MENU",  				"SUR_FONT_MENU"),
		new tFontInfo("BIN_FONT_MENU_SELECTED",			"SUR_FONT_MENU_SELECTED"),
		new tFontInfo("BIN_FONT_HEAD_GRAY",  			"SUR_FONT_HEAD_GRAY"),
		
		new tFontInfo("BIN_FONT_STAT_NUMBERS",			"SUR_FONT_STAT_NUMBERS"),

		new tFontInfo("BIN_FONT_NAMES_28_WHITE",		"SUR_FONT_NAMES_28_WHITE"),
		new tFontInfo("BIN_FONT_NAMES_29_WHITE",		"SUR_FONT_NAMES_29_WHITE"),
		new tFontInfo("BIN_FONT_STATUS_17_GREY",		"SUR_FONT_STATUS_17_GREY"),
		new tFontInfo("BIN_FONT_STATUS_17_RED",			"SUR_FONT_STATUS_17_RED"),
		new tFontInfo("BIN_FONT_STATUS_17_GREEN",		"SUR_FONT_STATUS_17_GREEN"),
		new tFontInfo("BIN_FONT_STATUS_17_YELLOW",		"SUR_FONT_STATUS_17_YELLOW"),
		
		new tFontInfo("BIN_FONT_ITEMS_22_WHITE",		"SUR_FONT_ITEMS_22_WHITE"),
		new tFontInfo("BIN_FONT_ITEMS_22_RED",			"SUR_FONT_ITEMS_22_RED"),
		new tFontInfo("BIN_FONT_ITEMS_22_GREEN",		"SUR_FONT_ITEMS_22_GREEN"),
		new tFontInfo("BIN_FONT_ITEMS_22_BLUE",			"SUR_FONT_ITEMS_22_BLUE"),
		
		new tFontInfo("BIN_FONT_NAMES_26_YELLOW",		"SUR_FONT_NAMES_26_YELLOW"),
		
		new tFontInfo("BIN_FONT_HEAD_DARK_GRAY",		"SUR_FONT_HEAD_DARK_GRAY"),
		
		new tFontInfo("BIN_FONT_NAMES_28_GREEN",		"SUR_FONT_NAMES_28_GREEN"),
		new tFontInfo("BIN_FONT_NAMES_28_PINK",			"SUR_FONT_NAMES_28_PINK")
	};

	/* Colors */
	public static readonly Color_A8R8G8B8 COLOR_BLACK			= new Color_A8R8G8B8(255,   0,   0,   0);
	/// <summary>
	/// Each color takes its arguments as alpha, red, green, blue, matching the A8R8G8B8 layout. For
	/// example, COLOR_WHITE is (255, 255, 255, 255): fully opaque with every channel at maximum.
	/// </summary>
	public static readonly Color_A8R8G8B8 COLOR_WHITE			= new Color_A8R8G8B8(255, 255, 255, 255);
	public static readonly Color_A8R8G8B8 COLOR_LIGHTGREY		= new Color_A8R8G8B8(255, 192, 192, 192);
	public static readonly Color_A8R8G8B8 COLOR_GREY			= new Color_A8R8G8B8(127, 127, 127, 127);
	public static readonly Color_A8R8G8B8 COLOR_DARKGREY		= new Color_A8R8G8B8(255,  64,  64,  64);
	public static readonly Color_A8R8G8B8 COLOR_RED				= new Color_A8R8G8B8(255, 255,   0,   0);
	public static readonly Color_A8R8G8B8 COLOR_DARK_RED		= new Color_A8R8G8B8(255, 127,   0,   0);
	public static readonly Color_A8R8G8B8 COLOR_YELLOW			= new Color_A8R8G8B8(255, 255, 255,   0);
	public static readonly Color_A8R8G8B8 COLOR_BLUE			= new Color_A8R8G8B8(255,   0,   0, 255);
	public static readonly Color_A8R8G8B8 COLOR_GREEN			= new Color_A8R8G8B8(255,   0, 255,   0);
	public static readonly Color_A8R8G8B8 COLOR_DARK_GREEN		= new Color_A8R8G8B8(255,   0, 127,   0);
	/// <summary>
	/// The blue channel is 1, not 0, so this yellow differs slightly from COLOR_YELLOW.
	/// </summary>
	public static readonly Color_A8R8G8B8 COLOR_ZENMETOR_YELLOW		= new Color_A8R8G8B8(255, 244, 185,   1);
	public static readonly Color_A8R8G8B8 COLOR_ORANGE			= new Color_A8R8G8B8(255, 255, 150,   0);
	public static readonly Color_A8R8G8B8 COLOR_DARKORANGE		= new Color_A8R8G8B8(255, 255, 100,	  0);

	/* GAME COLORS */
	public static readonly Color_A8R8G8B8  GAME_COLOR_BG	= COLOR_BLACK;
	/// <summary>
	/// The default UI text font is the 22 white item font from the font table.
	/// </summary>
	public static readonly eGameFont 		UI_FONT_NORMAL		= eGameFont.FONT_ITEMS_22_WHITE;

	/* UI COLORS */
	public static readonly Color_A8R8G8B8 UI_PLATFORM_COLOR	= COLOR_BLACK;		/* curtain color for Licensed */
	public static readonly Color_A8R8G8B8 UI_ZENMETOR_COLOR		= COLOR_BLACK;			/* curtain color for Zenmetor */
	public static readonly Color_A8R8G8B8 UI_LICENSOR_COLOR	= COLOR_BLACK;		/* curtain color for Licensor */
	public static readonly Color_A8R8G8B8 UI_SPLASH_COLOR		= COLOR_BLACK;		/* curtain color for Splash */	
	/// <summary>
	/// The UI roles below only alias the base colors. Changing a base color above changes every
	/// role that points to it.
	/// </summary>
	public static readonly Color_A8R8G8B8 UI_COLOR_BG			= COLOR_BLACK;
	public static readonly Color_A8R8G8B8 UI_COLOR_FG			= COLOR_WHITE;
	/// <summary>
	/// Highlights use orange and frames or shadows use dark orange. The progress bar and text entry
	/// use dark grey for their shadow instead.
	/// </summary>
	public static readonly Color_A8R8G8B8 UI_COLOR_HL			= COLOR_ORANGE;
	public static readonly Color_A8R8G8B8 UI_COLOR_FRAME			= COLOR_DARKORANGE;
	public static readonly Color_A8R8G8B8 UI_TITLE_COLOR_BG	= COLOR_DARKORANGE;
	public static readonly Color_A8R8G8B8 UI_TITLE_COLOR_FG	= COLOR_WHITE;
	public static readonly Color_A8R8G8B8 UI_COLOR_SOFTKEY_BG	= COLOR_BLACK;
	public static readonly Color_A8R8G8B8 UI_COLOR_SOFTKEY_FG	= COLOR_WHITE;
	public static readonly Color_A8R8G8B8 UI_COLOR_SLIDER_BG	= COLOR_BLACK;
	public static readonly Color_A8R8G8B8 UI_COLOR_SLIDER_FG	= COLOR_WHITE;
	public static readonly Color_A8R8G8B8 UI_COLOR_SLIDER_HL	= COLOR_ORANGE;
	public static readonly Color_A8R8G8B8 UI_COLOR_SLIDER_SH	= COLOR_DARKORANGE;
	/// <summary>
	/// On the progress bar, the fill (FG) is orange over a black background.
	/// </summary>
	public static readonly Color_A8R8G8B8 UI_COLOR_PROGRESS_BG = COLOR_BLACK;
	public static readonly Color_A8R8G8B8 UI_COLOR_PROGRESS_FG = COLOR_ORANGE;
	public static readonly Color_A8R8G8B8 UI_COLOR_PROGRESS_HL = COLOR_DARKORANGE;
	public static readonly Color_A8R8G8B8 UI_COLOR_PROGRESS_SH = COLOR_DARKGREY;
	public static readonly Color_A8R8G8B8 UI_COLOR_TEXTENTRY_BG = COLOR_BLACK;
	public static readonly Color_A8R8G8B8 UI_COLOR_TEXTENTRY_FG = COLOR_WHITE;
	public static readonly Color_A8R8G8B8 UI_COLOR_TEXTENTRY_HL = COLOR_ORANGE;
	public static readonly Color_A8R8G8B8 UI_COLOR_TEXTENTRY_SH = COLOR_DARKGREY;		

	/// <summary>
	/// This is a mutable static string, so the resource file name can be changed before resources
	/// are loaded.
	/// </summary>
	public static string GAME_RES_FILE																= "BountyHunter.big";
}
