/*
 * A scene object that explodes once after it takes damage. The XML node supplies damage, radius,
 * hit points, names and the model resource. The model is loaded with picking disabled except on
 * one named dummy group, and a "barrel_blast" animation controller is prepared. ReceivedDamage
 * arms a countdown. Tick counts it down by frame time, starts the explosion at zero, and marks the
 * object destroyed once the animation completes, optionally detaching the model. Bind attaches the
 * model to the world transform group. SetToPos places the model and caches the world position that
 * GetWorldPosition returns.
 */
using DorreVan;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class CExplosiveObject : IGameObject
{
    public CExplosiveObject(XDictionary node)
    {
        m_explosionStartTime = 0;
        m_pAnimation = null;
        m_destroyDelayTimerMS = 0;
        m_bDoesDeleteAfterExplosion = false;
        m_bExplosionStarted = false;
        m_bShouldBeDestroyed = false;
        m_bDestroed = false;

        m_damage = CXmlHelper.GetAttributeValue(node, "damage").ToInt();
        m_damageRadius = CXmlHelper.GetAttributeValue(node, "damage_radius").ToInt();
        m_hitPoints = CXmlHelper.GetAttributeValue(node, "hp").ToInt();
        m_name = CXmlHelper.GetAttributeValue(node, "name");
        m_pickableDummy = CXmlHelper.GetAttributeValue(node, "pickable_dummy_name");
        m_bDoesDeleteAfterExplosion = CXmlHelper.GetAttributeValue(node, "delete_after_exposion").ToBool();
        

        m_resourceID = CXmlHelper.GetAttributeValue(node, "modelRes");
        XString dummyName = CXmlHelper.GetAttributeValue(node, "dummy_name");

        // Loading here gives m_model and m_pAnimation values before Bind, SetToPos or Tick run;
        // Tick calls animate without a null check.
        LoadModel(m_resourceID.ToChar(), dummyName);
    }

    /// <summary>
    /// Releases the visual object by the same resource id that LoadModel created it with.
    /// </summary>
    public override void Dispose()
    {
        m_model = null;
        App.VisualObjectManager().Release(m_resourceID.ToChar());
        m_pAnimation = null;
    }

    public override void SetToPos(Group group)
    {
        if (!GlobalFunctions.CHECK(group != null, "Invalid Group pointer"))
        {
            return;
        }

        Transform tr = new Transform();
        // The group's transform relative to the world is applied to the model.
        group.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld, tr);

        m_model.setTransform(tr);

        float[] matrix = new float[16];
        tr.get(matrix);
        // Transform.get fills a row-major 4x4 matrix, so elements 3, 7 and 11 hold the x, y and z
        // translation.
        m_cachedPos.x = matrix[3];
        m_cachedPos.y = matrix[7];
        m_cachedPos.z = matrix[11];
    }

    public override void Bind()
    {
        Group targetsGroup = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("worldTransform"));
        GlobalFunctions.ASSERT(targetsGroup != null, "Can't find the wordlTransform");
        targetsGroup.addChild(m_model);
    }

    public void Unbind()
    {
        Group targetsGroup = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("worldTransform"));
        GlobalFunctions.ASSERT(targetsGroup != null, "Can't find the wordlTransform");
        targetsGroup.removeChild(m_model);
    }

    public override bool CanBeHandled()
    {
        return !m_bDestroed;
    }

    /// <summary>
    /// The damage amount is ignored, and any hit arms the countdown. A second hit before the
    /// explosion restarts the delay. Hits after the explosion starts have no effect, because Tick
    /// skips the countdown once m_bExplosionStarted is set.
    /// </summary>
    public override void ReceivedDamage(int damage, int delayTimeMS)
    {
        m_bShouldBeDestroyed = true;
        m_destroyDelayTimerMS = delayTimeMS;
    }

    public override XString GetName()
    {
        return m_name;
    }

    public override vec3 GetWorldPosition()
    {
        return m_cachedPos;
    }

    public int GetDamageRadius()
    {
        return m_damageRadius;
    }

    public int GetDamage()
    {
        return m_damage;
    }

    public override bool Pick(float x, float y, float obstacleDistance, Camera camera)
    {
        // Pointer coordinates become screen fractions for the M3G pick; for example, x = 240 on a
        // 480-wide screen gives 0.5. A scope of -1 matches every scope bit.
        float xNorm = x / App.DGH().GetScreenWidth();
        float yNorm = y / App.DGH().GetScreenHeight();

        RayIntersection intersection = new RayIntersection();
        if (m_pickableModel != null && m_pickableModel.pick(-1, xNorm, yNorm, camera, intersection))
        {
            float distance = intersection.getDistance();

            // Only a hit nearer than obstacleDistance counts, so a barrel behind a closer obstacle
            // is not picked.
            if (distance < obstacleDistance)
            {
                return true;
            }
        }

        return false;
    }

    public override void Tick(int timeMS)
    {
        // The animation follows scene time, while the countdown uses the frame delta. For example,
        // a delay of 300 with 100 ms frames explodes on the third tick.
        int ticks = App.DGH().getCSwerveGame().GetSceneTimeMS();

        m_pAnimation.animate(ticks);
        if (m_bShouldBeDestroyed && !m_bExplosionStarted)
        {
            m_destroyDelayTimerMS -= timeMS;
            if (m_destroyDelayTimerMS <= 0)
            {
                Explode();
            }
        }

        if (m_bExplosionStarted)
        {
            // Once the blast animation finishes, CanBeHandled returns false.
            if (m_pAnimation.isAnimationComplete(ticks))
            {
                m_bDestroed = true;
                if (m_bDoesDeleteAfterExplosion)
                {
                    Unbind();
                }
            }
        }
    }

    private void LoadModel(string resID, XString dummy_name)
    {
        m_model = App.VisualObjectManager().Create(resID, dummy_name.ToChar());
        // Only the dummy group named by pickable_dummy_name is pickable. If no such group is
        // found, m_pickableModel is null and Pick returns false.
        m_model.setPickingEnable(false);

        m_pickableModel = (Group)m_model.find(SwerveHelper.Id(m_pickableDummy.ToChar()));

        if (m_pickableModel != null)
        {
            m_pickableModel.setPickingEnable(true);
        }

        m_pAnimation = new CDH_Animation(m_model);

        // This is controller index 0, which Explode selects.
        m_pAnimation.addController("barrel_blast");
    }

    private void Explode()
    {
        if (!GlobalFunctions.CHECK(m_pAnimation != null, "Invalid animation pointer"))
        {
            return;
        }

        // Makes sure the sound, game notification and shot registration happen once.
        if (m_bExplosionStarted)
        {
            return;
        }

        int ticks = App.DGH().getCSwerveGame().GetSceneTimeMS();
        m_pAnimation.setCurrentController(ticks, 0, false);
        m_bExplosionStarted = true;

        App.SoundManager().PlaySound("IDM_BARREL_EXPLOSION", false, false);

        App.DGH().getCSwerveGame().OnExplosionOccured(this);

        App.DGH().getCSwerveGame().SetPeaceTimeEnable(false);
        App.DGH().getCSwerveGame().RegisterAtLeastOneShot();
    }

    /// <summary>
    /// Holds the translation from the last SetToPos call.
    /// </summary>
    vec3 m_cachedPos = new vec3();

    Group m_pickableModel = new Group();
    Group m_model = new Group();
    XString m_name = new XString();
    XString m_pickableDummy = new XString();
    XString m_resourceID = new XString();

    int m_hitPoints;
    int m_damage;
    int m_damageRadius;
    uint m_explosionStartTime;
    int m_destroyDelayTimerMS;

    bool m_bDoesDeleteAfterExplosion;

    bool m_bExplosionStarted;
    bool m_bShouldBeDestroyed;
    bool m_bDestroed;
    CDH_Animation m_pAnimation;

    Group m_parent = new Group();
}
