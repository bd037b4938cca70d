/*
 * A raindrop particle. It clones the "drop_01Transform" node from the particle system's skins and
 * sets speeds of 4 on x and 10 to 15 falling on z. At init it overrides the base scale and aligns
 * the drop with its velocity.
 */
using DorreVan;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class ParticleRain : ParticleFallable
{
	/// <summary>
	/// This field hides the base class's private m_body, but it refers to the same node that is
	/// passed to SetSkin.
	/// </summary>
	private Node m_body = null;

	public ParticleRain()
	{
		Group dropsGroup = App.DGH().getCSwerveGame().
			GetParticleSystem().GetParticlesSkins();

		m_body = (Node)dropsGroup.find( DGHelper.getSwerveID( "drop_01Transform" ) )
			.duplicate();

		SetSkin( m_body );

		vec3 vMinSpeed = new vec3( 4f, 0, 10 );
		vec3 vMaxSpeed = new vec3( 4f, 0, 15 );

		SetSpeeds( vMinSpeed, vMaxSpeed );
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override void InitImpl( vec3 min, vec3 max, Group coordSysDummy, bool firstInit = false )
	{
		base.InitImpl( min, max, coordSysDummy, firstInit );

		vec3 mmin = new vec3( m_pos.x, m_pos.y, 0 );
		vec3 mmax = new vec3( max.x, max.y, 0 );

		// This replaces the base class scale. It runs from 1 at xy (0,0) to 5 at the max corner.
		float d = ( mmin.Len() ) * 4.0f / mmax.Len() + 1.0f;
		swvVector3D newScale = new swvVector3D( d, d, d );

		m_body.setScale( newScale.x, newScale.y, newScale.z );

		// Align droplet to direction
		vec3 dir = new vec3( m_speed.x, m_speed.y, m_speed.z );
		DGHelper.AlignToVector( dir, m_body, coordSysDummy, false );
	}
};
