/// <summary>
/// Detects a hidden drag gesture across four quadrant zones and reports it through IsUnlocked.
/// While a finger is down, each drag point inside the zone that m_nextZone indexes advances the
/// index. The path must therefore enter top-left, top-right, bottom-left and bottom-right in that
/// order, and releasing the finger resets progress. Once set, the unlocked flag is never cleared.
/// </summary>
public class CUnlockWindow : Window
{
    private class CFingerZone
    {
        private CRectangle m_pRect;
        private bool m_isVisited;

        public CFingerZone(int x, int y, int width, int height)
        {
            m_isVisited = false;
            m_pRect = new CRectangle(x, y, width, height);
        }

        public void Dispose()
        {
            m_pRect = new CRectangle();
        }

        public void SetVisited(bool isVisited)
        {
            m_isVisited = isVisited;
        }

        public bool IsVisited()
        {
            return m_isVisited;
        }

        public bool ContainsPoint(int x, int y)
        {
            // Bounds are exclusive on all sides, so a point on a shared edge, such as x equal to
            // 100 when the window is 200 wide, is in neither zone.
            bool insideX = x > m_pRect.GetLeft() && x < m_pRect.GetRight();
            bool insideY = y > m_pRect.GetTop() && y < m_pRect.GetBottom();
            if (insideX && insideY)
            {
                return true;
            }
            return false;
        }
    };	

    public const int ZONE_TOP_LEFT = 0;
    public const int ZONE_TOP_RIGHT = 1;
    public const int ZONE_BOTTOM_LEFT = 2;
    public const int ZONE_BOTTOM_RIGHT = 3;
    private CFingerZone[] m_fingerZones = new CFingerZone[4];

    private bool m_fingerOnScreen;
    private bool m_isUnlocked;
    private int m_nextZone;

    private static CFingerZone CREATE_ZONE(int x, int y, int w, int h)
    {
        return new CFingerZone(x,y,w,h);
    }

    private void InitFingerZones()
    {
        // Zones come from the window size at construction and are not recomputed afterwards.
        int halfWidth = Width() / 2;
        int halfHeight = Height() / 2;

        m_fingerZones[ZONE_TOP_LEFT] = CREATE_ZONE(0, 0, halfWidth, halfHeight);
        m_fingerZones[ZONE_TOP_RIGHT] = CREATE_ZONE(halfWidth, 0, halfWidth, halfHeight);
        m_fingerZones[ZONE_BOTTOM_LEFT] = CREATE_ZONE(0, halfHeight, halfWidth, halfHeight);
        m_fingerZones[ZONE_BOTTOM_RIGHT] = CREATE_ZONE(halfWidth, halfHeight, halfWidth, halfHeight);
    }

    private void ClearFingerZones()
    {
        for (int i=0; i<4; ++i)
        {
            m_fingerZones[i].SetVisited(false);
        }
        m_nextZone = 0;
    }

    public CUnlockWindow()
        : base(false)
    {
        m_fingerOnScreen = false;
        m_nextZone = 0;
        m_isUnlocked = false;
        InitFingerZones();
		
		SetFlag(Window.FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER, false);
    }

    public override void Dispose()
    {
        DGHelper.SAFE_DELETE_ARRAY_OBJS(m_fingerZones, 4);

        base.Dispose();	
    }

    public override void OnPointerPressed(ref Event e)
    {
        m_fingerOnScreen = true;

        int x = (int) e.ParamsUint(0);
        int y = (int) e.ParamsUint(1);

        if (m_fingerZones[ZONE_TOP_LEFT].ContainsPoint(x, y))
        {
            // A press in the top-left counts that zone as already entered; the start value of 0
            // also lets a later drag into the top-left count first.
            m_nextZone = ZONE_TOP_RIGHT;
        }
    }

    public override void OnPointerReleased(ref Event e)
    {
        m_fingerOnScreen = false;
        ClearFingerZones();
    }

    public override void OnPointerDragged(ref Event e)
    {
        if (!m_fingerOnScreen)
        {
            return;
        }

        int x = (int) e.ParamsUint(0);
        int y = (int) e.ParamsUint(1);

        if (m_fingerZones[m_nextZone].ContainsPoint(x, y))
        {
            m_nextZone++;
            // Entering the bottom-right zone makes the count 4; progress is then cleared so the
            // index stays within the array, and the window is marked unlocked.
            if (m_nextZone == 4)
            {
                ClearFingerZones();
                m_isUnlocked = true;
            }
        }
    }

    public bool IsUnlocked()
    {
        return m_isUnlocked;
    }
}
