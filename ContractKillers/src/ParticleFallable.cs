/*
 * A particle that falls through a box. Init attaches the skin node to the given group, picks a
 * random x/y inside the box and a z that is either random or at the top, and picks a random speed
 * between the limits set by SetSpeeds, negating z so it falls downward. It then scales the node by
 * its xy distance. Update moves it by speed times elapsed seconds and kills it once z leaves
 * [min.z, max.z]. A subclass must call SetSkin and SetSpeeds before Init.
 */
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class ParticleFallable : ParticleBase
{
	private Node m_body;
	protected swvVector3D m_pos = new swvVector3D();
	protected swvVector3D m_speed = new swvVector3D();

	private vec3 m_min = new vec3();
	private vec3 m_max = new vec3();
	private vec3 m_minSpeed = new vec3();
	private vec3 m_maxSpeed = new vec3();


	private Group m_cs = new Group();


	public ParticleFallable() : base()
	{
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	protected void SetSpeeds( vec3 minSpeed, vec3 maxSpeed )
	{
		m_minSpeed = new vec3( minSpeed );
		m_maxSpeed = new vec3( maxSpeed );
	}

	protected void SetSkin( Node skin )
	{
		m_body = skin;
	}

	public override void InitImpl( vec3 min, vec3 max,
		Group coordSysDummy, bool firstInit = false )
	{
		m_cs = coordSysDummy;
		m_cs.addChild( m_body );

		CRandGen rnd = CRandGen.GetInstance();

		m_min = min;
		m_max = max;

		// The x/y offsets are whole numbers because the range is cast to uint. Z and the speeds
		// are scaled by 100 and divided back, so a span of 1.5 is passed as 150 and yields steps
		// of 0.01.
		m_pos.x = rnd.GetRandRange( 0, (uint)(m_max.x - m_min.x) ) + m_min.x;
		m_pos.y = rnd.GetRandRange( 0, (uint)(m_max.y - m_min.y) ) + m_min.y;

		if( firstInit )
		{
			m_pos.z = rnd.GetRandRange( 0, (uint)(( m_max.z - m_min.z ) * 100) ) / 100.0f + m_min.z;
		}
		else
		{
			m_pos.z = m_max.z;
		}

		m_speed.x = rnd.GetRandRange( 0, (uint)(( m_maxSpeed.x - m_minSpeed.x ) * 100) ) / 100.0f + m_minSpeed.x;
		m_speed.y = rnd.GetRandRange( 0, (uint)(( m_maxSpeed.y - m_minSpeed.y ) * 100) ) / 100.0f + m_minSpeed.y;
		m_speed.z = -( rnd.GetRandRange( 0, (uint)(( m_maxSpeed.z - m_minSpeed.z ) * 100) ) / 100.0f + m_minSpeed.z );

		vec3 mmin = new vec3( m_pos.x, m_pos.y, 0 );
		vec3 mmax = new vec3( max.x, max.y, 0 );

		// The scale is 3 plus 3 times the ratio of the particle's xy distance to the max corner's.
		// At xy (0,0) it is 3, and at the max corner it is 6.
		float d = ( mmin.Len() ) * 3.0f / mmax.Len() + 3.0f;
		swvVector3D newScale = new swvVector3D( d, d, d );

		m_body.setScale( newScale.x, newScale.y, newScale.z );
	}

	public override void KillImpl()
	{
		m_cs.removeChild( m_body );
	}

	public override void DrawImpl()
	{
	}

	public override void UpdateImpl( float timeMS )
	{
		float timeSecs = timeMS / 1000.0f;

		m_pos.x += m_speed.x * timeSecs;
		m_pos.y += m_speed.y * timeSecs;
		m_pos.z += m_speed.z * timeSecs;

		// After Kill detaches the node, this frame still writes its translation.
		if( m_pos.z > m_max.z || m_pos.z < m_min.z )
		{
			Kill();
		}

		m_body.setTranslation( m_pos.x, m_pos.y, m_pos.z );
	}
}
