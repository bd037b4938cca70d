/*
 * Shows a 3D model from an M3G file over a filled background, tilts it to follow the pointer, and
 * plays an animation controller when the pointer lifts. Init must run before any pointer, update
 * or paint call, because it loads the world, picks the camera, finds the transform node and builds
 * the animation that the other methods use.
 */
using com.zenmetor.shared;
using com.zenmetor.m3g;


public class CDH_TestScene : Window
{
    private const float MODEL_ANGLE_LEFT = 12;
    private const float MODEL_ANGLE_RIGHT = -22;
    private const float MODEL_ANGLE_TOP = 12;
    private const float MODEL_ANGLE_BOTTOM = -12;
    private World m_world;
    private Transformable m_model;
    private CDH_Animation m_animation;


    public CDH_TestScene()
        : base(false)
    {
        m_animation = null;
    }

    public override void Dispose()
    {
        m_animation = null;
    }

    public override void Init()
    {
        base.Init();

        m_world = (World)App.LoadObject3D("shotgun.m3g");

        Camera camera = (Camera)m_world.find(DGHelper.getSwerveID("eyecam"));
        m_world.setActiveCamera(camera);

        m_model = (Transformable)m_world.find(DGHelper.getSwerveID("weaponControllerTransform"));


        m_animation = new CDH_Animation(m_model);
        m_animation.addController(new XString("shoot"));

        // Leaves the 3D background uncleared so the rectangle filled in Paint stays visible behind
        // the model.
        m_world.getBackground().setColorClearEnable(false);
    }



    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
            case Event.EType.POINTER_DRAGGED:
                {
                    // Maps x across the screen width from 12 down to -22 degrees: x = 0 gives 12,
                    // x = Width gives -22, and the midpoint gives -5.
                    float angleZ = MODEL_ANGLE_TOP + e.ParamsUint(0) * (MODEL_ANGLE_RIGHT - MODEL_ANGLE_TOP) / WindowApp.Width();
                    // Maps y from 12 at the top to -12 at the bottom, so the screen centre gives
                    // 0.
                    float angleX = MODEL_ANGLE_TOP + e.ParamsUint(1) * (MODEL_ANGLE_BOTTOM - MODEL_ANGLE_TOP) / WindowApp.Height();

                    // setOrientation replaces the whole orientation before postRotate adds the
                    // second axis, so repeated drags set an absolute tilt instead of piling
                    // rotations on top of each other.
                    m_model.setOrientation(angleZ, 0, 0, 1);
                    m_model.postRotate(angleX, 0, 1, 0);

                    e.Clear();
                    break;
                }

            case Event.EType.POINTER_RELEASED:
                {
                    m_animation.setCurrentController(0, false);
                    e.Clear();
                    break;
                }
        }
    }

    public override void Update()
    {
        base.Update();

        m_animation.animate();
    }

    public override void Paint(ref ICGraphics2d g)
    {
        FillRect(ref g, 0, 0, WindowApp.Width(), WindowApp.Height(), new Color_A8R8G8B8(255, 0xFF0, 0x00, 0x00));
        RunPaint3D(ref g);
    }

    public override void Paint3D(ref Graphics3D g)
    {
        App.RenderWorld(ref g, ref m_world);
    }
}
