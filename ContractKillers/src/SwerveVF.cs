/*
 * Builds a six-plane view frustum from a camera and tests boxes and spheres against it, and turns
 * raw touch input into a queue of gesture events. CameraFrustum derives near, far and four side
 * planes from the camera's world transform and perspective settings, and tests only the planes
 * whose bits are set in a shared enable mask. PointerEventController keeps its own millisecond
 * clock advanced by TouchUpdate; the TouchDown, TouchMove, TouchUp and TouchBreak calls that
 * arrive between ticks set its state, and TouchUpdate later decides on click or hold. Callers
 * drain the queue in arrival order with GetEvent.
 */
using sysStringBuilder = System.Text.StringBuilder;
using sysDebug = System.Diagnostics.Debug;
using com.zenmetor.shared;



#region UNUSED_CLASSES
//
// CameraFrustum
//
public class CameraFrustum
{
    //
    // ePlanePos
    //
    public enum ePlanePos 
    {   
        PLANE_NEAR = 0,     // Near clipping plane
        PLANE_FAR,          // Far clipping plane
        PLANE_LEFT,
        PLANE_RIGHT,
        PLANE_TOP,
        PLANE_BOTTOM,
        /// <summary>
        /// Count of real planes, 6; used to size the plane array and bound the test loops.
        /// </summary>
        PLANES_NUMBER
        ,                                                                   // For internal use only
        /// <summary>
        /// Index of the first side plane, after near and far.
        /// </summary>
        PLANE_START = PLANE_LEFT                                            // For internal use only
    }

    /// <summary>
    /// Bit i enables plane i; -1 sets every bit, so all planes are tested.
    /// </summary>
    protected int enabledFlags;


    // Caching information
    protected float dNear;              // Distance to near plane
    protected float dFar;               // Distance to far plane
    protected float invFar;             // Inverted distance to far plane
    protected float farRight;           // Right dimension on far plane
    protected float farUp;              // Up dimension on far plane
    // ---

    protected Plane[] planes = new Plane[(int) ePlanePos.PLANES_NUMBER];

    // Variables for using inside functions
    protected com.zenmetor.m3g.Transform tempTransform = new com.zenmetor.m3g.Transform();
    protected com.zenmetor.m3g.Camera camera = new com.zenmetor.m3g.Camera();
    protected com.zenmetor.m3g.Group world = new com.zenmetor.m3g.Group();
    protected Vectors vecs;
    protected vec3 origin;

        
    //
    // Public functions
    //
    public CameraFrustum()
    {
        tempTransform = SwerveHelper.NewTransform();
        enabledFlags = -1;
    }

    public void SetCamera(com.zenmetor.m3g.Camera p_camera, com.zenmetor.m3g.Group p_world)
    {
        camera = p_camera;
        world = p_world;

        // If the camera has no transform to the world, planes, origin and cached distances keep
        // their previous values.
        if (!camera.getTransformTo(world, tempTransform)) { return; }

        Mat4x4 m = new Mat4x4(1.0f);
        SwerveHelper.SetCameraMatrix(ref m, ref tempTransform).ToVectors(ref vecs);
        origin = m.Translation();

        // Update frustum
        SwerveHelper.PerspectiveParams pp = new SwerveHelper.PerspectiveParams();
        SwerveHelper.GetPerspective(camera, ref pp);

        // Full near-plane height from the vertical field of view. E.g. near 1 and a 90 degree fovy
        // give tan(45°) = 1, so the height is 2; an aspect of 1.5 then gives a width of 3.
        float height = 2 * pp.nearDist * MathLib.Tan(pp.fovy / 2.0f);
        float width = height * pp.aspectRation;
        dNear = pp.nearDist;
        dFar = pp.farDist;
        invFar = 1.0f / dFar;

        float viewW = width / 2.0f;
        float viewH = height / 2.0f;

        // Similar triangles scale the near half-size out to the far plane: viewW * far / near.
        // E.g. half-width 1.5, near 1, far 100 gives 150.
        farRight = viewW / (dNear * invFar);
        farUp = viewH / (dNear * invFar);

        vec3 nc = vecs.forward * dNear + origin;       // near center
        vec3 fc = vecs.forward * dFar + origin;        // far center

        // Setup base planes
        planes[(int)ePlanePos.PLANE_NEAR].Init(vecs.forward, nc);
        // The far plane faces back toward the camera, so both caps face into the volume.
        planes[(int)ePlanePos.PLANE_FAR].Init(-vecs.forward, fc);

        // Offsets from the far centre to its corners; each side plane below passes through the eye
        // origin and two of these far corners.
        vec3 br = vecs.right * farRight;
        vec3 bu = vecs.up * farUp;
        vec3 ftr = br + bu + fc;       // far top right
        vec3 flo = br - bu + fc;       // far low right
        vec3 fbr = -br - bu + fc;      // far bottom right
        vec3 ftl = -br + bu + fc;      // far top left

        // Setup remaining planes
        planes[(int)ePlanePos.PLANE_LEFT].Init(ftl, fbr, origin, true);
        planes[(int)ePlanePos.PLANE_RIGHT].Init(flo, ftr, origin, true);
        planes[(int)ePlanePos.PLANE_TOP].Init(ftr, ftl, origin, true);
        planes[(int)ePlanePos.PLANE_BOTTOM].Init(fbr, flo, origin, true);
    }



    public void Reset()
    {
        camera = null;
        world = null;
        enabledFlags = -1;
    }


    public Plane[] Planes() { return planes; }
    public int EnabledFlags() { return enabledFlags; }

    public void SetAllPlanesEnabled() { enabledFlags = -1; }

    public void SetPlaneEnabled(int planeNum, bool value)
    {
        // E.g. planeNum 1, the far plane, uses mask 2; disabling it makes both tests ignore that
        // plane.
        if (value) enabledFlags |= (1 << planeNum);
        else enabledFlags &= ~(1 << planeNum);
    }



    public bool CheckBoundsInside(Bounds3 b, float epsilon) 
    {       
        return CheckBoundsInside(b, epsilon, null);    
    }
    public bool CheckBoundsInside(Bounds3 b) 
    {       
        return CheckBoundsInside(b, 1e-3f, null);   
    }
    public bool CheckBoundsInside(Bounds3 b, float epsilon, object o) 
    { 
        int i = 0;
        return CheckBoundsInside(b, epsilon, ref i); 
    }

    /// <summary>
    /// A box is rejected only when some enabled plane reports side 2; boxes straddling a plane
    /// count as inside. outsidePlaneNum is written only when it comes in nonzero, and the overloads
    /// above pass 0.
    /// </summary>
    public bool CheckBoundsInside(Bounds3 b, float epsilon, ref int outsidePlaneNum)
    {
        for (int i = 0; i < (int)ePlanePos.PLANES_NUMBER; ++i)
        {
            if ((enabledFlags & (1 << i)) == 0) 
            {
                continue;
            }

            int side = b.PlaneSide(planes[i], epsilon);

            if (side == 2)  // totally out?
            {    
                if (outsidePlaneNum != 0) 
                {
                    outsidePlaneNum = i;
                }
                return false;
            }
        }
        return true;
    }

    public bool CheckSphereInside(vec3 center, float radius, float epsilon)
    {
        return CheckSphereInside(center, radius, epsilon, null);    
    }
    public bool CheckSphereInside(vec3 center, float radius) 
    {       
        return CheckSphereInside(center, radius, 1e-3f, null);    
    }
    public bool CheckSphereInside(vec3 center, float radius, float epsilon, object outsidePlaneNum) 
    { 
        int i = 0;
        return CheckSphereInside(ref center, radius, epsilon, ref i); 
    }

    /// <summary>
    /// A sphere is outside a plane when even its farthest point lies behind it. E.g. distance -3
    /// and radius 2 give -1, below -epsilon, so it is rejected; distance -1.5 gives 0.5, so the
    /// sphere is kept.
    /// </summary>
    public bool CheckSphereInside(ref vec3 center, float radius, float epsilon, ref int outsidePlaneNum)
    {
        // Dot all planes
        for (int i = 0; i < (int) ePlanePos.PLANES_NUMBER; ++i)
        {
            if ((enabledFlags & (1 << i)) == 0) continue;

            float dist = planes[i].Dist(center);
            // distance from our center sphere to the plane is d so maximum length of sphere in front is radius + d
            float frontLen = dist + radius;
            if (frontLen < -epsilon)    // if length is negative - means atleast part of the sphere is within negative space
            {
                if (outsidePlaneNum != 0) 
                {
                    outsidePlaneNum = i;
                }
                return false;
            }
        }

        return true;
    }
}     // Class CameraFrustum


#endregion


//
// Point2D
//
public class Point2D
{
    public int m_x;
    public int m_y;

    public Point2D() 
    { 
        m_x = 0; m_y = 0; 
    }

    public Point2D(int x, int y) 
    { 
        m_x = x; m_y = y; 
    }

    public Point2D(Point2D p) 
    { 
        m_x = p.m_x; m_y = p.m_y; 
    }
}


//
// PointerEventController
//
public class PointerEventController
{
#region M3Ports
    public enum event_type_t 
    {
        EVENT_NO_EVENT = -1,
        EVENT_CLICK = 0,
        EVENT_DOUBLE_CLICK = 1,
        EVENT_HOLD = 2,
        EVENT_MOVE = 3,
        EVENT_UP = 4,
        EVENT_DOWN = 5,
    };
#endregion

    /// <summary>
    /// Queued gesture record: a position, a movement delta (nonzero only for moves) and a type.
    /// </summary>
    public class Event
    {
        public event_type_t m_eventType;
        public Point2D m_pos = new Point2D();
        public Point2D m_delta = new Point2D();


        public Event() 
        { 
            m_eventType = event_type_t.EVENT_NO_EVENT; 
        }

        public Event(Point2D pos, Point2D delta, event_type_t eventType) 
        {
            m_pos = new Point2D(pos);
            m_delta = new Point2D(delta);
            m_eventType = eventType; 
        }
    }


    /// <summary>
    /// True while a touch is pending a decision between click, double click, hold or drag.
    /// </summary>
    private bool m_has_touch;
    private int m_last_touch_time;
    private bool m_is_touch_up;
    private bool m_is_touch_drag;
    /// <summary>
    /// Controller clock in milliseconds, advanced only by TouchUpdate; all gesture timing is
    /// measured against it.
    /// </summary>
    private int m_time;
    private CVector<Event> m_events = new CVector<Event>();
    private Point2D m_last_touch_pos = new Point2D();
    internal const int GPS_MAP_DOUBLE_CLICK_TIME_MS = 400;
    internal const int GPS_MAP_HOLD_TOUCH_TIME_MS = 500;


    public PointerEventController()
    {
        m_has_touch = false;
        m_last_touch_time = 0;
        m_is_touch_up = true;
        m_time = 0;
        m_is_touch_drag = false;
    }

    /// <summary>
    /// Decides pending gestures: a drag is dropped silently once lifted; a press still down after
    /// 500 ms adds a HOLD on this and every later tick; a release with no second press within 400
    /// ms becomes a CLICK.
    /// </summary>
    public void TouchUpdate(int timeDeltaMS)
    {
        m_time += timeDeltaMS;

        if (m_has_touch == false)
        {
            return;
        }
        else if (m_is_touch_drag == true)
        {
            if (m_is_touch_up == true)
            {
                m_has_touch = false;
                m_is_touch_drag = false;
            }
            return;
        }

        if ((m_is_touch_up == false) && ((m_time - m_last_touch_time) >= GPS_MAP_HOLD_TOUCH_TIME_MS))
        {
            m_events.AddElement(new Event(m_last_touch_pos, new Point2D(0, 0), event_type_t.EVENT_HOLD));
        }
        else if ((m_is_touch_up == true) && ((m_time - m_last_touch_time) >= GPS_MAP_DOUBLE_CLICK_TIME_MS))
        {
            m_events.AddElement(new Event(m_last_touch_pos, new Point2D(0, 0), event_type_t.EVENT_CLICK));
            m_has_touch = false;
        }
    }

    /// <summary>
    /// A second press within 400 ms of the last touch emits DOUBLE_CLICK at the earlier position; a
    /// later one first emits the delayed CLICK for the earlier touch and then tracks the new touch
    /// without a DOWN event.
    /// </summary>
    public void TouchDown(int x, int y)
    {
        m_is_touch_drag = false;

        if (m_has_touch == true)
        {
            // E.g. down at 0, up, down again at 300 gives a double click; the same second press at
            // 450 gives a click, as long as no tick has already emitted one.
            if ((m_time - m_last_touch_time) <= GPS_MAP_DOUBLE_CLICK_TIME_MS)
            {
                m_events.AddElement(new Event(m_last_touch_pos, new Point2D(0, 0), event_type_t.EVENT_DOUBLE_CLICK));
                m_has_touch = false;
            }
            else
            {
                m_events.AddElement(new Event(m_last_touch_pos, new Point2D(0, 0), event_type_t.EVENT_CLICK));
                m_has_touch = true;
                m_last_touch_time = m_time;
                m_last_touch_pos.m_x = x;
                m_last_touch_pos.m_y = y;
            }
        }
        else
        {
            m_has_touch = true;
            m_last_touch_time = m_time;

            m_last_touch_pos.m_x = x;
            m_last_touch_pos.m_y = y;

            Event e = new Event(new Point2D(m_last_touch_pos.m_x, m_last_touch_pos.m_y), new Point2D(0, 0), event_type_t.EVENT_DOWN);
            m_events.AddElement(e);
        }

        m_is_touch_up = false;
    }

    /// <summary>
    /// UP is queued for every call, even with no pending touch, using the last recorded position.
    /// </summary>
    public void TouchUp()
    {
        if (m_has_touch == true)
        {
            m_is_touch_up = true;
        }

        Event e = new Event(new Point2D(m_last_touch_pos.m_x, m_last_touch_pos.m_y), new Point2D(0, 0), event_type_t.EVENT_UP);
        m_events.AddElement(e);
    }

    /// <summary>
    /// Ignored unless a touch is down; marking a drag makes TouchUpdate suppress click and hold for
    /// this touch.
    /// </summary>
    public void TouchMove(int x, int y)
    {
        if ((m_has_touch == false) || (m_is_touch_up == true))
        {
            return;
        }

        m_is_touch_drag = true;

        // The event carries the previous position and the step from it. E.g. from (10, 20) to (15,
        // 18) the delta is (5, -2).
        int dx = x - m_last_touch_pos.m_x;
        int dy = y - m_last_touch_pos.m_y;

        Event e = new Event(new Point2D(m_last_touch_pos.m_x, m_last_touch_pos.m_y), new Point2D(dx, dy), event_type_t.EVENT_MOVE);
        m_events.AddElement(e);

        m_last_touch_pos.m_x = x;
        m_last_touch_pos.m_y = y;
        m_last_touch_time = m_time;
    }

    /// <summary>
    /// Abandons the current gesture without queuing any event.
    /// </summary>
    public void TouchBreak()
    {
        m_has_touch = false;
        m_is_touch_up = true;
    }

    /// <summary>
    /// Copies the oldest event into the caller's existing object, whose m_pos and m_delta must be
    /// non-null, then removes it from the queue; an empty queue sets the type to EVENT_NO_EVENT and
    /// returns false.
    /// </summary>
    public bool GetEvent(ref Event e)
    {
        if (m_events.IsEmpty() == true)
        {
            e.m_eventType = event_type_t.EVENT_NO_EVENT;
            return false;
        }

        Event tmp = m_events.ElementAt(0);
        e.m_eventType = tmp.m_eventType;
        e.m_pos.m_x = tmp.m_pos.m_x;
        e.m_pos.m_y = tmp.m_pos.m_y;
        e.m_delta.m_x = tmp.m_delta.m_x;
        e.m_delta.m_y = tmp.m_delta.m_y;
        m_events.RemoveElementAt(0);
        return true;
    }
}     // Class PointerEventController
