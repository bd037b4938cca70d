/// <summary>
/// Implements SG_ISpecial by forwarding each pre and post draw hook for frames, layers and sprites
/// to the static SG_Special method of the same name with the same arguments.
/// </summary>
public class SG_SpecialImpl : SG_ISpecial
{
    /// <summary>
    /// The Pre hooks return SG_Special's result unchanged; the Post hooks return nothing.
    /// </summary>
    public bool DrawSpecialFramePre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID)
    {
        return SG_Special.DrawSpecialFramePre(traverseMode, sgPresenter, frameID);
    }

    public void DrawSpecialFramePost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID)
    {
        SG_Special.DrawSpecialFramePost(traverseMode, sgPresenter, frameID);
    }

    public bool DrawSpecialLayerPre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID)
    {
        return SG_Special.DrawSpecialLayerPre(traverseMode, sgPresenter, frameID, layerID);
    }

    public void DrawSpecialLayerPost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID)
    {
        SG_Special.DrawSpecialLayerPost(traverseMode, sgPresenter, frameID, layerID);
    }

    /// <summary>
    /// The sprite hooks also pass the sprite ID and its x and y position through.
    /// </summary>
    public bool DrawSpecialSpritePre(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y)
    {
        return SG_Special.DrawSpecialSpritePre(traverseMode, sgPresenter, frameID, layerID, spriteID, x, y);
    }

    public void DrawSpecialSpritePost(SG_TraverseMode traverseMode, SG_Presenter sgPresenter, int frameID, int layerID, int spriteID, int x, int y)
    {
        SG_Special.DrawSpecialSpritePost(traverseMode, sgPresenter, frameID, layerID, spriteID, x, y);
    }
}
