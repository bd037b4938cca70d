/// <summary>
/// Queues draw requests for boxes, spheres, cylinders and lines during a frame, then draws them all
/// in one batch with meshes loaded from one model resource. Init loads the world, finds the four
/// meshes by name and gives each one the same Material. The Draw methods only append an STask to
/// the queue. Render walks the queue in insertion order. For each task it builds a fresh transform,
/// sets the shared material's colour and renders the mesh, then empties the queue. Init has to run
/// first, because the constructor and Dispose leave every mesh null.
/// </summary>
public class CAuxRender
{
    /// <summary>
    /// Each value except GRAPH_PRIM_COUNT indexes m_pAuxMesh and matches STask.type.
    /// GRAPH_PRIM_COUNT (4) sizes the mesh array and bounds its loops.
    /// </summary>
    private enum EGraphPrimitiveType
    {
        GRAPH_PRIM_BOX = 0,
        GRAPH_PRIM_SPHERE,
        GRAPH_PRIM_CYLINDER,
        GRAPH_PRIM_LINE,
        GRAPH_PRIM_COUNT
    }

    /// <summary>
    /// One queued draw request. pos is the translation and scale is the per-axis scale. rot holds
    /// the rotation axis in x, y and z and the angle in degrees in w, the order that postRotate
    /// expects.
    /// </summary>
    private class STask
    {
        public EGraphPrimitiveType type;

        public vec3 pos = default(vec3);
        public vec3 scale = default(vec3);
        public vec4 rot = default(vec4);

        public uint color;

        public STask()
        {
            // The default is a zero-degree turn about +X. Tasks other than lines keep it, so their
            // rotation has no effect but still gets a nonzero axis.
            rot = new vec4(1.0f, 0.0f, 0.0f, 0.0f);
        }
    }

    public CAuxRender()
    {
        m_pMaterial = new com.zenmetor.m3g.Material();
        // Nulls the world and every mesh slot, so nothing can be rendered until Init fills them.
        Cleanup();
        m_taskQueue.reserve(MAX_TASKS);
    }

    public virtual void Dispose()
    {
        Cleanup();
    }

    public void Init()
    {
        m_pAuxWorld = (com.zenmetor.m3g.World)com.zenmetor.swerve.CSwerve.GetInstance().LoadM3GFile_fromRESID("BIN_AUX_RENDER");
        // If the world fails to load, Init stops here and every mesh slot stays null.
        if (!GlobalFunctions.CHECK(m_pAuxWorld != null, "Can't find AuxRender.m3g"))
        {
            return;
        }

        m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_BOX] = (com.zenmetor.m3g.Mesh)m_pAuxWorld.find(DGHelper.getSwerveID("Box"));
        GlobalFunctions.ASSERT(m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_BOX] != null, "Can't find Box object");
        m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_SPHERE] = (com.zenmetor.m3g.Mesh)m_pAuxWorld.find(DGHelper.getSwerveID("Sphere"));
        GlobalFunctions.ASSERT(m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_SPHERE] != null, "Can't find Sphere object");
        m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_CYLINDER] = (com.zenmetor.m3g.Mesh)m_pAuxWorld.find(DGHelper.getSwerveID("Cylinder"));
        GlobalFunctions.ASSERT(m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_CYLINDER] != null, "Can't find Cylinder object");
        m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_LINE] = (com.zenmetor.m3g.Mesh)m_pAuxWorld.find(DGHelper.getSwerveID("Line"));
        GlobalFunctions.ASSERT(m_pAuxMesh[(int)EGraphPrimitiveType.GRAPH_PRIM_LINE] != null, "Can't find Line object");

        // All meshes share m_pMaterial through appearance 0. That is why SetColor must run right
        // before each render call: the last colour set applies to whichever mesh is drawn next.
        for (int i = 0; i < (int)EGraphPrimitiveType.GRAPH_PRIM_COUNT; i++)
        {
            if (m_pAuxMesh[i] != null)
            {
                com.zenmetor.m3g.Appearance appearance = m_pAuxMesh[i].getAppearance(0);
                appearance.setMaterial(m_pMaterial);
                m_pAuxMesh[i].setAppearance(0, appearance);
            }
        }
    }

    public void DrawSphere(vec3 pos, float radius, uint color)
    {
        STask task = new STask();
        task.type = EGraphPrimitiveType.GRAPH_PRIM_SPHERE;
        task.pos = pos;
        task.scale.x = radius;
        task.scale.y = radius;
        task.scale.z = radius;
        task.color = color;
        m_taskQueue.push_back(task);
    }

    public void DrawBox(ref vec3 pos, ref vec3 axle, uint color)
    {
        STask task = new STask();
        task.type = EGraphPrimitiveType.GRAPH_PRIM_BOX;
        task.pos = pos;
        task.scale = axle;
        task.color = color;
        m_taskQueue.push_back(task);
    }

    public void DrawCylinder(ref vec3 pos, ref vec3 axle, uint color)
    {
        STask task = new STask();
        task.type = EGraphPrimitiveType.GRAPH_PRIM_CYLINDER;
        task.pos = pos;
        task.scale = axle;
        task.color = color;
        m_taskQueue.push_back(task);
    }

    /// <summary>
    /// Builds a task that turns the mesh's local +Z axis onto the direction posFrom to posTo. The
    /// mesh is scaled by radius across that axis and by the segment length along it, and is placed
    /// at posFrom.
    /// </summary>
    public void DrawLine(ref vec3 posFrom, ref vec3 posTo, float radius, uint color)
    {
        vec3 baseDir = new vec3(0f, 0f, 1f);
        vec3 dir = posTo - posFrom;
        float length = dir.Len();
        dir = dir.Norm();
        float cos = dir.Dot(baseDir);
        GlobalFunctions.ASSERT(cos <= 1f && cos >= -1f, "Incorrect Cos calculation");
        // Turns acos radians into degrees. Example: posTo - posFrom = (2,0,0) gives length 2 and
        // dir (1,0,0). Then cos = 0, angle ≈ 90, and axis = (0,0,1)×(1,0,0) = (0,1,0), which turns
        // +Z onto +X.
        float angle = (float)System.Math.Acos((double)cos) * 180f / 3.14159f;
        vec3 axis = baseDir.Cross(dir);
        // A zero cross product would give postRotate no axis. In that case the axis is replaced by
        // +X and the angle by 0.
        if (0f == axis.x && 0f == axis.y && 0f == axis.z)
        {
            axis.x = 1f;
            axis.y = 0f;
            axis.z = 0f;
            angle = 0f;
        }

        STask task = new STask();
        task.type = EGraphPrimitiveType.GRAPH_PRIM_LINE;
        task.pos = posFrom;
        task.scale.x = radius;
        task.scale.y = radius;
        task.scale.z = length;
        task.rot.x = axis.x;
        task.rot.y = axis.y;
        task.rot.z = axis.z;
        task.rot.w = angle;
        task.color = color;
        m_taskQueue.push_back(task);
    }

    /// <summary>
    /// Each queued task is drawn once, in the order the Draw calls were made. The clear afterwards
    /// means callers must queue their shapes again every frame.
    /// </summary>
    public void Render(ref com.zenmetor.m3g.Graphics3D g)
    {
        for (int count = m_taskQueue.size(), i = 0; i < count; i++)
        {
            STask task = m_taskQueue[i];
            RenderImpl(ref g, ref task, (int)task.type);
        }
        m_taskQueue.clear();
    }

    private void Cleanup()
    {
        m_pAuxWorld = null;
        for (int i = 0; i < (int)EGraphPrimitiveType.GRAPH_PRIM_COUNT; i++)
        {
            m_pAuxMesh[i] = null;
        }
    }

    /// <summary>
    /// Writes the task colour into all four material components, so the shape gets a flat colour
    /// whatever the lighting.
    /// </summary>
    private void SetColor(ref STask task)
    {
        m_pMaterial.setColor(com.zenmetor.m3g.Material.AMBIENT, (int)task.color);
        m_pMaterial.setColor(com.zenmetor.m3g.Material.EMISSIVE, (int)task.color);
        m_pMaterial.setColor(com.zenmetor.m3g.Material.SPECULAR, (int)task.color);
        m_pMaterial.setColor(com.zenmetor.m3g.Material.DIFFUSE, (int)task.color);
    }

    /// <summary>
    /// Elements 3, 7 and 11 are the translation column of the row-major 4x4 matrix. Writing them
    /// directly after rotate and scale places the scaled, rotated mesh at pos without changing its
    /// orientation.
    /// </summary>
    private void SetPositionToTransform(ref com.zenmetor.m3g.Transform pTran, ref STask task)
    {
        GlobalFunctions.ASSERT(pTran != null, "Pointer must be nonzero");
        float[] matrix = new float[16];
        pTran.get(matrix);
        matrix[3] = task.pos.x;
        matrix[7] = task.pos.y;
        matrix[11] = task.pos.z;
        pTran.set(matrix);
    }

    private void SetScaleToTransform(ref com.zenmetor.m3g.Transform pTran, ref STask task)
    {
        GlobalFunctions.ASSERT(pTran != null, "Pointer must be nonzero");
        pTran.postScale(task.scale.x, task.scale.y, task.scale.z);
    }

    private void SetRotToTransform(ref com.zenmetor.m3g.Transform pTran, ref STask task)
    {
        GlobalFunctions.ASSERT(pTran != null, "Pointer must be nonzero");
        pTran.postRotate(task.rot.w, task.rot.x, task.rot.y, task.rot.z);
    }

    private void RenderImpl(ref com.zenmetor.m3g.Graphics3D g, ref STask task, int primIndex)
    {
        GlobalFunctions.ASSERT(primIndex >= 0 || primIndex < (int)EGraphPrimitiveType.GRAPH_PRIM_COUNT, "Algorithm works wrong. Wrong index.");
        GlobalFunctions.ASSERT(m_pAuxMesh[primIndex] != null, "Mesh was not initialized");

        // The transform starts as identity. Rotate and then scale are post-multiplied, giving R·S,
        // so vertices are scaled along local axes before rotation. For a line this stretches local
        // Z by the length first, then turns it onto the direction.
        com.zenmetor.m3g.Transform transform = new com.zenmetor.m3g.Transform();
        SetRotToTransform(ref transform, ref task);
        SetScaleToTransform(ref transform, ref task);
        SetPositionToTransform(ref transform, ref task);
        SetColor(ref task);
        g.render(m_pAuxMesh[primIndex], transform);
        transform = null;
    }

    private static int MAX_TASKS = 5000;

    private com.zenmetor.m3g.World m_pAuxWorld = new com.zenmetor.m3g.World();
    private com.zenmetor.m3g.Mesh[] m_pAuxMesh = new com.zenmetor.m3g.Mesh[(int)EGraphPrimitiveType.GRAPH_PRIM_COUNT];
    private com.zenmetor.m3g.Material m_pMaterial = new com.zenmetor.m3g.Material();

    private CFixedVector<STask> m_taskQueue = new CFixedVector<STask>();
}
