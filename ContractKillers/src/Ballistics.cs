/// <summary>
/// Runs a fixed pool of projectiles: AddProjectile claims the next slot in a ring, sets position
/// and velocity, optionally turns the velocity by a random dispersion and calls OnActivate.
/// Simulate advances every active projectile in sub-steps of at most 0.05 with gravity and a
/// lifetime limit. It then casts one segment per projectile against the CCollision, from the
/// start-of-frame position to the new one. On a hit, OnCollision runs and the projectile bounces
/// using the restitution and friction factors. The active-index list is rebuilt at the start of
/// each Simulate and read through GetNumActiveProjectiles and GetActiveProjectile. The subclass
/// supplies OnActivate and OnCollision, which are called both when a projectile starts and when it
/// stops.
/// </summary>
public abstract class Ballistics
{
    public class Projectile
    {
        public vec3 m_WorldPos = new vec3();

        public vec3 m_WorldPrevPos = new vec3();

        public vec3 m_WorldVel = new vec3();

        public bool m_IsActive;

        public float m_Time;

        public object m_UserData;
    }

    public static vec3 g_gravity = new vec3(0, 0, 0);

    /// <summary>
    /// Pool size. Both arrays are allocated with this length and the ring index wraps at it.
    /// </summary>
    private int m_MaxProjectiles;

    /// <summary>
    /// Slot the next AddProjectile takes. It wraps to 0 and does not check whether that slot is
    /// still active.
    /// </summary>
    private int m_NextProjectile;

    /// <summary>
    /// Count of projectiles that were active when the last Simulate began. Projectiles added after
    /// that are not counted until the next Simulate.
    /// </summary>
    private int m_NumActiveProjectiles;

    /// <summary>
    /// Pool indices of the projectiles active at the start of the last Simulate. Only the first
    /// m_NumActiveProjectiles entries are meaningful.
    /// </summary>
    private int[] m_pActiveProjectiles;

    private Projectile[] m_pProjectiles;

    /// <summary>
    /// Age limit compared against each projectile's m_Time. A projectile whose time goes past it is
    /// deactivated during a sub-step.
    /// </summary>
    private float m_LifeTime;

    private vec3 m_WorldGravity = new vec3();

    private CCollision m_pCollision;

    /// <summary>
    /// Factor applied to the reversed normal part of the velocity on a bounce; it defaults to 0.5.
    /// </summary>
    private float m_BouncingRestitution;

    /// <summary>
    /// Factor applied to the tangential part of the velocity on a bounce; it defaults to 0.5.
    /// </summary>
    private float m_BouncingFriction;

    public abstract void OnActivate(Projectile pProjectile);

    public abstract void OnCollision(Projectile pProjectile, ref vec3 pWorldPos, ref vec3 pWorldNorm);

    /// <summary>
    /// Uses w = 1, so the transform's translation is applied to the point.
    /// </summary>
    internal static void TransformPoint(vec3 pIn, ref vec3 pOut, com.zenmetor.m3g.Transform t)
    {
        float[] array = new float[]
        {
            pIn.x,
            pIn.y,
            pIn.z,
            1f
        };
        t.transform(array);
        pOut.x = array[0];
        pOut.y = array[1];
        pOut.z = array[2];
    }

    internal static vec3 TransformPoint(ref vec3 @in, com.zenmetor.m3g.Transform t)
    {
        vec3 result = default(vec3);
        TransformPoint(@in, ref result, t);
        return result;
    }

    /// <summary>
    /// Uses w = 0, so only rotation and scale act on the direction and any translation is ignored.
    /// </summary>
    internal static void TransformVector(vec3 pIn, ref vec3 pOut, com.zenmetor.m3g.Transform t)
    {
        float[] array = new float[]
        {
            pIn.x,
            pIn.y,
            pIn.z,
            0f
        };
        t.transform(array);
        pOut.x = array[0];
        pOut.y = array[1];
        pOut.z = array[2];
    }

    public Ballistics(int maxProjectiles, float lifeTime, vec3 gravity, CCollision pCollision)
    {
        m_pCollision = pCollision;
        m_MaxProjectiles = maxProjectiles;
        m_NextProjectile = 0;
        m_NumActiveProjectiles = 0;
        m_pActiveProjectiles = new int[m_MaxProjectiles];
        m_pProjectiles = new Projectile[m_MaxProjectiles];
        m_LifeTime = lifeTime;
        m_WorldGravity = gravity;
        for (int i = 0; i < m_MaxProjectiles; i++)
        {
            m_pProjectiles[i] = new Projectile();
            m_pProjectiles[i].m_IsActive = false;
        }
        m_BouncingRestitution = 0.5f;
        m_BouncingFriction = 0.5f;
    }

    /// <summary>
    /// After this, the pool arrays are null, so any further call that indexes them throws
    /// NullReferenceException.
    /// </summary>
    public virtual void Dispose()
    {
        m_pActiveProjectiles = null;
        m_pProjectiles = null;
    }

    /// <summary>
    /// Sub-steps the whole dt, then does collision once per projectile over the full frame's
    /// movement. For example, dt = 0.12 runs steps of 0.05, 0.05 and 0.02.
    /// </summary>
    public virtual void Simulate(float dt)
    {
        float maxStep = 0.05f;
        float remaining = dt;
        m_NumActiveProjectiles = 0;
        for (int i = 0; i < m_MaxProjectiles; i++)
        {
            Projectile projectile = m_pProjectiles[i];
            if (projectile.m_IsActive)
            {
                m_pActiveProjectiles[m_NumActiveProjectiles] = i;
                m_NumActiveProjectiles++;
                // Captures the start-of-frame position. The collision test below uses the segment
                // from here to the position after all sub-steps.
                projectile.m_WorldPrevPos = projectile.m_WorldPos;
            }
        }
        while (remaining > 0f)
        {
            dt = ((maxStep < remaining) ? maxStep : remaining);
            remaining -= dt;
            for (int j = 0; j < m_NumActiveProjectiles; j++)
            {
                Projectile projectile = m_pProjectiles[m_pActiveProjectiles[j]];
                // Re-checked because a projectile can expire in an earlier sub-step of this same
                // frame.
                if (projectile.m_IsActive)
                {
                    projectile.m_Time += dt;
                    if (projectile.m_Time > m_LifeTime)
                    {
                        projectile.m_IsActive = false;
                        // OnActivate is called here with m_IsActive already false, so the subclass
                        // sees the deactivation through the same callback it gets on spawn.
                        OnActivate(projectile);
                    }
                    else
                    {
                        // Explicit Euler step: position moves with the old velocity before gravity
                        // updates the velocity.
                        projectile.m_WorldPos += projectile.m_WorldVel * dt;
                        projectile.m_WorldVel += m_WorldGravity * dt;
                    }
                }
            }
        }
        if (m_pCollision != null && m_NumActiveProjectiles != 0)
        {
            swvVector3D start = default(swvVector3D);
            swvVector3D delta = default(swvVector3D);
            for (int k = 0; k < m_NumActiveProjectiles; k++)
            {
                Projectile projectile = m_pProjectiles[m_pActiveProjectiles[k]];
                if (projectile.m_IsActive)
                {
                    delta.x = projectile.m_WorldPos.x - projectile.m_WorldPrevPos.x;
                    delta.y = projectile.m_WorldPos.y - projectile.m_WorldPrevPos.y;
                    delta.z = projectile.m_WorldPos.z - projectile.m_WorldPrevPos.z;
                    float length = MathLib.Sqrt(delta.x * delta.x + delta.y * delta.y + delta.z * delta.z);
                    if (length > 0f)
                    {
                        start.x = projectile.m_WorldPrevPos.x;
                        start.y = projectile.m_WorldPrevPos.y;
                        start.z = projectile.m_WorldPrevPos.z;
                        vec3 pOutPos = default(vec3);
                        vec3 pOutNorm = default(vec3);
                        CCollision.Triangle triangle = new CCollision.Triangle(3);
                        bool hit = m_pCollision.IntersectAny(new CCollision.Line(projectile.m_WorldPrevPos, projectile.m_WorldPos), ref pOutPos, ref pOutNorm, ref triangle);
                        vec3 hitOffset = pOutPos - projectile.m_WorldPrevPos;
                        // Fraction of the frame segment at which the hit lies. For example, a hit
                        // 2 units along a 4-unit segment gives 0.5.
                        float fraction = hitOffset.Len() / (projectile.m_WorldPrevPos - projectile.m_WorldPos).Len();
                        // Hits reported beyond the end of this frame's segment are discarded.
                        if (fraction > 1f)
                        {
                            hit = false;
                        }
                        if (hit)
                        {
                            vec3 offset = (projectile.m_WorldPos - projectile.m_WorldPrevPos) * fraction;
                            vec3 pWorldPos = projectile.m_WorldPrevPos + offset;
                            vec3 normal = pOutNorm;
                            // The callback may change the position and normal through ref, or
                            // clear m_IsActive to consume the projectile.
                            OnCollision(projectile, ref pWorldPos, ref normal);
                            if (!projectile.m_IsActive)
                            {
                                OnActivate(projectile);
                            }
							if (projectile.m_IsActive)
							{
                                // Splits velocity into a part along the normal and a tangential
                                // remainder. For example, a velocity of (0,-10,0) against the
                                // normal (0,1,0) gives refl (0,-10,0) and tangent 0; after the
                                // scaling below it becomes (0,5,0) at the default 0.5.
                                vec3 refl = normal * normal.Dot(projectile.m_WorldVel);
                                vec3 tangent = projectile.m_WorldVel - refl;

                                refl *= -m_BouncingRestitution;
                                tangent *= m_BouncingFriction;

                                projectile.m_WorldVel = refl + tangent;
								// Snaps the projectile to the hit point, so the next frame's
								// segment starts there.
								projectile.m_WorldPos = pWorldPos;
							}
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the pool slot index, not an index into the active list used by GetActiveProjectile.
    /// With a pool of 4, successive calls return 0, 1, 2, 3, 0 and overwrite the oldest slot.
    /// </summary>
    public int AddProjectile(vec3 pos, vec3 vel, float dispersion, object pUserData = null)
    {
        int nextProjectile = m_NextProjectile;
        Projectile projectile = m_pProjectiles[nextProjectile];
        m_NextProjectile++;
        m_NextProjectile = ((m_NextProjectile != m_MaxProjectiles) ? m_NextProjectile : 0);
        projectile.m_IsActive = true;
        projectile.m_Time = 0f;
        projectile.m_WorldPos = pos;
        // Setting the previous position equal to the new one makes the first collision segment
        // start at the spawn point.
        projectile.m_WorldPrevPos = projectile.m_WorldPos;
        projectile.m_WorldVel = vel;
        if (dispersion != 0f)
        {
            // Builds an orthonormal frame around the flight direction. The swizzled vector gives a
            // starting "up", which two cross products turn into perpendicular right and up axes.
            vec3 dir = projectile.m_WorldVel.Norm();
            vec3 up = new vec3(dir.y, dir.z, dir.x);
            vec3 right = up.Cross(dir);
            right = right.Norm();
            up = dir.Cross(right);
            up = up.Norm();
            Angles angles = new Angles(dir, up);
            Mat4x4 matrix = new Mat4x4(1f);
            matrix.SetAngles(angles);
            Quaternion rotation = default(Quaternion);
            matrix.ToQuaternion(ref rotation);
            // The random draw is centred on 10000 and scaled by 0.0001. For example, a draw of
            // 5000 gives 0.5 and a draw of 15000 gives -0.5.
            float randX = 0.0001f * (int)(10000u - com.zenmetor.shared.CRandGen.GetInstance().GetRand(20000));
            float randY = 0.0001f * (int)(10000u - com.zenmetor.shared.CRandGen.GetInstance().GetRand(20000));
            float angleX = randX * dispersion;
            float angleY = randY * dispersion;
            // Multiplying by π/360 converts degrees to radians and halves the result. For example,
            // dispersion 10 with rand 0.5 gives 5 × π/360 ≈ 0.0436.
            angleX = angleX * 3.1415925f / 360f;
            angleY = angleY * 3.1415925f / 360f;
            Quaternion q = new Quaternion(up.x, up.y, up.z, angleX);
            Quaternion q2 = new Quaternion(right.x, right.y, right.z, angleY);
            Quaternion q3 = q2.Mul(q);
            rotation = rotation.Mul(q3);
            rotation.ToAngles_ByBrilano(ref angles);
            // Only the direction changes; the original speed is kept by rescaling to the old
            // velocity length.
            projectile.m_WorldVel = angles.Forward().Norm() * projectile.m_WorldVel.Len();
        }
		projectile.m_UserData = pUserData;
        OnActivate(projectile);
        return nextProjectile;
    }

    public void SetCollision(CCollision pCollision)
    {
        m_pCollision = pCollision;
    }

    public void SetBouncing(float restitution, float friction)
    {
        m_BouncingRestitution = restitution;
        m_BouncingFriction = friction;
    }

    public CCollision GetCollision()
    {
        return m_pCollision;
    }

    public int GetMaxProjectiles()
    {
        return m_MaxProjectiles;
    }

    public Projectile[] GetProjectiles()
    {
        return m_pProjectiles;
    }

    public int GetNumActiveProjectiles()
    {
        return m_NumActiveProjectiles;
    }

    /// <summary>
    /// The valid range is 0 to GetNumActiveProjectiles() - 1, as of the last Simulate. The entry
    /// may have become inactive since then.
    /// </summary>
    public Projectile GetActiveProjectile(int projectileId)
    {
        return m_pProjectiles[m_pActiveProjectiles[projectileId]];
    }

    public float GetLifeTime()
    {
        return m_LifeTime;
    }
}
