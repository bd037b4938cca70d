/*
 * Draws a button that shows one of two images, the on image while m_bIsPressed is set and the off
 * image otherwise, and resizes itself to whichever image is shown. This class flips that state
 * only in ChangeState. Pointer presses and releases reach the ButtonWindow handlers only while the
 * button is enabled, and painting is skipped entirely when HUD buttons are turned off in the
 * settings.
 */
using com.zenmetor.shared;

/// <summary>
/// DRADARIA_TriggerButton
/// button that toggles an on/off state when clicked, can be used for things like fast deal
/// as it maintains state on/off state
/// </summary>
public class DRADARIA_TriggerButton : ButtonWindow
{
    
    public DRADARIA_TriggerButton(ImageRes resIdOn, ImageRes resIdOff) 
    {
        m_resOn = resIdOn;
        m_resOff = resIdOff;
        m_pImageOn = m_resOn.Surface;
        m_pImageOff = m_resOff.Surface;
        m_sizeOnX = 0;
        m_sizeOnY = 0;
        m_sizeOffX = 0;
        m_sizeOffY = 0;
        m_bIsPressed = false;
        m_bIsEnable = true;

        // A missing image leaves that state's size at 0 by 0.
        if (m_pImageOn != null)
        {
            uint wid, hit;
            m_pImageOn.GetWidthAndHeight(out wid, out hit);
            m_sizeOnX = (int) wid;
            m_sizeOnY = (int) hit;
        }

        if (m_pImageOff != null)
        {
            uint wid2, hit2;
            m_pImageOff.GetWidthAndHeight(out wid2, out hit2);
            m_sizeOffX = (int) wid2;
            m_sizeOffY = (int) hit2;
        }

        SetButtonSize();
    }

    
    public void Enable( bool isEnable )
    {
        m_bIsEnable = isEnable;
    }

    public void ChangeState()
    {
        m_bIsPressed = !m_bIsPressed;
        SetButtonSize();
    }
	    
    public override void Paint( ref ICGraphics2d g ) 
    {
		if(!App.Settings().IsHUDButtonEnabled())
			return;
		DrawImage(ref g, m_bIsPressed ? m_pImageOn : m_pImageOff, 0, 0, 9, 0);
	}
    
    /// <summary>
    /// OnPointerPressed
    /// overrides the default state change to only happen if button is enabled, otherwise its just displayed
    /// </summary>
    
    public override void OnPointerPressed(ref Event e) 
    {
        // A disabled button still paints but ignores pointer input.
        if (m_bIsEnable)
            base.OnPointerPressed(ref e);
        return;
    }    
    
    public override void OnPointerReleased(ref Event e)
    {
        if (m_bIsEnable)
            base.OnPointerReleased(ref e);
        return;
    }

    /// <summary>
    /// Keeps the size in step with the shown image: with a 64x32 on image and a 48x48 off image,
    /// ChangeState switches the button between those two sizes.
    /// </summary>
    private void SetButtonSize()
    {
        if (m_bIsPressed)
        {
            SetSize(m_sizeOnX, m_sizeOnY);
        }
        else
        {
            SetSize(m_sizeOffX, m_sizeOffY);
        }
    }

    private ICRenderSurface    m_pImageOn;
    private ICRenderSurface    m_pImageOff;
    private int				    m_sizeOnX;
    private int				    m_sizeOnY;
    private int				    m_sizeOffX;
    private int				    m_sizeOffY;
    private bool			    m_bIsPressed;
    private bool				m_bIsEnable;

    private ImageRes m_resOn = new ImageRes();
    private ImageRes m_resOff = new ImageRes();
};
