/// <summary>
/// Declares paired Pre and Post hooks for a frame, a layer and a sprite, each taking a traversal
/// mode and a presenter; Pre returns bool, Post returns void.
/// </summary>
public interface SG_ISpecial
{
	bool DrawSpecialFramePre( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID );
	void DrawSpecialFramePost( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID );
	bool DrawSpecialLayerPre( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID );
	void DrawSpecialLayerPost( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID );
	/// <summary>
	/// Only the sprite hooks also receive x and y coordinates.
	/// </summary>
	bool DrawSpecialSpritePre( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y );
	void DrawSpecialSpritePost( SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y );
}
