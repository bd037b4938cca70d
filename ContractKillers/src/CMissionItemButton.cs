/*
 * A button type constructed from a mission. Update does nothing, Paint defers to the base button,
 * and Dispose releases the icon resource named by iconImageId before base cleanup.
 */
using com.zenmetor.shared;


public class CMissionItemButton : DRADARIA_Button
{
    private int m_type = 0;
    private string iconImageId;

    CMission m_mission;

    public override void Update()
    {
    }

    public CMissionItemButton(CMission mission)
    {

    }

    public override void Dispose()
    {
        App.CRM().releaseResource(iconImageId);

        base.Dispose();
    }

    public override void Paint(ref ICGraphics2d g)
    {
        base.Paint(ref g);
    }

}
