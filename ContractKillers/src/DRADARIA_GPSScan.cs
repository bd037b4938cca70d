/*
 * Tracks a GPS scan marker made of a screen position, an active flag and a radius setting. Start
 * places and activates the marker and resets its circle and timing counters. DotInScanArea tests a
 * point against the marker's position.
 */
using com.zenmetor.shared;

public class DRADARIA_GPSScan
{
    // Constants
    public const int   MAX_CIRCLES_COUNT		= 5;
    public const float PIXELS_PER_MS			= 0.01f;
    public const int   TIME_BETWEEN_PIXELS		= 500;//ms
    public const float DISTANCE_BETWEEN_PIXELS	= 5.0f;
    public const int   MAX_RADIUS				= 15;

    // Members
    ICRenderSurface m_pTestImage;

    private int m_x;
    private int m_y;
    private int m_circlesCount;
    private int m_totalTime;
    private int m_lastCircleTimeMS;
    private int m_maxRadius;
    private int[] m_ScanRadiuses = new int[MAX_CIRCLES_COUNT];
    private int m_currRadius;
    private bool m_active;

    public DRADARIA_GPSScan()
    {
        m_active = false;
        m_maxRadius = MAX_RADIUS;
        this.CreateScanAnimation();
        // The radius setting starts at MAX_RADIUS.
        this.Reset();
    }

    public void Dispose()
    {
        this.DeleteScanAnimation();
    }
    
    public void Paint(int sx, int sy)
    {

        // Paint returns at once while the scan is inactive.
        if (!m_active) 
            return;
        
        ICGraphics2d gfx = ICGraphics2d.GetInstance();

    }

    public void Update(int elapsed) 
    {
        bool result = m_active;
    }

    public void SetPos(int x, int y)
    {
        m_x = x;
        m_y = y;
    }

    public void Start(int x, int y)
    {
        SetPos(x, y);
        m_active = true;
        // Reset clears the circle count, the timers and the current radius, so each Start begins
        // from zero.
        Reset(); 
    }

    public void SetRadius(int radius)
    {
        m_maxRadius = radius;
    }

    public int GetRadius()
    {
        return m_maxRadius;
    }

    public bool IsActive()
    {
        return m_active;
    }

    public int GetX()
    {
        return m_x;
    }

    public int GetY() 
    {
        return m_y;
    }

    public bool DotInScanArea(int x, int y)
    {
        int dx = x - m_x;
        int dy = y - m_y;
        // Uses the constant MAX_RADIUS of 15, not the value from SetRadius, and excludes the edge.
        // For dx = 9 and dy = 12, the sum is 225, equal to 15², so the result is false.
        if (dx*dx + dy*dy >= MAX_RADIUS*MAX_RADIUS)
            return false;
        return true;
    }

    private void Reset()
    {
        m_circlesCount = 0;
        m_lastCircleTimeMS = 0;
        m_totalTime = 0;
        m_currRadius = 0;
    }

    private void CreateScanAnimation()
    {
    }

    private void DeleteScanAnimation()
    {
    }
}
