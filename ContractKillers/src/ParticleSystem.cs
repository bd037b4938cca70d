/*
 * Manages groups of rain or snow particles, each group spawned inside a box and tied to a
 * coordinate-system group. InitParticles creates an area holding count particles. Update advances
 * live particles, re-initializes dead ones in place so the count stays constant, and drops an area
 * once its lifetime has passed. Draw renders only live particles. An area with a negative lifetime
 * stays until Free clears all areas.
 */
using com.zenmetor.m3g;
using com.zenmetor.shared;
using com.zenmetor.swerve;

public class ParticleSystem
{
    public enum particle_type_t
    {
        RAIN = 0,
        SNOW = 1,
    }

    private class ParticlesArea
    {
        /// <summary>
        /// The lifetime is in milliseconds. A negative value, such as the default of -1 passed
        /// through InitParticles, means the area never expires.
        /// </summary>
        public float m_liveTimeMS;
        public float m_curTimeMS;
        public vec3 min = default(vec3);
        public vec3 max = default(vec3);
        public CVector<ParticleBase> m_particles = new CVector<ParticleBase>();
        public Group m_coord_sys = new Group();
    }

    Group m_particles = new Group();
    CVector<ParticlesArea> m_particle_areas = new CVector<ParticlesArea>();

    public ParticleSystem()
    {
        // The group created by the field initializer is replaced by the loaded resource, which
        // GetParticlesSkins returns.
        m_particles = (Group)CSwerve.GetInstance().LoadM3GFile_fromRESID("BIN_PARTICLES");
    }

    public void Dispose()
    {
        Free();
    }

    public void Draw()
    {
        for (int i = 0; i < m_particle_areas.Size(); i++)
        {
            CVector<ParticleBase> particles = m_particle_areas.ElementAt(i).m_particles;
            for (int j = 0; j < particles.Size(); j++)
            {
                ParticleBase particle = particles.ElementAt(j);
                if (!particle.IsDead())
                    particle.Draw();
            }
        }
    }

    public void Update(float timeMS)
    {
        // Frame time is capped at 100 ms, so a 250 ms stall advances particles as if only 100 ms
        // had passed.
        if (timeMS > 100f)
            timeMS = 100f;

        for (int i = 0; i < m_particle_areas.Size(); i++)
        {
            ParticlesArea area = m_particle_areas.ElementAt(i);
            CVector<ParticleBase> particles = area.m_particles;
            // Time is added before the check, so an area with a 1000 ms lifetime is removed on the
            // frame where its total reaches 1000.
            area.m_curTimeMS += timeMS;

            if (area.m_liveTimeMS < 0f || area.m_curTimeMS < area.m_liveTimeMS)
            {
                for (int j = 0; j < particles.Size(); j++)
                {
                    ParticleBase particle = particles.ElementAt(j);
                    if (!particle.IsDead())
                        particle.Update(timeMS);
                    else
                        particle.Init(area.min, area.max, area.m_coord_sys, false);
                }
            }
            else
            {
                particles.Clear();
                m_particle_areas.RemoveElementAt(i);
                // Stepping i back keeps the area that shifted into this slot from being skipped.
                i--;
            }
        }
    }

    public void InitParticles(particle_type_t type, ref vec3 min, ref vec3 max, int count, Group coordSysDummy, int timeMS = -1)
    {
        ParticlesArea area = new ParticlesArea();
        area.min = min;
        area.max = max;
        area.m_liveTimeMS = timeMS;
        area.m_curTimeMS = 0f;
        area.m_coord_sys = coordSysDummy;

        for (int i = 0; i < count; i++)
        {
            ParticleBase particle = null;
            switch (type)
            {
                case particle_type_t.RAIN:
                    particle = new ParticleRain();
                    break;
                case particle_type_t.SNOW:
                    particle = new ParticleSnow();
                    break;
            }
            particle.Init(min, max, coordSysDummy, true);
            area.m_particles.AddElement(particle);
        }

        m_particle_areas.AddElement(area);
    }

    public void Free()
    {
        for (int i = 0; i < m_particle_areas.Size(); i++)
        {
            CVector<ParticleBase> particles = m_particle_areas.ElementAt(i).m_particles;
            for (int j = 0; j < particles.Size(); j++)
            {
                // Each particle is killed before its list is cleared. The loaded particles group
                // is left as it is.
                particles.ElementAt(j).Kill();
            }
            particles.Clear();
        }
        m_particle_areas.RemoveAllElements();
    }

    public Group GetParticlesSkins()
    {
        return m_particles;
    }
}
