using com.zenmetor.shared;

/**
 * A simple utility screen that shows an image and fills the window.  It will close after a certain amount of time.
 */
public class CDH_ImageScreen : Window
{
    /// put a rectangle in the background of the color.
    private Color_A8R8G8B8 m_bgColor;
    /// how many MS do we last for?
    int m_duration = 0;

    /// <summary>
    /// duration is in milliseconds. The screen sizes itself to the whole app window.
    /// </summary>
    public CDH_ImageScreen(uint bgColor, string imageID, int duration) : base(false)
    {
        m_bgColor = new Color_A8R8G8B8(bgColor);
        m_duration = duration;
        SetDesiredWidth(WindowApp.Width());
        SetDesiredHeight(WindowApp.Height());

        // add the image ("BACKGROUND")
        ImageWindow w = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes(imageID));
        // Centres the image in the screen.
        w.SetAlign(36);
        AddToFront(w);
    }// end CDH_ImageScreen()
    
    

    /**
     * Close the window if the screen is pressed.
     */
    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
                // Any press closes the screen. Clearing the event stops it from reaching other
                // handlers.
                SetInterrupt(1);
                e.Clear();
                break;
        } // end switch
    }//end OnPointerEvent()
    
    
    /**
     * simple logic, just update the count and see if we're done.
     */
    public override void Update()
    {
        base.Update();
        // Counts down by the frame time. A duration of zero or less closes on the first update.
        m_duration -= WindowApp.DeltaTimeMS();
        if (m_duration <= 0) SetInterrupt(1);

    }// end Update()



    public override void Paint(ref ICGraphics2d g)
    {
        // Only the background is painted here; the image window child draws itself.
        FillRect(ref g, 0, 0, Width(), Height(), m_bgColor);
    }

} // END class CDH_ImageScreen : Window
