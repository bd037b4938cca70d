/*
 * Wraps a GamerServices Achievement for display. It exposes the name, the score and a description
 * that depends on whether the achievement is earned, and lets the game force an earned look. On
 * request it turns the achievement's PNG picture into a render surface, so Image stays null until
 * CreateImage runs and is cleared whenever a new achievement is assigned.
 */
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Media;
using com.zenmetor.shared;

public class AchievementItem
{
    private const uint ICON_W = 64u;
    private const uint ICON_H = 64u;
    private Achievement _achievement;

    public Achievement Achievement
    {
        get { return _achievement; }
        set { _achievement = value; Image = null; }
    }

    public string Name
    {
        get { return _achievement.Name; }
    }

    public string Description
    {
        // Uses the achievement's own earned state only, so an item with ForceEarned set still
        // shows HowToEarn until the achievement itself is earned.
        get { return (_achievement.IsEarned) ? _achievement.Description : _achievement.HowToEarn; }
    }

    public int GamerScore
    {
        get { return (_achievement.GamerScore); }
    }

    public bool ForceEarned = false;

    public bool IsEarned
    {
        get { return (ForceEarned || _achievement.IsEarned); }
    }

    public ICRenderSurface Image { get; private set; }

    public AchievementItem()
    {
    }

    public AchievementItem(Achievement achievement)
    {
        Achievement = achievement;
    }

    public void CreateImage()
    {
        System.IO.Stream pictureStream = _achievement.GetPicture();
        Image = CGameApplet.GetRenderSurfaceFromPngStream(pictureStream);
    }
}
