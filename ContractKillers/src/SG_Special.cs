/// <summary>
/// The game's special drawing around frames, layers and sprites of the sprite player. This game
/// draws none: every Pre hook lets the stored drawing go ahead (true) and Post hooks add nothing.
/// </summary>
public static class SG_Special
{
	public static bool DrawSpecialFramePre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID)
	{
		return true;
	}

	public static void DrawSpecialFramePost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID)
	{
	}

	public static bool DrawSpecialLayerPre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID)
	{
		return true;
	}

	public static void DrawSpecialLayerPost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID)
	{
	}

	public static bool DrawSpecialSpritePre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y)
	{
		return true;
	}

	public static void DrawSpecialSpritePost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y)
	{
	}
}
