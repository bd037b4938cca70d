/// <summary>
/// A row of circle indicators that shows progress through a fixed number of positions. Init builds
/// one image cell per position in a content-sized layout window. setPosition fills every circle
/// whose index is below the current position and leaves the rest empty. Init must run before
/// setPosition or changePosition, because both index the widget array that Init creates.
/// </summary>
public class CDH_SelectorWidget : Window {

    public CDH_SelectorWidget() : base(false)
    {
    }
    
    public static string[] imagesID_small = { "SUR_CIRCLE_SMALL_EMPTY","SUR_CIRCLE_SMALL_FULL" };
    public static string[] imagesID_big = { "SUR_CIRCLE_BIG_EMPTY", "SUR_CIRCLE_BIG_FULL" };

    const int DEFAULT_CIRCLES_GAP = 0;
    ImageRes emptyImage = new ImageRes();
    ImageRes solidImage = new ImageRes();

    bool m_bBigCircles;
    int m_positionCount;    
    int m_currentPosition;
    int m_circles_gap;
    ImageWindow[]  m_positionWidgets;    

    public virtual void Init(int positionCount)
    {   
        Window layoutWindow = new Window(false);
        layoutWindow.SetAlign(1);
        layoutWindow.SetWidthByContent(0);
        layoutWindow.SetHeightByContent(0);

        m_positionCount = positionCount;
        m_positionWidgets = new ImageWindow[m_positionCount];

        for (int i = 0; i < m_positionCount; i++)
        {
            m_positionWidgets[i] = new ImageWindow();
            m_positionWidgets[i].SetImage(emptyImage);
            m_positionWidgets[i].SetDesiredWidth(Window.ImageWidth(emptyImage));
            m_positionWidgets[i].SetDesiredHeight(Window.ImageHeight(emptyImage));
            m_positionWidgets[i].SetAlign(9);            
            // Column i in row 0 places the circles left to right in a single row.
            m_positionWidgets[i].SetCellPos(i, 0, 1, 1);
            layoutWindow.AddToFront(m_positionWidgets[i]);
        }

        AddToFront(layoutWindow);

        // The selector starts with every circle empty.
        setPosition(0);
    }

    public void setPosition(int position)
    {
        m_currentPosition = position;

        for (int i = 0; i < m_positionCount; i++)
        {            
            // For example, with 5 positions and position 2, circles 0 and 1 are solid and circles
            // 2 to 4 are empty. A position equal to the count fills all of them.
            m_positionWidgets[i].SetImage((i >= m_currentPosition)?emptyImage:solidImage);
        }
    }

    public void changePosition(int dPosition)
    {
        // Only the upper bound is checked. With a count of 5 at position 4, a step of +1 gives 5
        // and is applied, while +2 gives 6 and is ignored. A negative step is applied unchecked.
        if (m_currentPosition + dPosition <= m_positionCount)
            setPosition(m_currentPosition + dPosition);
    }

    public float getPosition()
    {
        // The stored integer position is returned widened to float.
        return m_currentPosition;
    }

    public override void Shutdown()
    {
        m_positionWidgets = null;
    }    

    protected virtual bool OnUpdate(int timeElapsedMS)
    {
        return true;
    }

    protected virtual void Paint()
    {
    }

    protected virtual void onPaintBlinked()
    {
    }    

    public void setGap(int value)
    {
        m_circles_gap = value;
    }

    public void setBigCircles(bool bigCircles)
    {
        m_bBigCircles = bigCircles;
    }

    public override void Dispose()
    {        
    }
}
