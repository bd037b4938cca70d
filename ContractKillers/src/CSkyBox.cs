/*
 * Draws a sky mesh around the camera. Init copies the SkyBox mesh from a separately loaded world
 * into the game world, gives it six appearances taken from a dummy mesh, and turns depth off on
 * them. Update moves that copy to the active camera each frame. Render draws the world with the
 * RootNode subtree hidden. If Init stops early, Update does nothing and Render draws the separate
 * sky world instead.
 */
using com.zenmetor.m3g;

using com.zenmetor.shared;


public class CSkyBox
{
    public static com.zenmetor.m3g.Camera cam = null;

    private World m_skyBoxWorld = null;
    private World m_world = null;
    private Mesh m_skyBox = null;

    internal static float MODEL_ANGLE_LEFT = 12.0f;
    internal static float MODEL_ANGLE_RIGHT = -22.0f;
    internal static float MODEL_ANGLE_TOP = 12.0f;
    internal static float MODEL_ANGLE_BOTTOM = -12.0f;


    public static float rotation = 0.0f;


    public CSkyBox()
    {
        m_skyBoxWorld = null;
        m_skyBox = null;
    }

    public void Dispose()
    {
        m_skyBoxWorld = null;
        m_skyBox = null;
    }

    public void Init(World world)
    {
        m_world = world;
        m_skyBoxWorld = (World)App.LoadObject3D("BIN_SKYBOX");
        m_skyBoxWorld.setPickingEnable(false);

        Mesh skyBox = (Mesh)m_skyBoxWorld.find(DGHelper.getSwerveID("SkyBox"));
        skyBox.setPickingEnable(false);

        // Set appearances
        Mesh dummy = (Mesh)world.find(DGHelper.getSwerveID("SkyBoxMaterialDummy"));

        Appearance a0 = dummy.getAppearance(0);
        Appearance a1 = dummy.getAppearance(1);
        Appearance a2 = dummy.getAppearance(2);
        Appearance a3 = dummy.getAppearance(3);
        Appearance a4 = dummy.getAppearance(4);
        Appearance a5 = dummy.getAppearance(5);

        // Any missing appearance ends Init here, before the mesh copy is added, which leaves
        // m_skyBox null.
        if(!GlobalFunctions.CHECK(a0 != null, "SkyBoxMaterialDummy doesn't have proper material 0")) return;
        if(!GlobalFunctions.CHECK(a1 != null, "SkyBoxMaterialDummy doesn't have proper material 1")) return;
        if(!GlobalFunctions.CHECK(a2 != null, "SkyBoxMaterialDummy doesn't have proper material 2")) return;
        if(!GlobalFunctions.CHECK(a3 != null, "SkyBoxMaterialDummy doesn't have proper material 3")) return;
        if(!GlobalFunctions.CHECK(a4 != null, "SkyBoxMaterialDummy doesn't have proper material 4")) return;
        if(!GlobalFunctions.CHECK(a5 != null, "SkyBoxMaterialDummy doesn't have proper material 5")) return;

        // With depth testing and writing off, the sky neither depends on nor changes the depth
        // buffer, so geometry drawn later is not hidden by it.
        DisableZBuffer(a0);
        DisableZBuffer(a1);
        DisableZBuffer(a2);
        DisableZBuffer(a3);
        DisableZBuffer(a4);
        DisableZBuffer(a5);

        skyBox.setAppearance(0, a0);
        skyBox.setAppearance(1, a1);
        skyBox.setAppearance(2, a2);
        skyBox.setAppearance(3, a3);
        skyBox.setAppearance(4, a4);
        skyBox.setAppearance(5, a5);

        // m_skyBox refers to the copy added to the game world, found again by id, not to the mesh
        // in the separate sky world.
        world.addChild((Node)skyBox.duplicate());
        m_skyBox = (Mesh)world.find(DGHelper.getSwerveID("SkyBox"));

        dummy.setRenderingEnable(false);
    }

    public void Update()
    {
        if (m_skyBox == null) return;

        Camera cam = m_world.getActiveCamera();
        Transform camMatrix = new Transform();
        cam.getTransformTo(m_world, camMatrix);

        Transform objMatrix = new Transform();
        m_skyBox.setTransform(objMatrix);

        float[] camMx = new float[16];
        camMatrix.get(camMx);

        // Rotates the identity by -90 degrees about X. It then replaces the translation elements
        // 3, 7 and 11 of the row-major matrix with the camera position, shifted by -5 in y and +5
        // in z. For example, a camera at (10, 2, 30) puts the sky at (10, -3, 35).
        objMatrix.postRotate(-90.0f, 1.0f, 0.0f, 0.0f);
        float[] mx = new float[16];
        objMatrix.get(mx);

        mx[3] = camMx[3];
        mx[7] = camMx[7] - 5.0f;
        mx[11] = camMx[11] + 5.0f;

        objMatrix.set(mx);

        m_skyBox.setTransform(objMatrix);

        camMatrix = null;
        objMatrix = null;
    }

    public void Render(ref Graphics3D g3D)
    {
        if (m_skyBox != null)
        {
            m_skyBox.setRenderingEnable(true);
            Group rootNode = (Group)m_world.find(DGHelper.getSwerveID("RootNode"));

            // Both flags are restored after the render, so later renders of m_world show the scene
            // without the sky mesh.
            rootNode.setRenderingEnable(false);
            g3D.render(m_world);

            m_skyBox.setRenderingEnable(false);
            rootNode.setRenderingEnable(true);
        } else
        {
            g3D.render(m_skyBoxWorld);
        }
    }

    void DisableZBuffer(Appearance appearance)
    {
        CompositingMode compositingMode = appearance.getCompositingMode();
        // An appearance with no compositing mode gets a new one, so the depth flags have somewhere
        // to be set.
        if (compositingMode == null)
        {
            compositingMode = SwerveHelper.NewCompositingMode();
            compositingMode.setDepthWriteEnable(false);
            compositingMode.setDepthTestEnable(false);

            appearance.setCompositingMode(compositingMode);
        }
        else
        {
            appearance.getCompositingMode().setDepthTestEnable(false);
            appearance.getCompositingMode().setDepthWriteEnable(false);
        }
    }
}
