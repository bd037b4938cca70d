/*
 * Five Ballistics subclasses simulate and draw projectile effects, while the Ballistics base runs
 * the motion, keeps the active list and carries one user-data object per projectile. Fragments and
 * SmokeTrail draw each projectile as a billboard by writing a 4x4 matrix into one of 16 particle
 * transform groups in a loaded effect scene. They render that scene whenever 16 slots are filled
 * and park unused slots 10000 units behind the camera. GrenadeLauncher owns a SmokeTrail, tests
 * grenades against living units, triggers blasts and lays smoke puffs at fixed spacing along each
 * path. UnitBodyBallistics stops projectiles on near-horizontal surfaces, and SwerveBallistics
 * moves scene groups along with their projectiles.
 */
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class Fragments : Ballistics
{
    // Members
    private World m_EffectWorld = new World();
    private Group m_EffectNode = new Group();
    // Particle transform groups
    private static uint NumFragmentParticles = 16;
    /// <summary>
    /// Slot k holds the scene group whose name is "Particle", then k+1 as two digits, then
    /// "Transform". The groups are looked up once in the constructor and reused by Paint3D for
    /// every batch.
    /// </summary>
    private Group[] m_ParticleTransform = new Group[NumFragmentParticles];
    private bool m_DrawSparks;
    private int m_SparkId;
    /// <summary>
    /// Ring buffer of launch positions, allocated only when sparks are drawn. Each entry is also
    /// handed to the base as that projectile's user data, and m_SparkId is the next slot to
    /// overwrite.
    /// </summary>
    private vec3[] m_pSparks;

        /// <summary>
        /// Gravity (0,0,-9.8) pulls along negative z, so z is up in this world.
        /// </summary>
        public Fragments(int maxProjectiles, float lifeTime, CCollision pCollision, bool drawSparks = false)
        : base(maxProjectiles, lifeTime, new vec3(0,0,-9.8f), pCollision)
    {
        m_DrawSparks = drawSparks;
        m_pSparks = null;
        m_SparkId = 0;

        if (m_DrawSparks == true)
        {
            m_pSparks = new vec3[maxProjectiles];
        }
        

        // Load effect world
        m_EffectWorld = (World)App.LoadObject3D("BIN_M3G_EFFECT_TRACER_SYSTEM");
        m_EffectNode = (Group)(m_EffectWorld.find(DGHelper.getSwerveID("RootNode")));

        for (uint i=1; i<=NumFragmentParticles; i++)
        {
            // i.ToString("00") zero-pads, so i = 1 gives "Particle01Transform" and i = 16 gives
            // "Particle16Transform".
            XString xName = XString.Format("Particle{0}Transform", i.ToString("00"));
            string sName = xName;
            m_ParticleTransform[i-1] = (Group)m_EffectNode.find(DGHelper.getSwerveID(sName));
        }
    }

    public override void Dispose()
    {
        if (null != m_pSparks)
        {
            m_pSparks = null;
        }

        base.Dispose();
    }

    public int AddProjectile(vec3 pos, vec3 vel, float dispersion)
    {
        if (m_DrawSparks)
        {
            // The slot index wraps at GetMaxProjectiles(); with 8 projectiles, the 9th call
            // overwrites slot 0.
            m_pSparks[m_SparkId] = pos;
            int index = base.AddProjectile(pos, vel, dispersion, m_pSparks[m_SparkId]);
            m_SparkId++;
            if (m_SparkId >= GetMaxProjectiles())
            {
                m_SparkId = 0;
            }

            return index;
        }
        else
        {
            return base.AddProjectile(pos, vel, dispersion, null);
        }
    }


    override public void OnActivate(Projectile pProjectile)
    {

    }

    override public void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm)
    {
    }

    public void Paint3D(ref Graphics3D g3d)
    {
        int numActiveProjectiles = GetNumActiveProjectiles();

        vec3 eyePos = App.DGH().getCSwerveGame().GetCurrentCameraPos();
        vec3 eyeDir = App.DGH().getCSwerveGame().GetDGCamera().GetViewDirection();
        vec3 right = App.DGH().getCSwerveGame().GetCurrentCameraRight();        

        // Width is multiplied by the trace length below, but height is not, so streaks stretch
        // with their trace while keeping a constant 25-unit thickness.
        float width = 100.0f;
        float height = 25.0f;

        vec3 trace = new vec3();
        vec3 worldPos = new vec3();
        vec3 bill = new vec3();
        vec3 up = new vec3();
        vec3 norm = new vec3();

        // Splat
        float[] splatData = new float[16] {
            1,0,0,0,
            0,1,0,0,
            0,0,1,0,
            0,0,0,1
         };

        com.zenmetor.m3g.Transform temp = new com.zenmetor.m3g.Transform();

        int count = 0;

        Transform trans = new com.zenmetor.m3g.Transform();
        trans.setIdentity();

        for (int i=0; i<numActiveProjectiles; i++)
        {
            Projectile proj = this.GetActiveProjectile(i);
            if (proj.m_IsActive == true)
            {
                // Calculate velocity
                trace = proj.m_WorldPos - (m_DrawSparks ? (vec3)proj.m_UserData : proj.m_WorldPrevPos);
                // The midpoint is measured back from the current position, so with sparks the
                // centre is the midpoint of the streak from the launch point.
                worldPos = proj.m_WorldPos - trace * 0.5f;
                
                vec3 toCam = new vec3();
                toCam = worldPos - eyePos;
                // norm points from the eye to the streak's centre, bill runs along the streak, and
                // up is perpendicular to both. The quad therefore lies along the motion while
                // facing the camera.
                norm = toCam.Norm();

                bill = trace.Norm();
                up = (bill.Cross(norm)).Norm();

                // For a trace of length 0.2, bill and norm scale by 100 * 0.2 = 20 while up stays
                // 25.
                norm = norm*width*trace.Len();
                up = up*height;
                bill = bill*width*trace.Len();

                // The three scaled axes fill the first three columns of the row-major matrix and
                // worldPos the fourth, so elements 3, 7 and 11 hold the translation.
                splatData[0] = bill.x;
                splatData[1] = up.x;
                splatData[2] = norm.x;
                splatData[3] = worldPos.x;
                splatData[4] = bill.y;
                splatData[5] = up.y;
                splatData[6] = norm.y;
                splatData[7] = worldPos.y;
                splatData[8] = bill.z;
                splatData[9] = up.z;
                splatData[10] = norm.z;
                splatData[11] = worldPos.z;

                temp.set(splatData);
                m_ParticleTransform[count].setTransform(temp);

                count++;
                // After 16 matrices the node is rendered and slots restart at 0. With 37 active
                // fragments, renders happen at the 16th and 32nd, leaving 5 for the tail below.
                if (count == NumFragmentParticles)
                {
                    g3d.render(m_EffectNode, trans);
                    count = 0;
                }
            }
        }

        if (count > 0)
        {
            // In that example, unused slots 5 to 15 keep the last fragment's axes but are moved
            // 10000 units behind the eye along the view direction before the final render.
            vec3 offset = eyePos - eyeDir*10000;

            splatData[3] = offset.x;
            splatData[7] = offset.y;
            splatData[11] = offset.z;

            temp.set(splatData);

            for (int i = count; i < NumFragmentParticles; ++i)
            {
                m_ParticleTransform[i].setTransform(temp);
            }

            g3d.render(m_EffectNode, trans);            
        }
    }
}

public class SmokeTrail : Ballistics
{
    // Members
    World m_EffectWorld;
    Group m_EffectNode;
    // Particle transform groups
    private static uint NumParticles = 16;
    Group[] m_ParticleTransform = new Group[NumParticles];
    private com.zenmetor.m3g.Transform m_Temp1;
    private com.zenmetor.m3g.Transform m_Temp2;

    /// <summary>
    /// Per-particle angle in degrees and its rate per unit of dt, passed through the base as user
    /// data and advanced in Simulate.
    /// </summary>
    class UserData
    {
        public float m_Rotation;
        public float m_AngularVelocity;
    };

    private int m_NextUserDataID;
    private UserData[] m_pParticleUserData;

    /// <summary>
    /// Passes zero gravity to the base.
    /// </summary>
    public SmokeTrail(int maxProjectiles, float lifeTime, CCollision pCollision)
        : base(maxProjectiles, lifeTime, new vec3(0, 0, 0), pCollision)
    {
        // Load effect world
        m_EffectWorld = (World)App.LoadObject3D("BIN_M3G_EFFECT_SMOKE_SYSTEM");
        m_EffectNode = (Group)(m_EffectWorld.find(DGHelper.getSwerveID("RootNode")));

        for (uint i = 1; i <= NumParticles; i++)
        {
            XString xName = XString.Format("Particle{0}Transform", i.ToString("00"));
            string sName = xName;
            m_ParticleTransform[i - 1] = (Group)m_EffectNode.find(DGHelper.getSwerveID(sName));
        }

        m_NextUserDataID = 0;
        m_pParticleUserData = new UserData[maxProjectiles];
        m_Temp1 = new com.zenmetor.m3g.Transform();
        m_Temp2 = new com.zenmetor.m3g.Transform();
    }

    public override void Dispose()
    {
        m_pParticleUserData = null;

        base.Dispose();
    }

    public int AddProjectile(vec3 pos, vec3 vel, float dispersion)
    {
        // Create new smoke particle user data for each particle
        m_pParticleUserData[m_NextUserDataID] = new UserData();
        // The start angle is GetRand(720) - 360 and the rate is GetRand(180) - 90, which centres
        // both ranges on zero.
        m_pParticleUserData[m_NextUserDataID].m_Rotation = (float)CRandGen.GetInstance().GetRand(720) - 360.0f;
        m_pParticleUserData[m_NextUserDataID].m_AngularVelocity = (float)CRandGen.GetInstance().GetRand(180) - 90.0f;

        // The two folds keep the angle within [-180, 180]: -300 becomes 60, and 290 becomes 360 -
        // 290 = 70.
        m_pParticleUserData[m_NextUserDataID].m_Rotation = m_pParticleUserData[m_NextUserDataID].m_Rotation < -180.0f ? 360.0f + m_pParticleUserData[m_NextUserDataID].m_Rotation : m_pParticleUserData[m_NextUserDataID].m_Rotation;
        m_pParticleUserData[m_NextUserDataID].m_Rotation = m_pParticleUserData[m_NextUserDataID].m_Rotation > 180.0f ? 360.0f - m_pParticleUserData[m_NextUserDataID].m_Rotation : m_pParticleUserData[m_NextUserDataID].m_Rotation;

        int index = base.AddProjectile(pos, vel, dispersion, m_pParticleUserData[m_NextUserDataID]);

        m_NextUserDataID++;
        
        // Wraps the slot index at GetMaxProjectiles(); each call stores a fresh UserData in its
        // slot.
        if (m_NextUserDataID == GetMaxProjectiles())
        {
            m_NextUserDataID = 0;
        }

        return index;
    }

    override public void OnActivate(Projectile pProjectile)
    {
        
    }

    override public void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm)
    {

    }

    public override void Simulate(float dt)
    {
        base.Simulate(dt);

        int numActiveProjectiles = this.GetNumActiveProjectiles();
        for (int i=0; i<numActiveProjectiles; i++)
        {
            Projectile proj = this.GetActiveProjectile(i);
            UserData userData = (UserData)proj.m_UserData;
            // Advances the angle by rate * dt, then applies the same two folds as AddProjectile.
            // Every active entry is cast to UserData, so each must have been added through this
            // class's AddProjectile.
            userData.m_Rotation += userData.m_AngularVelocity * dt;
            userData.m_Rotation = userData.m_Rotation < -180.0f ? 360.0f + userData.m_Rotation : userData.m_Rotation;
            userData.m_Rotation = userData.m_Rotation > 180.0f ? 360.0f - userData.m_Rotation : userData.m_Rotation;
        }
    }

    public void Paint3D(ref Graphics3D g3d)
    {
        int numActiveProjectiles = GetNumActiveProjectiles();

        vec3 eyePos = App.DGH().getCSwerveGame().GetCurrentCameraPos();
        vec3 eyeDir = App.DGH().getCSwerveGame().GetDGCamera().GetViewDirection();

        float width = 100.0f;
        float height = 100.0f;

        float colourGradientPower = 0.5f;

        float fade;
        vec3 trace = new vec3();
        vec3 worldPos = new vec3();
        vec3 bill = new vec3();
        vec3 up = new vec3();
        vec3 norm = new vec3();

        // Splat
        float[] splatData = new float[16] {
            1,0,0,0,
            0,1,0,0,
            0,0,1,0,
            0,0,0,1
         };

        int count = 0;

        com.zenmetor.m3g.Transform trans = new com.zenmetor.m3g.Transform();
        trans.setIdentity();

        for (int i = 0; i < numActiveProjectiles; i++)
        {
            Projectile proj = this.GetActiveProjectile(i);
            if (proj.m_IsActive == true)
            {
                UserData pUserData = (UserData)(proj.m_UserData);

                // Calculate fade
                fade = proj.m_Time / GetLifeTime();
                // Fade is time over lifetime, clamped to 1, then square-rooted by the 0.5 power.
                // With lifetime 0.5 and time 0.125, 0.25 becomes 0.5 and the puff axes scale to 50
                // units, so puffs grow fast early.
                fade = fade > 1.0f ? 1.0f : fade;
                fade = MathLib.Pow(fade, colourGradientPower);
                // The 0.01 floor keeps a just-spawned puff at 1 unit instead of collapsing its
                // axes to zero.
                fade = fade < 0.01f ? 0.01f : fade;

                // Calculate velocity
                trace = proj.m_WorldPos - proj.m_WorldPrevPos;
                worldPos = proj.m_WorldPrevPos + trace * 0.5f;
                
                vec3 toCam = new vec3();
                toCam = worldPos - eyePos;

                // World up serves as the billboard axis, so up = bill × norm is horizontal and
                // perpendicular to the view line.
                bill = new vec3(0, 0, 1);

                norm = toCam.Norm();

                up = bill.Cross(norm).Norm();

                norm = norm * fade * width;
                up = up * fade * height;
                bill = bill * fade * width;

                splatData[0] = bill.x;
                splatData[1] = up.x;
                splatData[2] = norm.x;
                splatData[3] = 0.0f;
                splatData[4] = bill.y;
                splatData[5] = up.y;
                splatData[6] = norm.y;
                splatData[7] = 0.0f;
                splatData[8] = bill.z;
                splatData[9] = up.z;
                splatData[10] = norm.z;
                splatData[11] = 0.0f;
                // m_Temp1 holds scale and orientation with zero translation. Rotation about the
                // view line and then translation are pre-multiplied onto it, giving T · R · S.
                m_Temp1.set(splatData);

                // Rotation
                m_Temp2.setIdentity();
                // M3G rotation angles are in degrees, matching the ±180 range of m_Rotation.
                m_Temp2.postRotate(pUserData.m_Rotation, norm.x, norm.y, norm.z);
                m_Temp2.postMultiply(m_Temp1);
                m_Temp1.set(m_Temp2);

                // Translation
                m_Temp2.setIdentity();
                m_Temp2.postTranslate(worldPos.x, worldPos.y, worldPos.z);
                m_Temp2.postMultiply(m_Temp1);

                // Set transform
                m_ParticleTransform[count].setTransform(m_Temp2);

                // Set alpha
                m_ParticleTransform[count].setAlphaFactor(1.0f - proj.m_Time / GetLifeTime());

                count++;

                // The alpha factor set just above runs from 1 at spawn to 0 at the end of life,
                // for example 0.75 at a quarter of the lifetime. Batching then works as in
                // Fragments.
                if (count == NumParticles)
                {
                    g3d.render(m_EffectNode, trans);
                    count = 0;
                }
            }
        }

        if (count > 0)
        {
            // Leftover slots reuse the last puff's unrotated axes with the translation moved
            // behind the camera. Their alpha factors are not set here, so they keep whatever
            // earlier batches set.
            vec3 offset = eyePos - eyeDir * 10000;

            splatData[3] = offset.x;
            splatData[7] = offset.y;
            splatData[11] = offset.z;

            m_Temp1.set(splatData);

            for (int i = count; i < NumParticles; ++i)
            {
                m_ParticleTransform[i].setTransform(m_Temp1);
            }

            g3d.render(m_EffectNode, trans);            
        }

    }
}

public class GrenadeLauncher : Ballistics
{
    /// <summary>
    /// Per-grenade record: the weapon handed to the blast, the distance travelled since the last
    /// smoke puff, and a running length.
    /// </summary>
    class UserData
    {
        public CDH_Weapon m_weapon;
        public float m_TotalLength;
        public float m_TrailLength;
    }

    // Members
    World m_Reference;

    // Smoke trail
    SmokeTrail m_pSmokeTrail;

    public static int MaxGrenades = 32;
    private int m_NextUserDataID;
    private UserData[] m_UserData;

    private CVector<CUnit> m_units;

    public GrenadeLauncher(CCollision pCollision, CVector<CUnit> units, string pResourceName)
        :base(MaxGrenades, 10.0f, g_gravity, pCollision)
    {
        m_units = units;

        // Reference 3D object
        m_Reference = (World)App.LoadObject3D(pResourceName);

        // Smoke pool of 128 puffs, each living 0.5, with no collision object.
        m_pSmokeTrail = new SmokeTrail(128, 0.5f, null);

        m_NextUserDataID = 0;
        m_UserData = new UserData[MaxGrenades];
    }

    public override void Dispose()
    {
        m_pSmokeTrail = null;
        m_UserData = null;

        base.Dispose();
    }

    override public void OnActivate(Projectile pProjectile)
    {

    }

    override public void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm) 
    {
        
        // Deactivates the grenade and raises the blast at the hit point with the launching weapon.
        // It then moves the ref position 0.1 along the normal, which the caller sees.
        pProjectile.m_IsActive = false;
        App.DGH().getCSwerveGame().BlastGrenade(pWorldPos, pWorldNorm, ((UserData)pProjectile.m_UserData).m_weapon);
        pWorldPos = pWorldPos + pWorldNorm*0.1f;
    }

    public int AddProjectile(vec3 pos, vec3 vel, float dispersion, CDH_Weapon weapon)
    {
        // Create new user data for each particle
        m_UserData[m_NextUserDataID] = new UserData();
        m_UserData[m_NextUserDataID].m_weapon = weapon;
        m_UserData[m_NextUserDataID].m_TrailLength = 0.0f;
        m_UserData[m_NextUserDataID].m_TotalLength = 0.0f;

        int index = base.AddProjectile(pos, vel, dispersion, m_UserData[m_NextUserDataID]);

        m_NextUserDataID++;
        
        if (GetMaxProjectiles() == m_NextUserDataID)
        {
            m_NextUserDataID = 0;
        }

        return index;
    }

    override public void Simulate(float dt)
    {
        base.Simulate(dt);

        // The owned smoke trail is stepped with the same dt as the grenades.
        m_pSmokeTrail.Simulate(dt);

        float trailLength = 0.25f;
        float trailSpeed = 0.25f;
        float trailDispersion = 0.0f;

        vec3 norm = new vec3(0,1,0);

        int numActiveProjectiles = this.GetNumActiveProjectiles();
        for (int i=0; i<numActiveProjectiles; i++)
        {
            Projectile proj = GetActiveProjectile(i);
            if (proj.m_IsActive == true)
            {
                for (int j = 0; j < m_units.Size(); j++)
                {
                    CUnit unit = m_units.ElementAt(j);
                    
                    if (unit.IsDead())
                        continue;

                    CUnitBody body = unit.GetBody();
                    vec3 bodyPos = body.GetWorldPosition();
                    float bodyHeight = body.GetHeight();
                    float dim = 0.4f;

                    // The box is 0.8 wide in x and y around the body position and rises from its z
                    // by GetHeight().
                    CCollision.AABB bbox = new CCollision.AABB(new vec3(bodyPos.x - dim, bodyPos.y - dim, bodyPos.z), new vec3(bodyPos.x + dim, bodyPos.y + dim, bodyPos.z + bodyHeight));
                    
                    vec3 intersection = new vec3();
                    
                    // The hit counts only within this step's length from the previous position. It
                    // is reported with a fixed normal of (0,1,0).
                    if (CCollision.Intersect(new CCollision.Line(proj.m_WorldPrevPos, proj.m_WorldPos), bbox, ref intersection))
                    {
                        vec3 dist = intersection - proj.m_WorldPrevPos;

                        if (dist.Len() <= (proj.m_WorldPos - proj.m_WorldPrevPos).Len())
                        {
                            OnCollision(proj, ref intersection, ref norm);

                            // Stops at the first unit that deactivates the grenade, so one grenade
                            // blasts only once.
                            if (!proj.m_IsActive)
                            {
                                break;
                            }
                        }
                    }    
                }

                if (proj.m_IsActive)
                {

                    UserData userData = (UserData)proj.m_UserData;

                    vec3 pos = proj.m_WorldPrevPos;

                    vec3 delta = proj.m_WorldPos - proj.m_WorldPrevPos;
                    vec3 dir = delta.Norm();
                    float dist = (proj.m_WorldPos - proj.m_WorldPrevPos).Len();

                    // Puffs are placed every trailLength (0.25) along the path, with the leftover
                    // carried between steps. With 0.1 carried and a 0.7 step, puffs land 0.15,
                    // 0.40 and 0.65 past the previous position, and 0.05 carries over.
                    if (dist + userData.m_TrailLength < trailLength)
                    {
                        userData.m_TrailLength += dist;
                    }
                    else
                    {
                        float scale = trailLength - userData.m_TrailLength;
                        pos += dir * scale;
                        // Each puff drifts backwards along the flight direction at speed 0.25,
                        // with no dispersion.
                        m_pSmokeTrail.AddProjectile(pos, dir * -trailSpeed, trailDispersion);

                        dist -= scale;
                        userData.m_TrailLength = 0.0f;

                        while (dist > trailLength)
                        {
                            pos += dir * trailLength;
                            m_pSmokeTrail.AddProjectile(pos, dir * -trailSpeed, trailDispersion);
                            dist -= trailLength;
                        }

                        userData.m_TrailLength = dist;
                    }

                    // Adds dist as it stands after the branch: the whole step when no puff was
                    // made, otherwise the carried remainder.
                    userData.m_TotalLength += dist;
                }
            }
        }
    }

    public void Paint3D(ref Graphics3D g3d)
    {
        int numActiveProjectiles = this.GetNumActiveProjectiles();

        com.zenmetor.m3g.Transform transform = new com.zenmetor.m3g.Transform();

        for (int i = 0; i < numActiveProjectiles; i++)
        {
            // Walks the active list from last to first, drawing the reference scene at each
            // grenade's position with no rotation. The smoke is drawn after all grenades.
            Projectile proj = GetActiveProjectile(numActiveProjectiles - i - 1);
            if (proj.m_IsActive == true)
            {
                transform.setIdentity();
                transform.postTranslate(proj.m_WorldPos.x, proj.m_WorldPos.y, proj.m_WorldPos.z);
                g3d.render(m_Reference, transform);
            }
        }

        m_pSmokeTrail.Paint3D(ref g3d);
    }
}

public class UnitBodyBallistics : Ballistics
{
    // Members
    private CAuxRender m_pAuxRender;

    public UnitBodyBallistics(CCollision pCollision, CAuxRender pAuxRender)
        : base(16, 10.0f, new vec3(0, 0, -9.8f), pCollision)
    {
        m_pAuxRender = pAuxRender;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    override public void OnActivate(Projectile pProjectile)
    {

    }

    override public void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm) 
    {
        vec3 up = new vec3(0,0,1);
        // The projectile stays active only when the normal is more than about 45 degrees from
        // vertical (|cos| < 0.707). Hitting a wall keeps it moving, while a floor or ceiling stops
        // it.
        pProjectile.m_IsActive = (MathLib.Abs(up.Dot(pWorldNorm)) < 0.707f) ? true : false;
    }

    public void Paint3D(ref Graphics3D g3d)
    {
    }
}

public class SwerveBallistics : Ballistics
{
    public SwerveBallistics(int maxProjectiles, float lifeTime, CCollision pCollision)
        : base(maxProjectiles, lifeTime, new vec3(0, 0, -9.8f), pCollision)
    {
    }
    
    public override void Dispose()
    {
        for (int i = 0; i < GetMaxProjectiles(); i++)
        {
            Projectile pProjectile = GetProjectiles()[i];
            if (pProjectile.m_IsActive)
            {
                Group pGroup = (Group)(pProjectile.m_UserData);
            }
        }

      base.Dispose();
    }

    public int AddProjectile(Group group, vec3 pos, vec3 vel, float dispersion)
    {
        Group pGroup = group;
        // The group becomes the projectile's user data; PostSimulate moves it and OnActivate
        // detaches it.
        return base.AddProjectile(pos, vel, dispersion, pGroup);
    }

    /// <summary>
    /// Applies each projectile's displacement from its previous to its current position as a
    /// relative translate. The group must therefore start at the launch position, and this must run
    /// once per Simulate step; a second call before the next step moves it twice.
    /// </summary>
    public void PostSimulate()
    {
        int numActiveProjectiles = GetNumActiveProjectiles();
        for (int i=0; i<numActiveProjectiles; i++)
        {
            Projectile proj = GetActiveProjectile(i);
            if (proj.m_IsActive)
            {
                Group group = (Group)(proj.m_UserData);
                group.translate(proj.m_WorldPos.x - proj.m_WorldPrevPos.x, proj.m_WorldPos.y - proj.m_WorldPrevPos.y, proj.m_WorldPos.z - proj.m_WorldPrevPos.z);
            }
        }
    }

    override public void OnActivate(Projectile pProjectile)
    {
        // On deactivation, the group is removed from its parent, which must be a Group, and the
        // user data is cleared.
        if (!pProjectile.m_IsActive)
        {
            Group group = (Group)(pProjectile.m_UserData);
            Group parent = (Group)(group.getParent());
            parent.removeChild(group);
            group = null;
            pProjectile.m_UserData = null;
        }
    }

    override public void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm)
    {

    }
}
