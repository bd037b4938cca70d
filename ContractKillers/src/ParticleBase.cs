/*
 * Lifecycle base for particles. A particle starts out dead; Init marks it alive and then calls
 * InitImpl, and Kill marks it dead and then calls KillImpl. Draw and Update pass to the subclass
 * hooks only while the particle is alive.
 */
using com.zenmetor.m3g;

public abstract class ParticleBase
{
	private bool m_isDead;

	public ParticleBase()
	{
		this.m_isDead = true;
	}

	public virtual void Dispose()
	{

	}

	public abstract void InitImpl( vec3 min, vec3 max,
		Group coordSysDummy, bool firstInit = false );


	public abstract void KillImpl();
	public abstract void DrawImpl();
	public abstract void UpdateImpl( float timeMS );

	public void Init( vec3 min, vec3 max,
		Group coordSysDummy, bool firstInit = false )
	{
		this.m_isDead = false;
		this.InitImpl( min, max, coordSysDummy, firstInit );
	}

	public void Kill()
	{
		this.m_isDead = true;
		this.KillImpl();
	}

	public bool IsDead()
	{
		return this.m_isDead;
	}

	public void Draw()
	{
		if( !IsDead() )
		{
			this.DrawImpl();
		}
	}

	public void Update( float timeMS )
	{
		if( !IsDead() )
		{
			this.UpdateImpl( timeMS );
		}
	}
}
