/*
 * A falling snow particle. Each instance duplicates the snowflake node from the particle system's
 * skin group, uses the copy as its skin, and sets speeds (0,0,2) and (0,0,5). On every init the
 * flake is scaled uniformly from its xy position relative to max.
 */
using com.zenmetor.m3g;
using com.zenmetor;

    public class ParticleSnow : ParticleFallable
    {
        Node m_body;

        public ParticleSnow()
        {
            Group originalSkin = App.DGH().getCSwerveGame().GetParticleSystem().GetParticlesSkins();
            m_body = (Node)originalSkin.find(DGHelper.getSwerveID("snowflakeTransform")).duplicate();
            SetSkin(m_body);

            SetSpeeds(new vec3(0f, 0f, 2f), new vec3(0f, 0f, 5f));
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void InitImpl(vec3 min, vec3 max, com.zenmetor.m3g.Group coordSysDummy, bool firstInit = false)
        {
            base.InitImpl(min, max, coordSysDummy, firstInit);
            vec3 _pos = new vec3(m_pos.x, m_pos.y, 0f);
            vec3 _max = new vec3(max.x , max.y, 0);
            // Twice the xy distance from the origin over the xy length of max, plus 2. Position
            // (3,4) with max (10,0) gives 5*2/10 + 2 = 3.
            float size = ((_pos.Len() * 2) / (_max.Len()))+2; // resize it relative to move flight ground to sky(aka max-pos)
            swvVector3D newScale = new swvVector3D(size, size, size);
            m_body.setScale(newScale.x, newScale.y, newScale.z);
        }


    }
