/*
 * Bundles 2D drawing, 3D math, resource loading and game-session helpers behind one object that
 * other code reaches as App.DGH(). The constructor opens the config reader, records a start time,
 * initialises the GamePlayManager and caches the screen size. initSwerveGame and initGPSScreen
 * attach the 3D game and map screen later and refresh that size. Several 3D helpers share the
 * scratch transform m_tmp_transform, so a result must be read before the next such call. Drawing
 * helpers push and pop graphics state in matched pairs, and BeginRender3DGraphics must be paired
 * with EndRender3DGraphics around 3D rendering.
 */
using System;
using System.Collections.Generic;

using com.zenmetor.m3g;
using com.zenmetor.shared;


public class DGHelper
{
    /// <summary>
    /// Bit flags that can be combined with OR. DrawImageScaled tests the literal values 4, 8, 16
    /// and 32: right takes precedence over hcenter and bottom over vcenter, while top and left (1,
    /// 2) add no offset.
    /// </summary>
    public const int ALIGN_TOP = 1;
    public const int ALIGN_LEFT = 2;
    public const int ALIGN_RIGHT = 4;
    public const int ALIGN_BOTTOM = 8;
    public const int ALIGN_HCENTER = 16;
    public const int ALIGN_VCENTER = 32;

    /// <summary>
    /// Stays null until initSwerveGame is called; GetVectorFromNodeToWCSPoint and
    /// GetVectorInWCSFromNodeToPoint dereference it, so they need that call first.
    /// </summary>
    private CSwerveGame m_swv_game_instance;
    private CGPSMapScreen m_gps_map_screen_instance;
    private int m_screen_width;
    private int m_screen_height;
    /// <summary>
    /// Wall-clock seconds scaled to milliseconds, so the sub-second part is lost; GetTimeInMillis
    /// adds the uptime counter to this base.
    /// </summary>
    private long m_app_start_time_ms;

    public DGHelper()
    {
        m_swv_game_instance = null;
        m_gps_map_screen_instance = null;
        m_screen_width = 0;
        m_screen_height = 0;
        m_app_start_time_ms = 0;

        // C# runs field initialisers before the constructor body, so m_tmp_transform and
        // m_game_play_manager already exist when init() runs below.
        m_game_config = new ConfigReader(CFG_FILENAME);

        m_use_bilinear_filtering = false;

        m_app_start_time_ms = ICStdUtil.GetTimeSeconds() * 1000u;

        m_swv_game_instance = null;
        m_gps_map_screen_instance = null;

        // init() must run first so the GamePlayManager is ready; initGame() then caches the
        // current target surface size, which stays 0 until this call.
        init();
        initGame();
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Empties the vector through RemoveAllElements; the caller's reference itself stays valid.
    /// </summary>
    static public void SAFE_DELETE_VECTOR<T>(ref CVector<T> vec)
    {
        vec.RemoveAllElements();
    }

    static public void SAFE_DELETE_ARRAY_OBJS<T>(T[] arr, int size)
    {
        arr = null;
    }

    /// <summary>
    /// Returns -1, 0 or 1. DrawAntialiasedLine uses it as the per-axis step direction.
    /// </summary>
    static public int sign(int i)
    {
        if (i == 0) return 0;
        return i > 0 ? 1 : -1;
    }

    static public int ARR_SIZE(object[] a)
    {
        return GlobalFunctions.ARR_SIZE(a);
    }

    /// <summary>
    /// Blocks the calling thread for the given number of milliseconds.
    /// </summary>
    static public void WAIT_TIME_MS(int a)
    {
        System.Threading.Thread.Sleep(a);
    }

    /// <summary>
    /// Builds the homogeneous point [x, y, z, 1], transforms it in place and copies xyz back. The
    /// resulting w is dropped without a divide, so this gives correct points only for affine
    /// transforms.
    /// </summary>
    static public void TransformPoint(ref Transform transform, ref vec3 point)
    {
        float[] p = new float[] { point.x, point.y, point.z, 1f };
        transform.transform(p);
        point.x = p[0];
        point.y = p[1];
        point.z = p[2];
    }

    /// <summary>
    /// Round-trips through vec3 using the explicit conversion operators, so the caller's
    /// swvVector3D is replaced as a whole.
    /// </summary>
    static public void TransformPoint(ref Transform transform, ref swvVector3D point)
    {
        vec3 p = (vec3)point;
        TransformPoint(ref transform, ref p);
        point = (swvVector3D)p;
    }

    /// <summary>
    /// Transforms the origin and the vector as points, then calls Sub with the transformed origin
    /// so the translation part cancels. For example, a pure translation by (5,0,0) maps (1,0,0) to
    /// (6,0,0) and the origin to (5,0,0), leaving (1,0,0).
    /// </summary>
    static public void TransformVector(ref Transform tr, ref vec3 vec)
    {
        vec3 zero = new vec3(0, 0, 0);
        TransformPoint(ref tr, ref zero);
        TransformPoint(ref tr, ref vec);
        vec.Sub(zero);
    }

    static public void TransformVector(ref Transform tr, ref swvVector3D vec)
    {
        // The local is named vec3 like its type. Only x, y and z are copied back into the caller's
        // vector.
        vec3 vec3 = new vec3(vec);
        TransformVector(ref tr, ref vec3);
        vec.x = vec3.x;
        vec.y = vec3.y;
        vec.z = vec3.z;
    }

    static public void LogTransformMatrix(Transform tr, ref string name)
    {
        float[] arr = new float[16];
        tr.get(arr);

        for (int i = 0; i < 4; i++)
        {

        }
    }

    /// <summary>
    /// Passes the same vector as input and output. This works because the input is copied into the
    /// float array before any field of the output is written.
    /// </summary>
    public void ProjectPoint(ref vec3 inOut, ref Camera camera)
    {
        ProjectPoint(inOut, ref inOut, ref camera);
    }

    /// <summary>
    /// Projects through the camera's projection held in the shared m_tmp_transform. A visible point
    /// becomes normalised screen coordinates, with x from 0 at the left to 1 at the right and y
    /// flipped so 0 is the top. Example: clip (2, -1, 3, 4) gives x (0.5+1)*0.5 = 0.75, y
    /// (1+0.25)*0.5 = 0.625 and z 3.
    /// </summary>
    public void ProjectPoint(vec3 @in, ref vec3 @out, ref Camera camera)
    {
        float[] arr = new float[] { @in.x, @in.y, @in.z, 1 };
        camera.getProjection(m_tmp_transform);
        m_tmp_transform.transform(arr);

        // Treated as visible only when clip z is positive and w exceeds z. Otherwise x and y
        // become 0, but z is still written so callers can test the depth.
        if (arr[2] > 0 && arr[3] > arr[2])
        {
            float w = arr[3];
            float sx = (arr[0]/w + 1) * 0.5f;
            float sy = (1 - arr[1] / w) * 0.5f;
            @out.x = sx;
            @out.y = sy;
            // z keeps the undivided clip-space depth, not a normalised depth.
            @out.z = arr[2];
        }
        else
        {
            @out.x = 0;
            @out.y = 0;
            @out.z = arr[2];
        }

    }

    public void ProjectPoint(ref swvVector3D inOut, ref Camera camera)
    {
        vec3 v = (vec3)inOut;
        ProjectPoint(v, ref v, ref camera);
        inOut = (swvVector3D)v;
    }

    /// <summary>
    /// The incoming value of out only seeds the conversion; ProjectPoint overwrites x, y and z
    /// before it is converted back.
    /// </summary>
    public void ProjectPoint(ref vec3 @in, ref swvVector3D @out, ref Camera camera)
    {
        vec3 v = (vec3)@out;
        ProjectPoint(@in, ref v, ref camera);
        @out = (swvVector3D)v;
    }

    /// <summary>
    /// Applies the same projection and visibility rule as ProjectPoint to every vertex. It fetches
    /// the projection once into a local Transform, so m_tmp_transform is left untouched. Results go
    /// into the array returned by GetArrayPtr.
    /// </summary>
    public void ProjectVerts(ref CVector<vec3> inOut, ref Camera camera)
    {
        Transform transform = new Transform();
        camera.getProjection(transform);

        int size = inOut.Size();
        var verts = inOut.GetArrayPtr();
        for (int i = 0; i < size; ++i)
        {
            float[] arr = new float[] { verts[i].x, verts[i].y, verts[i].z, 1 };
            transform.transform(arr);

            if (arr[2] > 0 && arr[3] > arr[2])
            {
                float w = arr[3];
                float sx = (arr[0]/w + 1) * 0.5f;
                float sy = (1 - arr[1] / w) * 0.5f;
                verts[i] = new vec3(sx, sy, arr[2]);
            }
            else
            {
                verts[i] = new vec3(0, 0, arr[2]);
            }
        }

    }

    /// <summary>
    /// Maps screen coordinates in 0..1 to -1..1 (e.g. 0.25 becomes -0.5), places the point at z =
    /// -1 and runs it through the inverted projection using TransformPoint.
    /// </summary>
    public vec3 GetPointOnNear(float x, float y, Camera cam)
    {
        Transform transform = new Transform();
        cam.getProjection(transform);
        transform.invert();

        x = (x - 0.5f)*2f;
        y = (y - 0.5f)*2f;
        vec3 v = new vec3(x, y, -1);
        TransformPoint(ref transform, ref v);

        return v;
    }

    /// <summary>
    /// Hashes a property name into the ids stored in user-parameter maps. It walks the characters
    /// from last to first, uses only each character's low byte, and lets int arithmetic wrap. The
    /// result is forced into 0..0x3FFFFFFF. Example: "A" (65) gives 1013904223 + 65 = 1013904288,
    /// which is already below 0x3FFFFFFF and is returned as is. An empty name gives 0.
    /// </summary>
    public static int getSwerveID(string name)
    {
        int s = 0;
        int length = name.Length;
        int i = length;
        while (--i >= 0)
        {
            s = s * 1664525 + 1013904223 + (int)(name[i] & 0xFF);
        }

        return CMath.Abs(s) & 0x3FFFFFFF;
    }

    /// <summary>
    /// Reads the four perspective values, replaces the aspect ratio with width/height and
    /// re-applies them. Float division means a height of 0 yields an infinite or NaN aspect rather
    /// than an exception.
    /// </summary>
    public void SetCameraSize(ref Camera camera, int width, int height, camera_size_update_type_t cameraSizeUpdate = camera_size_update_type_t.CAMERA_NEW_SIZE)
    {
        float[] arr = new float[4];
        camera.getProjection(arr);
        PerspectiveParams cameraParams = (PerspectiveParams)arr;

        switch (cameraSizeUpdate)
        {
            case camera_size_update_type_t.CAMERA_NEW_SIZE:
            case camera_size_update_type_t.CAMERA_SET_WIDTH:
                cameraParams.aspectRatio = (float)width / (float)height;
                break;

            // Scales the vertical FOV by old/new aspect so the horizontal extent is kept. Example:
            // aspect 1.5 becomes 2.0 with fovy 60, giving fovy 60 * 0.75 = 45.
            case camera_size_update_type_t.CAMERA_SET_HEIGHT:
                float oldAspRatio = cameraParams.aspectRatio;
                cameraParams.aspectRatio = (float)width / (float)height;
                cameraParams.fovy *= oldAspRatio / cameraParams.aspectRatio;
                break;
        }

        camera.setPerspective(cameraParams.fovy, cameraParams.aspectRatio, cameraParams.near1, cameraParams.far1);
    }

    /// <summary>
    /// Loads the animation list, then, when a group is given, builds the animatable object into
    /// m_animObj[0] from the map resource. Each resource is released right after its stream is
    /// parsed.
    /// </summary>
    public bool createAnimObjAndLoadAnims(Group animObjGroup,
        AnimatableSwerveObject[] m_animObj,
        ref CVector<AnimationImpl> anims,
        string mapFileId,
        string animationsFileId)
    {
        CResource res = null;

        res = null;
        CApp.GetResourceManager().CreateResource(animationsFileId, out res);
        bool resLoaded = res != null;
        if (res != null)
        {
            JDataInputStream ins = new JDataInputStream((CBinary)res.GetData());
            AnimationImpl.load(ins, ref anims);
            CApp.GetResourceManager().ReleaseResource(animationsFileId);
        }

        if (animObjGroup != null)
        {
            res = null;
            CApp.GetResourceManager().CreateResource(mapFileId, out res);
            if (res != null)
            {
                JDataInputStream ins = new JDataInputStream((CBinary)res.GetData());
                m_animObj[0] = new AnimatableSwerveObject(animObjGroup, ins);
                CApp.GetResourceManager().ReleaseResource(mapFileId);
            }
        }

        // res is reused. When animObjGroup is null it still holds the animation resource, so the
        // result is true if the animations loaded and either no group was given or the map also
        // loaded.
        return resLoaded && res != null;
    }

    public bool LoadAnims(ref CVector<AnimationImpl> anims,
        string animationsFileId)
    {
        // Surface index 3 is pushed for the duration of the load and popped on every path,
        // including when the resource is missing.
        App.SurfaceManager().PushIndex(3);

        CResource res = null;

        res = null;
        CApp.GetResourceManager().CreateResource(animationsFileId, out res);
        if (res != null)
        {
            JDataInputStream ins = new JDataInputStream((CBinary)res.GetData());
            AnimationImpl.load(ins, ref anims);
            CApp.GetResourceManager().ReleaseResource(animationsFileId);
        }

        App.SurfaceManager().PopIndex();
        // True only when the animation resource could be created.
        return res != null;
    }

    /// <summary>
    /// With a null group nothing is loaded: res stays null, the method returns false and m_animObj
    /// is left unchanged.
    /// </summary>
    public bool CreateAnimatableObject(Group animObjGroup,
        ref AnimatableSwerveObject m_animObj,
        string mapFileId)
    {
        App.SurfaceManager().PushIndex(3);

        CResource res = null;

        if (animObjGroup != null)
        {
            res = null;
            CApp.GetResourceManager().CreateResource(mapFileId, out res);
            if (res != null)
            {
                JDataInputStream ins = new JDataInputStream((CBinary)res.GetData());
                m_animObj = new AnimatableSwerveObject(animObjGroup, ins);
                CApp.GetResourceManager().ReleaseResource(mapFileId);
            }
        }

        App.SurfaceManager().PopIndex();
        return res != null;
    }

    /// <summary>
    /// Computes the hit point as ray origin (elements 0..2) plus direction (3..5) times the hit
    /// distance, then maps it from gr's space to the world using the shared m_tmp_transform.
    /// Example: origin (0,0,0), direction (0,0,-1) and distance 5 give (0,0,-5) before the world
    /// transform.
    /// </summary>
    public void getIntersectionCoordsInWCS(ref RayIntersection riObj, Group gr, World world, ref swvVector3D intersectionPoint)
    {
        float[] ray = new float[6];
        riObj.getRay(ray);
        float distance = riObj.getDistance();
        float[] interPoint = new float[4];
        interPoint[0] = ray[0] + ray[3] * distance;
        interPoint[1] = ray[1] + ray[4] * distance;
        interPoint[2] = ray[2] + ray[5] * distance;
        interPoint[3] = 1f;

        gr.getTransformTo(world, m_tmp_transform);
        m_tmp_transform.transform(interPoint);

        intersectionPoint.x = interPoint[0];
        intersectionPoint.y = interPoint[1];
        intersectionPoint.z = interPoint[2];
    }

    /// <summary>
    /// Darkens an RGB color so its brightest channel becomes max*coef, where coef is a Fixed value.
    /// The same absolute amount is taken from every channel and then clamped. Example: 0x804020
    /// with coef for 0.5 gives max 128 and dec 64, so r 64, g 0 and b 32-64 clamped to 0. Bits
    /// above 23, such as alpha, are dropped.
    /// </summary>
    public int getShadedColor(int color, int coef)
    {
        // get components
        int r = (color & 0x00FF0000) >> 16;
        int g = (color & 0x0000FF00) >> 8;
        int b = (color & 0x000000FF);

        // find max component
        int max = r >= g ? (r >= b ? r : b) : (g >= b ? g : b);

        // calculate shade gradation
        int dec = max - Fixed.trunc(Fixed.mul(Fixed.toFixed(max), coef));

        // shade components
        r -= dec;
        if (r < 0)
            r = 0;
        else if (r > 255)
            r = 255;

        g -= dec;
        if (g < 0)
            g = 0;
        else if (g > 255)
            g = 255;

        b -= dec;
        if (b < 0)
            b = 0;
        else if (b > 255)
            b = 255;

        return (r << 16) | (g << 8) | b;
    }

    public CSwerveGame getCSwerveGame()
    {
        return m_swv_game_instance;
    }

    public CGPSMapScreen getCGPSMapScreen()
    {
        return m_gps_map_screen_instance;
    }

    public ConfigReader GetGameConfig()
    {
        return m_game_config;
    }

    public int GetScreenWidth()
    {
        return m_screen_width;
    }

    public int GetScreenHeight()
    {
        return m_screen_height;
    }

    /// <summary>
    /// Midpoint circle rasteriser. It walks one octant from (0, radius) until sy no longer exceeds
    /// sx, and DrawCirclePixels mirrors each step into all eight octants. d_2 is the decision
    /// value; dd_3 (2sx+3) and d_2d_5 (2(sx-sy)+5) are its running increments. A radius of 0 draws
    /// only the centre.
    /// </summary>
    public void DrawCircle(int x, int y,
        int radius, uint color, bool needFill = false)
    {
        ICGraphics2d g2d = ICGraphics2d.GetInstance();
        int sx = 0;
        int sy = radius;
        int d_2 = 1 - radius;
        int dd_3 = 3;
        int d_2d_5 = -2 * radius + 5;

        DrawCirclePixels(x, y, sx, sy, color, g2d, needFill);

        while (sy > sx)
        {
            if (d_2 < 0)
            {
                d_2 += dd_3;
                sx++;
            }
            else
            {
                // A diagonal step changes sx-sy by 2, so d_2d_5 grows by 4 in total with the
                // addition at the end of the loop.
                d_2 += d_2d_5;
                d_2d_5 += 2;
                sx++;
                sy--;
            }

            dd_3 += 2; d_2d_5 += 2;

            DrawCirclePixels(x, y, sx, sy, color, g2d, needFill);
        }
    }

    /// <summary>
    /// Each pass plots the four quadrant reflections of (sx, sy). The diagonal shift then turns the
    /// bounds into x±sy and y±sx, so the second pass covers the other four octants. In fill mode it
    /// draws horizontal spans between left and right at the top and bottom rows. FillRect gets
    /// corner coordinates, so +1 makes each span one pixel high.
    /// </summary>
    void DrawCirclePixels(int x, int y, int sx, int sy, uint color, ICGraphics2d g2d, bool useFill)
    {
        int left = x - sx;
        int top = y - sy;
        int right = x + sx;
        int bottom = y + sy;

        for (int pass = 0; pass < 2; ++pass)
        {
            if (useFill)
            {
                CDrawUtil.FillRect(left, top, right + 1, top + 1, color);
                CDrawUtil.FillRect(left, bottom, right + 1, bottom + 1, color);
            }
            else
            {
                CDrawUtil.FillRect(left, top, left + 1, top + 1, color);
                CDrawUtil.FillRect(left, bottom, left + 1, bottom + 1, color);
                CDrawUtil.FillRect(right, bottom, right + 1, bottom + 1, color);
                CDrawUtil.FillRect(right, top, right + 1, top + 1, color);
            }

            // mirror the point across the diagonal
            int diff = sx - sy;
            left += diff;
            top -= diff;
            right -= diff;
            bottom += diff;
        }
    }

    public enum antialiasing_side_type_t
    {
        ANTIALIASING_LEFT_SIDE = 0,//to left of line (x1,y1)->(x2,y2)
        ANTIALIASING_RIGHT_SIDE,//!ANTIALIASING_LEFT_SIDE
    }

    //based on Bresenham's line algorithm
    public void DrawAntialiasedLine(int x1, int y1, int x2, int y2,
        uint mainColor, uint antiColor,
        antialiasing_side_type_t side, bool useAlpha = false)
    {
        int x, y, dx, dy, sx, sy, swap, i, d, Incr2D, Incr2S, struct_side_type,
            len;
        int addD = 0;
        ICGraphics2d g2d = useAlpha ? ICGraphics2d.GetInstance() : null;
        if (useAlpha)
        {
            g2d.PushState(ICGraphics2d.State.BLENDING_ENABLED);
            g2d.PushState(ICGraphics2d.State.TRANSPARENCY_ENABLED);
            g2d.Enable(ICGraphics2d.State.BLENDING_ENABLED);
            g2d.SetBlendArg(ICGraphics2d.BlendArg.EMULATED);
        }

        //точки (x1, y1), (x2, y2)   - концы отрезка
        //mainColor - точки с основным цветом
        //antiColor - точки с антиалиасингом
        //side - если ANTIALIASING_LEFT_SIDE, 
        //то точки с основным цветом будут с левой стороны
        //иначе - с правой

        //вычисление растоянии между точками и выяснение смены направления
        dx = System.Math.Abs(x2 - x1);
        dy = System.Math.Abs(y2 - y1);
        sx = sign(x2 - x1); sy = sign(y2 - y1);
        //начальная точка
        x = x1; y = y1;
        //вычисляем стороны
        swap = 0;
        // For steep lines dx and dy are swapped and swap becomes 1, so the loop steps y every
        // iteration and x only on error overflow.
        if (dy > dx)
        {
            swap = dx;
            dx = dy;
            dy = swap;
            swap = 1;
        }
        // Integer Bresenham setup. Example (0,0)->(4,2): dx 4, dy 2, d 0; the loop draws (0,0),
        // (1,1), (2,1), (3,2), (4,2), and d alternates between -4 and 0 after each step.
        Incr2D = dx * 2;
        Incr2S = dy * 2;
        d = Incr2S - dx;
        if (sy < 0) addD = d; // special addition to make lines with negative vector look just like positive ones

        // XOR of the x direction, y direction, steepness and requested side flips the color test
        // exactly when any one of these mirrors the line, so the main-color pixels stay on the
        // same geometric side.
        struct_side_type = (((sx < 0) ? 1 : 0) ^
                            ((sy < 0) ? 1 : 0) ^
                            swap ^
                            ((int)side));
        // Runs dx+1 times (dx is the major length after the swap), so both endpoints are drawn.
        for (i = 0; i <= dx; i++)//длина паралельного отрезка
        {
            if (((d > addD) ? 0 : 1) == struct_side_type)
            {
                CDrawUtil.FillRect(x, y, x + 1, y + 1, mainColor);
            }
            else
            {
                CDrawUtil.FillRect(x, y, x + 1, y + 1, antiColor);
            }
            //длина перпендикулярного отрезка
            if (d >= 0)
            {
                if (swap != 0) x += sx;
                else y += sy;
                d -= Incr2D;
            }

            if (swap != 0) y += sy;
            else x += sx;
            d += Incr2S;
        }

        if (useAlpha)
        {
            g2d.PopState(ICGraphics2d.State.TRANSPARENCY_ENABLED);
            g2d.PopState(ICGraphics2d.State.BLENDING_ENABLED);
        }
    }

    public GamePlayManager GetGamePlayManager() { return m_game_play_manager; }

    /// <summary>
    /// Tiles surf across the rectangle, using a clip so the last partial row and column are cut
    /// off. The caller's clip is restored at the end.
    /// </summary>
    public void FillWithImage(ICRenderSurface surf,
        int x = 0, int y = 0, int width = 0, int height = 0)
    {
        // Zero or negative sizes mean "use the surface size", so the default 0 fills one
        // surface-sized area.
        if (width <= 0)
        {
            width = (int)App.SurfaceManager().GetSurfaceWidth(surf);
        }
        if (height <= 0)
        {
            height = (int)App.SurfaceManager().GetSurfaceHeight(surf);
        }

        ICGraphics2d g2d = ICGraphics2d.GetInstance();
        CRectangle clip = g2d.GetClip();

        CRectangle dstClip = new CRectangle();
        dstClip.m_x = x;
        dstClip.m_y = y;
        dstClip.m_dx = width;
        dstClip.m_dy = height;
        g2d.SetClip(dstClip);

        // Ceiling division: e.g. width 100 with a 64-pixel surface gives 1 plus remainder 36, so 2
        // tiles.
        int horCount = (int)(width / App.SurfaceManager().GetSurfaceWidth(surf));
        if (width % App.SurfaceManager().GetSurfaceWidth(surf) > 0)
        {
            ++horCount;
        }

        int vertCount = (int)(height / App.SurfaceManager().GetSurfaceHeight(surf));
        if (height % App.SurfaceManager().GetSurfaceHeight(surf) > 0)
        {
            ++vertCount;
        }

        int oldX = x;
        for (int i = 0; i < vertCount; ++i)
        {
            for (int j = 0; j < horCount; ++j)
            {
                App.DGH().DrawImage(surf, x, y,
                    1);
                x += (int)App.SurfaceManager().GetSurfaceWidth(surf);
            }
            // x is reset to the row start for each new row, while y advances by one surface
            // height.
            x = oldX;
            y += (int)App.SurfaceManager().GetSurfaceHeight(surf);
        }

        g2d.SetClip(clip);
    }

    /// <summary>
    /// Unscaled form of DrawImageScaled with both scales set to 1.
    /// </summary>
    public void DrawImage(ICRenderSurface surf,
        int x = 0, int y = 0,
        float alpha = 1f,
        int sx = 0, int sy = 0,
        float angle = 0f,
        uint align = 0)
    {
        DrawImageScaled(surf, 1f, 1f, x, y, alpha, sx, sy, angle, align);
    }

    /// <summary>
    /// Counts PushAlphaBlend levels not yet popped. It is static, so it is shared by every
    /// DGHelper. PopAlphaBlend does nothing while it is 0.
    /// </summary>
    static private int m_alpha_blend_stack_pos = 0;

    /// <summary>
    /// Draws surf with the pivot (sx, sy) in scaled pixels placed at (x, y), rotated by angle about
    /// that point. The transform is pushed and popped, so the caller's transform is unchanged.
    /// Alignment adds to the pivot: e.g. width 100, scaleX 0.5 and HCENTER add (int)(50) &gt;&gt; 1
    /// = 25, centring the 50-pixel-wide image on x.
    /// </summary>
    public void DrawImageScaled(ICRenderSurface surf,
        float scaleX, float scaleY,
        int x = 0, int y = 0,
        float alpha = 1f,
        int sx = 0, int sy = 0,
        float angle = 0f,
        uint align = 0)
    {
        ICGraphics2d g2d = ICGraphics2d.GetInstance();

        // Alpha below 0.01 draws nothing and touches no graphics state.
        if (alpha < 0.01f)
        {
            return;
        }

        if (align > 0)
        {
            uint w;
            uint h;
            surf.GetWidthAndHeight(out w, out h);
            if ((align & 4) > 0)//right
            {
                sx += (int)(((float)w) * scaleX);
            }
            else if ((align & 16) > 0)//hcenter
            {
                sx += (int)(((float)w) * scaleX) >> 1;
            }

            if ((align & 8) > 0)//bottom
            {
                sy += (int)(((float)h) * scaleY);
            }
            else if ((align & 32) > 0)//vcenter
            {
                sy += (int)(((float)h) * scaleY) >> 1;
            }
        }

        // Alpha from 0.01 up to 0.99 is blended; 0.99 and above is drawn opaque with color state
        // enabled. Each branch is undone by the matching branch after drawing.
        bool useAlpha = alpha < 0.99f;

        if (useAlpha)
            PushAlphaBlend(alpha);
        else
        {
            g2d.PushState(ICGraphics2d.State.COLOR_ENABLED);
            g2d.Enable(ICGraphics2d.State.COLOR_ENABLED);
        }

        g2d.PushTransform();
        g2d.LoadIdentity();

        g2d.Translate(CMathFixed.Int32ToFixed(x), CMathFixed.Int32ToFixed(y));

        if (angle != 0f)
            g2d.Rotate(CMathFixed.FloatToFixed(angle));

        // The pivot offset is applied after the rotation and before the scale, which is why the
        // alignment offsets above are pre-multiplied by the scale.
        if (sx != 0 || sy != 0)
            g2d.Translate(CMathFixed.Int32ToFixed(-sx), CMathFixed.Int32ToFixed(-sy));

        if (scaleX != 1f || scaleY != 1f)
            g2d.Scale(CMathFixed.FloatToFixed(scaleX), CMathFixed.FloatToFixed(scaleY));

        g2d.Draw(surf);

        g2d.PopTransform();

        if (useAlpha)
            PopAlphaBlend();
        else
        {
            g2d.Disable(ICGraphics2d.State.COLOR_ENABLED);
            g2d.PopState(ICGraphics2d.State.COLOR_ENABLED);
        }
    }

    /// <summary>
    /// Only alpha in 0..1 pushes anything; other values change neither the graphics state nor the
    /// counter. It saves color, blending and transparency state and sets all four color channels to
    /// alpha under emulated blending.
    /// </summary>
    public void PushAlphaBlend(float alpha)
    {
        if (alpha >= 0 && alpha <= 1)
        {
            ICGraphics2d g2d = ICGraphics2d.GetInstance();
            g2d.PushState(ICGraphics2d.State.COLOR_ENABLED);
            g2d.PushState(ICGraphics2d.State.BLENDING_ENABLED);
            g2d.PushState(ICGraphics2d.State.TRANSPARENCY_ENABLED);
            g2d.Disable(ICGraphics2d.State.COLOR_ENABLED);
            g2d.Enable(ICGraphics2d.State.BLENDING_ENABLED);
            g2d.SetBlendArg(ICGraphics2d.BlendArg.EMULATED);
            g2d.SetColor(CMathFixed.FloatToFixed(alpha), CMathFixed.FloatToFixed(alpha), CMathFixed.FloatToFixed(alpha), CMathFixed.FloatToFixed(alpha));

            m_alpha_blend_stack_pos++;
        }
    }

    /// <summary>
    /// Pops the three states in the reverse order of PushAlphaBlend.
    /// </summary>
    public void PopAlphaBlend()
    {
        if (m_alpha_blend_stack_pos > 0)
        {
            m_alpha_blend_stack_pos--;
            ICGraphics2d g2d = ICGraphics2d.GetInstance();
            g2d.PopState(ICGraphics2d.State.TRANSPARENCY_ENABLED);
            g2d.PopState(ICGraphics2d.State.BLENDING_ENABLED);
            g2d.PopState(ICGraphics2d.State.COLOR_ENABLED);
        }
    }

    public swvVector3D GetPosition(Transform tr)
    {
        swvVector3D swv = new swvVector3D();
        GetPosition(tr, ref swv);
        return swv;
    }

    /// <summary>
    /// Reads the translation from elements 3, 7 and 11 of the row-major 4x4 matrix, i.e. its last
    /// column. A transform translated by (2,3,4) yields (2,3,4).
    /// </summary>
    public void GetPosition(Transform tr, ref swvVector3D pos)
    {
        float[] arr = new float[16];
        tr.get(arr);
        pos.x = arr[3];
        pos.y = arr[7];
        pos.z = arr[11];
    }

    public void GetPosition(Transform tr, ref vec3 pos)
    {
        swvVector3D v = GetPosition(tr);
        pos.x = v.x;
        pos.y = v.y;
        pos.z = v.z;
    }

    /// <summary>
    /// Orients obj so its axes follow dir_in_wcs, with world +Z as the up reference. The direction
    /// must not be parallel to Z, because the left axis comes from a cross product with Z. Cameras
    /// get -dir as local Z and top as Y; other nodes get dir as local Y and top as Z. The
    /// translation column is zero, and the result is combined with the world-to-parent transform
    /// through postMultiply.
    /// </summary>
    static public void AlignToVector(vec3 dir_in_wcs, Node obj, Node world, bool isCamera = false)
    {
        dir_in_wcs = dir_in_wcs.Norm();

        vec3 pTop = new vec3(0, 0, 1);
        vec3 pLeft = dir_in_wcs.Cross(pTop); pLeft = pLeft.Norm();
        pTop = pLeft.Cross(dir_in_wcs); pTop = pTop.Norm();

        Transform worldTransform = new Transform();
        world.getTransformTo(obj.getParent() , worldTransform);

        Transform relTransform = new Transform();
        obj.getTransform(relTransform);

        swvVector3D pos = new swvVector3D(0, 0, 0);

        if (isCamera)
        {
            relTransform.set(new float[] { 
                    pLeft.x, pTop.x, -dir_in_wcs.x, pos.x,
                    pLeft.y, pTop.y, -dir_in_wcs.y, pos.y,
                    pLeft.z, pTop.z, -dir_in_wcs.z, pos.z, 
                    0, 0, 0, 1 });
        }
        else
        {
            relTransform.set(new float[] { 
                    pLeft.x, dir_in_wcs.x, pTop.x, pos.x,
                    pLeft.y, dir_in_wcs.y, pTop.y, pos.y,
                    pLeft.z, dir_in_wcs.z, pTop.z, pos.z ,
                    0, 0, 0, 1});
        }

        relTransform.postMultiply(worldTransform);
        obj.setTransform(relTransform);
    }

    /// <summary>
    /// Returns the signed angle from vecInBaseNodeCS to the target's position in the base node's
    /// space, flattened to z = 0. The value comes from Fixed.acos of the dot product, so
    /// vecInBaseNodeCS should be unit length, and it is converted with Fixed.rad2grad. The sign
    /// follows the cross product's z. Example: vector (1,0,0) with a target at (0,5,3) gives a
    /// right angle with a positive sign. Uses m_tmp_transform.
    /// </summary>
    public int GetAngle(Node baseNode, Node targetNode, ref vec3 vecInBaseNodeCS)
    {
        Transform transform = m_tmp_transform;
        targetNode.getTransformTo(baseNode, transform);
        vec3 inNewCS = new vec3();
        GetPosition(transform, ref inNewCS);
        inNewCS.z = 0;
        inNewCS = inNewCS.Norm();

        int grad = Fixed.rad2grad(Fixed.acos(Fixed.toFixed(vecInBaseNodeCS.Dot(inNewCS))));
        bool leftOrRight = vecInBaseNodeCS.Cross(inNewCS).z >= 0;

        return leftOrRight ? grad : -grad;
    }

    /// <summary>
    /// Resource path handed to ConfigReader in the constructor.
    /// </summary>
    internal static string CFG_FILENAME = "res/common/configs/dh3d_config";

    public int GetTextWidth(string str, CFont fnt)
    {
        return fnt.MeasureTextWidth(str);
    }

    /// <summary>
    /// Takes the node's own translation, then builds the node transform post-multiplied by the
    /// world-to-node transform and post-translated by point. The result is the position of that
    /// transform minus the node's translation. Overwrites m_tmp_transform and needs initSwerveGame
    /// to have been called.
    /// </summary>
    public void GetVectorFromNodeToWCSPoint(
        Node node,
        swvVector3D point,
        ref swvVector3D result)
    {
        World world = getCSwerveGame().m_swerveWorld;
        swvVector3D init_point = new swvVector3D();
        float[] f = (float[])init_point; node.getTranslation(f); init_point = (swvVector3D)f;

        Transform T = m_tmp_transform;
        Transform transformF = new Transform();
        world.getTransformTo(node, T);
        node.getTransform(transformF);
        transformF.postMultiply(T);
        transformF.postTranslate(point.x, point.y, point.z);

        GetPosition(transformF, ref result);

        result.x = (result.x - init_point.x);
        result.y = (result.y - init_point.y);
        result.z = (result.z - init_point.z);
    }

    /// <summary>
    /// Moves the node-to-world transform by the node's own translation, reads its position and
    /// subtracts point, so result = that position - point. result is first filled with the
    /// translation and then overwritten. Uses m_tmp_transform and needs the swerve game to be set.
    /// </summary>
    public void GetVectorInWCSFromNodeToPoint(
        ref Node node,
        swvVector3D point,
        ref swvVector3D result)
    {
        World world = getCSwerveGame().m_swerveWorld;

        Transform T = m_tmp_transform;
        Transform transform = new Transform();
        node.getTransformTo(world, T);

        float[] f = (float[])result;
        node.getTranslation(f);
        result = (swvVector3D)f;

        T.postTranslate(result.x, result.y, result.z);

        GetPosition(T, ref result);

        result.x = (result.x - point.x);
        result.y = (result.y - point.y);
        result.z = (result.z - point.z);
    }

    /// <summary>
    /// Squares in float but takes the root in Fixed, so precision is limited to the fixed-point
    /// format.
    /// </summary>
    public float GetVectorLength(ref swvVector3D vec)
    {
        return Fixed.toFloat(Fixed.sqrt(Fixed.toFixed(
            vec.x * vec.x + vec.y * vec.y + vec.z * vec.z)));
    }

    /// <summary>
    /// Scratch objects shared by many helpers; m_tmp_transform is overwritten by ProjectPoint,
    /// getIntersectionCoordsInWCS, GetAngle and both GetVector methods, so never hold it across
    /// those calls.
    /// </summary>
    public Transform m_tmp_transform = new Transform();
    public swvVector3D m_tmp_swvVec3D = new swvVector3D();
    public RayIntersection m_tmp_rayIntersection = new RayIntersection();
    public DataOutputStream m_tmp_dataOutputStream = new DataOutputStream();

    private GamePlayManager m_game_play_manager = new GamePlayManager();

    public void init()
    {
        m_game_play_manager.init();
    }

    public void LaunchRateMe()
    {
        // Hands a fixed store review address to ICCore's LaunchURL.
        XString url = (XString)"http://store.example/review";
        ICCore.GetInstance().LaunchURL((string)url);
    }

    /// <summary>
    /// Attaching the game also re-reads the target surface size into the cached screen width and
    /// height.
    /// </summary>
    public void initSwerveGame(CSwerveGame swvGI)
    {
        m_swv_game_instance = swvGI;
        initGame();
    }

    public void initGPSScreen(CGPSMapScreen gpsMapScrI)
    {
        m_gps_map_screen_instance = gpsMapScrI;
        initGame();
    }

    /// <summary>
    /// Reads the current target surface size; GetScreenWidth and GetScreenHeight return these
    /// cached values until the next call.
    /// </summary>
    void initGame()
    {
        uint w, h;
        ICGraphics g = ICGraphics.GetInstance();
        g.GetTargetSurface().GetWidthAndHeight(out w, out h);
        m_screen_width = (int)w;
        m_screen_height = (int)h;
    }

    public delegate void pEnumTreeCollectorHandler(
        Node node,
        ref CVector<Object3D> objects);
    /// <summary>
    /// Depth-first walk below root. For each child it recurses first when the child is a Group,
    /// then calls handler on the child, so descendants are reported before their group. Example:
    /// root-&gt;A-&gt;B reports B then A. root itself is never passed to the handler, and a null
    /// handler just walks the tree.
    /// </summary>
    public void enumSceneTree(
        Group root,
        ref CVector<Object3D> objects,
        pEnumTreeCollectorHandler handler)
    {
        int child_count = root.getChildCount();
        if (child_count > 0)
        {
            for (int i = 0; i < child_count; ++i)
            {
                Node obj = root.getChild(i);
                Group group = obj as Group;
                if (group != null)
                    enumSceneTree(group, ref objects, handler);
                if (handler != null)
                    handler(obj, ref objects);
            }
        }
    }

    /// <summary>
    /// Expects the user object to be a Dictionary&lt;uint, byte[]&gt;; any other type makes the
    /// cast throw. Builds a string from the bytes of the entry matching id, one byte per char. A
    /// null object, missing user object or absent id leaves result unchanged.
    /// </summary>
    public void getUserParameter(Object3D obj, int id, ref object result)
    {
        if (obj == null) 
            return;

        object userObj = obj.getUserObject();
        if (userObj == null) 
            return;
        
        Dictionary<uint, byte[]> userParamMap = (Dictionary<uint, byte[]>)userObj;
        if (userParamMap.ContainsKey((uint)id))
        {
            var bytes = userParamMap[(uint)id];
            string str = "";
            
            foreach (byte b in bytes)
            {
                // Each byte is taken as an ASCII character and appended, so digits, '.' and '-'
                // all round-trip.
                str += (char)b;
            }
            result = str;
        }
    }

    public void getUserParameter(Object3D obj, int id, ref float result)
    {
        object res = null;
        getUserParameter(obj, id, ref res);
        if (res != null)
        {
            result = (float)Convert.ToDouble(res);
        }
    }

    public void getUserParameter(Object3D obj, int id, ref int result)
    {
        // The -1 default means a missing parameter sets result to -1 rather than leaving it as
        // passed. The cast truncates toward zero, so "2.7" gives 2.
        float value = -1;
        getUserParameter(obj, id, ref value);
        result = (int)value;
    }

    public void getUserParameter(Object3D obj, string propertyName, ref string result)
    {
        // Names are mapped to ids with getSwerveID, so they must hash to the same ids that were
        // stored in the map.
        int id = getSwerveID(propertyName);
        object obj1 = null;
        getUserParameter(obj, id, ref obj1);
        if (obj1 != null)
        {
            result = obj1.ToString();
        }
    }

    public void getUserParameter(Object3D obj, string propertyName, ref float result)
    {
        int id = getSwerveID(propertyName);
        getUserParameter(obj, id, ref result);
    }

    public void getUserParameter(Object3D obj, string propertyName, ref int result)
    {
        int id = getSwerveID(propertyName);
        getUserParameter(obj, id, ref result);
    }
    
    /// <summary>
    /// Hold the 2D transform and clip saved by BeginRender3DGraphics for EndRender3DGraphics to
    /// restore.
    /// </summary>
    CMatrix2d m_graphics_transform_matrix = new CMatrix2d();
    CVector2d m_graphics_transform_vec = new CVector2d();
    CRectangle m_graphics_clip = new CRectangle();

    /// <summary>
    /// Must be paired with EndRender3DGraphics. A second Begin before End overwrites the saved
    /// state.
    /// </summary>
    public void BeginRender3DGraphics()
    {
        ICGraphics2d graphics = CGraphics2d.GetInstance();
        CMatrix2d m;
        CVector2d v;
        graphics.GetTransform(out m, out v);
        m_graphics_transform_matrix = m;
        m_graphics_transform_vec = v;

        m_graphics_clip = graphics.GetClip();
    }

    public void EndRender3DGraphics()
    {
        ICGraphics2d graphics = ICGraphics2d.GetInstance();
        graphics.SetClip(m_graphics_clip);
        // The translation is passed as a new CVector2d built from the saved one rather than the
        // saved object itself.
        graphics.LoadTransform(m_graphics_transform_matrix, 
            new CVector2d(m_graphics_transform_vec));
    }

    public game_type_t GetGameType()
    {
        return GetGamePlayManager().GetGameType();
    }

    public CDH_PlayerData GetPlayerData()
    {
        return GetGamePlayManager().GetPlayerData();
    }

    public CDH_BasicGameData GetGameData()
    {
        return GetGamePlayManager().GetGameData();
    }

    /// <summary>
    /// The score is read before the manager's FinishGame runs. It is stored in CGameData and added
    /// to the player's credits, then the manager finishes the game.
    /// </summary>
    public void FinishGame(bool isGameLoosed = false)
    {
        int score = GetGamePlayManager().GetGDScores();

        CGameData.GetInstance().SetScore(score);
        App.DGH().GetPlayerData().changeCredits(score);
        GetGamePlayManager().FinishGame(isGameLoosed);
    }

    public long GetTimeInMillis()
    {
        // Combines the start time (in whole seconds scaled to ms) with the uptime counter in
        // milliseconds.
        return m_app_start_time_ms + ICStdUtil.GetUpTimeMS();
    }

    /// <summary>
    /// On an invalid resource, image is left as passed in, so the return value reflects that
    /// incoming value.
    /// </summary>
    public bool LoadImageSurface(ref ICRenderSurface image, string imageId, bool useBilinearFiltering = false)
    {
        ImageRes surfaceRes = new ImageRes(imageId);
        if (surfaceRes != null && surfaceRes.IsValid())
        {
            image = surfaceRes.Surface;
        }
        return surfaceRes != null && image != null;
    }

    /// <summary>
    /// Picks a random key from the loading-screen keyset and releases the keyset before returning
    /// the key string.
    /// </summary>
    public string GetRandomBackgroundResId()
    {
        CKeysetResource res = (CKeysetResource)App.CRM().getResourceData("KEYSET_LOADING_SCREENS", false);
        uint backgroundrnd = (uint)CRandGen.GetInstance().GetRandRange(0, res.GetCount() - 1);
        string bgKey = res.GetKey(backgroundrnd);
        App.CRM().releaseResource("KEYSET_LOADING_SCREENS");
        return bgKey;
    }

    /// <summary>
    /// Formats seconds as a clock string. Minutes and seconds are padded to two digits, and hours
    /// appear only when nonzero. Examples: 3725 gives "1:02:05", 65 gives "01:05" and 5 gives
    /// "0:05".
    /// </summary>
    static public XString ClockStringFromSeconds(uint timeSecs)
    {
        uint hours = timeSecs / 3600;
        uint minutes = (timeSecs - hours * 60 * 60) / 60;
        uint seconds = timeSecs - hours * 60 * 60 - minutes * 60;

        XString clock = new XString();
        if (hours > 0)
        {
            clock += XString.Format("{0}", new object[] { hours }) + ":";
        }
        if (minutes > 0 || (minutes == 0 && hours > 0))
        {
            clock += XString.Format("{0}", new object[] { minutes.ToString("00") }) + ":";
        }
        else if (minutes == 0 && hours == 0)
        {
            clock += "0:";
        }
        clock += XString.Format("{0}", new object[] { seconds.ToString("00") });

        return clock;
    }

    /// <summary>
    /// Inserts a comma after every three digits counted from the right, never before the first
    /// digit: e.g. 1234567 gives "1,234,567".
    /// </summary>
    static public XString FormatMoneyString(int money)
    {
        string digits = money.ToString();
        string formatted = "";
        int groupCount = 0;

        for (int i = digits.Length - 1; i >= 0; i--)
        {
            formatted = digits[i] + formatted;
            if (++groupCount == 3 && i > 0)
            {
                formatted = "," + formatted;
                groupCount = 0;
            }
        }

        return (XString)formatted;
    }

    static public int GetDaysFromTimestamp(uint ts)
    {
        // Whole days in a seconds count, 86400 per day: e.g. 90000 gives 1.
        return (int)(ts / (24u * 60u * 60u));
    }

    static public int GetDaysFromTimestamp(CStdTime ts)
    {
        // Returns the tm_mday field of the given time.
        return (int)ts.tm_mday;
    }

    /// <summary>
    /// While the text is at least width pixels wide, drops six characters and appends "...", so the
    /// length shrinks by three per pass (e.g. 10 characters become 7, then 4). Always returns true.
    /// </summary>
    static public bool CropString(ref XString name, CFont pFont, int width)
    {
        int textWidth = pFont.MeasureTextWidth((string)name);
        while (textWidth >= width)
        {
            name = name.SubString(0, name.Len() - 6);
            name = name.Append("...");
            textWidth = pFont.MeasureTextWidth((string)name);
        }
        return true;
    }

    /// <summary>
    /// When name is longer than charCount, keeps the first charCount-3 characters, calls Append
    /// with "..." and returns true. A charCount of 3 or less returns false with name unchanged.
    /// </summary>
    static public bool CropString(ref XString name, int charCount)
    {
        if (charCount <= 3)
        {
            return false;
        }

        if (name.Len() > charCount)
        {
            name = name.SubString(0, charCount - 3);
            name.Append("...");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Set to false in the constructor and changed only through setBilinearFiltering.
    /// </summary>
    private bool m_use_bilinear_filtering;

    public bool UseBilinearFiltering()
    {
        bool useBilinearFiltering = m_use_bilinear_filtering;

        return useBilinearFiltering;
    }

    public void setBilinearFiltering(bool use)
    {
        m_use_bilinear_filtering = use;
    }

    public int GetStringWidth(int fontId, CStrWChar str)
    {
        CFont font = CFontMgr.GetInstance().GetFont(fontId);

        return font.MeasureTextWidth(str.ToString());
    }

    //Painting text
    public void PaintText(CStrWChar text, int fontId, int x, int y, int width, int height, TextAlign align)
    {
        int strLen = text.GetLength();

        //Getting string width
        int txtWidth = App.DGH().GetStringWidth(fontId, text);
        
        //Getting char height.
        int lfHeight = CFontMgr.GetInstance().GetFont(fontId).GetFontHeight();

        //Calculating coordinates
        int startX = 0, startY = y + height / 2 - lfHeight / 2;
        switch (align)
        {
            case TextAlign.TEXT_ALIGN_LEFT:
                startX = x;
                break;
            case TextAlign.TEXT_ALIGN_RIGHT:
                startX = x + width - txtWidth;
                break;
            case TextAlign.TEXT_ALIGN_CENTER:
                startX = x + width / 2 - txtWidth / 2;
                break;
        }

        CFontMgr.GetInstance().GetFont(fontId).PaintText(text.ToString(), strLen, startX, startY);
    }

    /// <summary>
    /// Computed in double precision and narrowed to float; negative x gives NaN.
    /// </summary>
    static float InvSqrt(float x)
    {
        return (float)(1.0 / System.Math.Sqrt(x));
    }

    //SQRT for floats
    static public float sqrt(float x)
    {
        // x divided by sqrt(x) is sqrt(x) only for x > 0, so x = 0 returns 0 directly.
        return x == 0 ? 0 : x * InvSqrt(x);
    }

    /// <summary>
    /// Created in the constructor from CFG_FILENAME and returned by GetGameConfig.
    /// </summary>
    private ConfigReader m_game_config;
}
