/*
 * Scrolls its child windows vertically by pointer drag, with inertia after release and key nudges
 * that add speed. The content bounds are cached and recomputed lazily when m_contentChanged is set
 * by child initialisation or rect changes. Every scroll moves the children by an offset through
 * MoveSimpleLayoutedChilds. Each move is wrapped in m_isInDragging so the resulting child rect
 * notifications do not mark the content as changed. Update spends the remaining speed each frame
 * and decays it by 0.9. The nested VertScroller draws a scroll bar and turns drags on it into
 * ScrollPos changes.
 */
using com.zenmetor.shared;

public class ScrollingContainer : WindowTransparent
{
    /// <summary>
    /// Smallest share of the track the thumb may take. Content 20 times taller than the view would
    /// give a 5% thumb but is drawn at 15%.
    /// </summary>
    public const float MIN_VERT_SCROLLING_SELECT_AREA_K = 0.15f;
    
	protected bool m_contentChanged;
	/// <summary>
	/// Armed by an uncleared press. Cleared on release, when the content fits, or when pointer
	/// capture leaves this container and its descendants.
	/// </summary>
	protected bool m_dragActivated;
    /// <summary>
    /// True only while this container moves its own children, so OnChildRectChanged ignores those
    /// moves.
    /// </summary>
    protected bool m_isInDragging;
    
    /// <summary>
    /// Cached content rect in local coordinates. Top is 0 when scrolled to the start and negative
    /// further down. When the content is taller than the view, moves clamp it to the range Height()
    /// - m_contentHeight .. 0.
    /// </summary>
    protected int m_contentLeft;
    protected int m_contentTop;
    protected int m_contentWidth;
    protected int m_contentHeight;
    
    /// <summary>
    /// Speed in pointer units per second, computed as the offset divided by DeltaTimeSec.
    /// </summary>
    protected float m_speedDX;
    protected float m_speedDY;

    public ScrollingContainer() : base()
    {
        ClearFlags(2097184);
        m_contentChanged = true;
        m_dragActivated = false;
        m_isInDragging = false;
        
        m_contentLeft = 0;
        m_contentTop = 0;
        m_contentWidth = 0;
        m_contentHeight = 0;
        
        m_speedDX = 0;
        m_speedDY = 0;
    }
    
    public float ContentTop()
    {
        return m_contentTop;
    }
    
    public float ContentHeight()
    {
        return m_contentHeight;
    }
    
    /// <summary>
    /// Does not clamp, and it uses the cached top without recomputing a stale content rect. Callers
    /// such as SetScrollPos clamp first.
    /// </summary>
    public void SetContentTop(int newTop)
    {
        if (newTop != m_contentTop) {
            m_isInDragging = true;
            MoveSimpleLayoutedChilds(0, newTop - m_contentTop, true);
            m_isInDragging = false;
            m_contentTop = newTop;
        }
    }
    
    public bool IsFullVisible()
    {
        return m_contentHeight <= Height();  
    }
    
    /// <summary>
    /// 0 at the start and 1 at the end. Example: content 500, view 200, top -150 gives 150 / 300 =
    /// 0.5. Content that fits reports 1.
    /// </summary>
    public float ScrollPos()
    {
        if (IsFullVisible()) {
            return 1.0f;
        } else {
            return (float)(-m_contentTop) / (float)(m_contentHeight - Height());
        }
    }
    
    public void SetScrollPos(float value)
    {
        // Inverse of ScrollPos: 0.5 with content 500 and view 200 gives top -150. Values above 1
        // clamp to -300, and negative values clamp to 0.
        int newTop = (int)(value * (Height() - m_contentHeight));
        if (newTop > 0) {
            newTop = 0;
        } else if (newTop + m_contentHeight < Height()) {
            newTop = Height() - m_contentHeight;
        }
        SetContentTop(newTop);
    }


    
    public override void OnChildInitialized(Window child)
    {
        m_contentChanged = true;
    }
    
    public override void OnChildRectChanged(Window child)
    {
        if (!m_isInDragging) {
            m_contentChanged = true;
        }
    }
    
    /// <summary>
    /// A drag is armed only if the press is still uncleared after base handling. Any press stops
    /// inertia.
    /// </summary>
    public override void OnPointerPressed(ref Event e)
    {
        base.OnPointerPressed(ref e);
        if (!e.IsClear()) {
            m_dragActivated = true;
            m_speedDX = m_speedDY = 0;
        }
    }
    
    public override void OnPointerDragged(ref Event e)
    {
        base.OnPointerDragged(ref e);
        if (!e.IsClear() && m_dragActivated) {
            if (m_contentChanged) {
				ComputeContentRect(ref m_contentLeft, ref m_contentTop, ref m_contentWidth, ref m_contentHeight, true);
                m_contentChanged = false;
            }
            // Content that fits is snapped back to the origin and the drag is cancelled, so it
            // cannot scroll.
            if (m_contentHeight <= Height()) {
                if ((m_contentLeft | m_contentTop) != 0) {
                    m_isInDragging = true;
                    MoveSimpleLayoutedChilds(-m_contentLeft, -m_contentTop, true);
                    m_isInDragging = false;
                    m_contentLeft = m_contentTop = 0;
                }
                m_dragActivated = false;
                m_speedDX = m_speedDY = 0;
            } else {
                int dx, dy;
                // Speed comes from this frame's offset. For example, 8 units over 0.016 s gives
                // 500 per second. Very small time steps give 0 instead of dividing by them.
                WindowApp.GetPointerOffset(0, out dx, out dy);
                m_speedDX = 0;
                float deltaTime = WindowApp.DeltaTimeSec();
                if (1e-05f < deltaTime) {
                    m_speedDY = (dy / deltaTime);
                } else {
                    m_speedDY = 0;
                }
                
                // Clamp so the content's top edge never moves below 0 and its bottom edge never
                // rises above the window bottom.
                int newTop = m_contentTop + dy;
                if (newTop > 0) {
                    newTop = 0;
                } else if (newTop + m_contentHeight < Height()) {
                    newTop = Height() - m_contentHeight;
                }
                
                if (m_contentLeft != 0 || m_contentTop != newTop) {
                    m_isInDragging = true;
                    MoveSimpleLayoutedChilds(-m_contentLeft, newTop - m_contentTop, true);
                    m_isInDragging = false;
                    m_contentLeft = 0;
                    m_contentTop = newTop;
                } else {
                    // When pinned at an edge the speed is zeroed, so releasing there does not
                    // start inertia.
                    m_speedDX = m_speedDY = 0;
                }
            }
        }
    }
    
    public override void OnPointerReleased(ref Event e)
    {
        base.OnPointerReleased(ref e);
        m_dragActivated = false;
        if (WindowApp.PointerCapture(0) == this) {
            // The release is cleared when this container holds pointer capture 0.
            e.Clear();    
        }
    }
    
    public override void OnUnhandledEvent(ref Event e)
    {
        base.OnUnhandledEvent(ref e);
        // Pointer events no one handled are consumed here, and a release also disarms the drag.
        switch (e.m_type) {
            case Event.EType.POINTER_PRESSED:
            case Event.EType.POINTER_DRAGGED:
                e.Clear();
                break;
            case Event.EType.POINTER_RELEASED:
                m_dragActivated = false;
                e.Clear();
                break;
        }
    }
    
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        switch (e.m_cmd) {
            case GlobalEventIds.EventId_InputUp:
            case GlobalEventIds.EventId_InputDown:
                // Each key press adds 10% of the app height to the speed, clamped to ±90%. With
                // height 800 that is ±80 per press, capped at ±720. Up gives positive speed, which
                // moves content toward its top.
                float k = (e.m_cmd == GlobalEventIds.EventId_InputUp ? 1.0f : -1.0f);
                float parentH = WindowApp.Height();
                float minSpeed = 0.1f;
                float maxSpeed = 0.9f;
				m_speedDY = MathLib.Clamp<float>(m_speedDY + parentH * minSpeed * k, -parentH*maxSpeed, parentH*maxSpeed);
                e.Clear();
                break;
        }
    }
    
    

    public override void Update()
    {
        base.Update();
        if (m_contentChanged) {
            ComputeContentRect(ref m_contentLeft, ref m_contentTop, ref m_contentWidth, ref m_contentHeight, true);
			m_contentChanged = false;
        }
        
        // Check that drag and the window is clear
        Window captureWindow = WindowApp.PointerCapture(0);
        // The drag stays armed while capture is this container or a descendant. Otherwise it is
        // disarmed so inertia can run.
        if (m_dragActivated && captureWindow != this) {
            if (captureWindow == null || !captureWindow.IsChildOf(this)) {
                m_dragActivated = false;
            }
        }
        
        // Inertia step. Example: speed 500 with dt 0.02 moves 10 units, then the speed drops to
        // 450. It stops once |speed| is 1 or less.
        if (!m_dragActivated) {
            if (m_speedDX != 0.0f || m_speedDY != 0.0f) {
                float deltaTime = WindowApp.DeltaTimeSec();
                int newX = m_contentLeft + MathLib.Round(m_speedDX * deltaTime);
                int newY = m_contentTop + MathLib.Round(m_speedDY * deltaTime);
                
                // Any out-of-range X resets to 0 and stops horizontal speed.
                if (newX > 0) {
                    newX = 0;
                    m_speedDX = 0;
                } else if (newX + m_contentWidth < Width()) {
                    newX = 0;
                    m_speedDX = 0; 
                }
                
                // Hitting either vertical limit pins the content there and stops vertical speed.
                if (newY > 0) {
                    newY = 0;
                    m_speedDY = 0;
                } else if (newY + m_contentHeight < Height()) {
                    newY = Height() - m_contentHeight;
                    m_speedDY = 0;
                }
                
                if (newX != m_contentLeft || newY != m_contentTop) {
                    m_isInDragging = true;
                    MoveSimpleLayoutedChilds(newX - m_contentLeft, newY - m_contentTop, true);
                    m_isInDragging = false;
                    m_contentLeft = newX;
                    m_contentTop = newY;
                    m_contentChanged = false;
                }
                
                float speedCoef = 0.9f;
                m_speedDX *= speedCoef;
                m_speedDY *= speedCoef;
                if (MathLib.Abs(m_speedDX) <= 1) {
                    m_speedDX = 0;
                }
                if (MathLib.Abs(m_speedDY) <= 1) {
                    m_speedDY = 0;
                }
            }
        }
    }
    
    

    
    
    /// <summary>
    /// m_img holds the thumb's top, centre and bottom pieces at 0 to 2, and the up and down arrows
    /// at 3 and 4. The bar's width comes from the centre piece.
    /// </summary>
    public class VertScroller : Window
    {
        protected ScrollingContainer m_container;
        protected ImageRes[] m_img = new ImageRes[5];
        
        public VertScroller() : base(false)
        {
        }
        
        public VertScroller(ScrollingContainer p_container) : base(false)
        {
            m_container = p_container;
            
            m_img[0] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_SCROLL_BAR_TOP", true));
            m_img[1] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_SCROLL_BAR_CENTER", true));
            m_img[2] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_SCROLL_BAR_BOTTOM", true));
            m_img[3] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_SCROLL_ARROW_UP", true));
            m_img[4] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_SCROLL_ARROW_DOWN", true));
            
            SetDesiredWidth(ImageWidth(m_img[1]));
            SetPercentHeight(100);
            SetOutsetSpacing(0, 0, 0, 1);
        }
        
        public VertScroller(ScrollingContainer p_container, ref ImageRes imageTop, ref ImageRes imageCenter, ref ImageRes imageBottom,
                            ref ImageRes imageArrowUp, ref ImageRes imageArrowDown) : base(false)
        {
            m_container = p_container;
            m_img[0] = imageTop;
            m_img[1] = imageCenter;
            m_img[2] = imageBottom;
            m_img[3] = imageArrowUp;
            m_img[4] = imageArrowDown;
            
            SetDesiredWidth(ImageWidth(m_img[1]));
            SetPercentHeight(100);
            SetOutsetSpacing(0, 0, 0, 1);
        }
        
        /// <summary>
        /// A drag maps the pointer offset onto scroll position across the free track. Example:
        /// height 300, view 200 of 500 gives viewK 0.4, thumb 120 and free 180, so an 18-unit drag
        /// adds 0.1. Every pointer event is cleared here.
        /// </summary>
        public override void OnPointerEvent(ref Event e)
        {
            base.OnPointerEvent(ref e);
            if (e.m_type == Event.EType.POINTER_DRAGGED) {
                if (!m_container.IsFullVisible()) {
                    float viewK = m_container.Height() / m_container.ContentHeight();
                    viewK = MathLib.Max(viewK, MIN_VERT_SCROLLING_SELECT_AREA_K);
                    int selectH = MathLib.Round(Height() * viewK);
                    int totalFreeSpaceH = Height() - selectH;
                    if (totalFreeSpaceH > 0) {
                        int dy = WindowApp.PointerOffset(0).y;
                        float newK = (float)dy / totalFreeSpaceH;
                        float oldK = m_container.ScrollPos();
                        m_container.SetScrollPos(oldK + newK);
                    }
                }
            }
            e.Clear();
        }

      
        /// <summary>
        /// Not drawn when the content fits. Example: height 300 with 20-unit arrows gives centerH
        /// 260. viewK 0.4 gives a 104-unit thumb. ScrollPos 0.5 gives alignK 0.3, so the thumb
        /// starts at 20 + 78 = 98.
        /// </summary>
        public override void Paint(ref ICGraphics2d g)
        {
            if (m_container.IsFullVisible()) {
                return;
            }
            float scrollPos = m_container.ScrollPos();
            float viewK = m_container.Height() / (float)m_container.ContentHeight();
            viewK = MathLib.Max(viewK, MIN_VERT_SCROLLING_SELECT_AREA_K);
            float freeSpaceK = 1.0f - viewK;
            float alignK = freeSpaceK * scrollPos;
            
            int centerH = Height() - ImageHeight(m_img[3]) - ImageHeight(m_img[4]);
            int selectSize = MathLib.Round(centerH * viewK);
            int selectStart = ImageHeight(m_img[3]) + MathLib.Round(centerH * alignK);
            
            int cx = Width() / 2;
            DrawImage(ref g, m_img[3].Surface, cx, 0, ALIGN_HCENTER | ALIGN_TOP);
            DrawLineImageVert(ref g, m_img[0].Surface, m_img[1].Surface, m_img[2].Surface, cx - ImageWidth(m_img[1]) / 2, selectStart, selectSize);
            DrawImage(ref g, m_img[4].Surface, cx, Height(), ALIGN_HCENTER | ALIGN_BOTTOM); 
            
        }
    }
    
    
    
    
}
