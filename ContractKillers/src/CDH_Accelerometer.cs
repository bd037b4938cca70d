/*
 * Turns raw accelerometer events into a smoothed velocity and integrates that velocity into a
 * position over elapsed time. processAccelerationEvent clamps each axis, keeps running sums over a
 * ring of recent samples and averages them; update then advances the position from those averages.
 * setPos seeds the position.
 */
using com.zenmetor.shared;

public class CDH_Accelerometer
{
	private static float SPEED_MUL = 300.0f;
	private static float SPEED_MAX = 0.5f;
	
	private static int SMOOTH_BUFFER_LENGTH = 20;
	private float[] m_buffer_vx;
	private float[] m_buffer_vy;
	private float m_buffer_sum_vx;
	private float m_buffer_sum_vy;
	private int m_buffer_pos;
	
	float m_px;
	float m_py;
	float m_vx;
	float m_vy;
	
	public CDH_Accelerometer ()
	{
		m_buffer_vx = new float[SMOOTH_BUFFER_LENGTH];
		m_buffer_vy = new float[SMOOTH_BUFFER_LENGTH];
		for (int i = 0; i < SMOOTH_BUFFER_LENGTH; i++) 
		{	
			m_buffer_vx[i] = m_buffer_vy[i] = 0.0f;
		}
		
		m_buffer_pos = 0;
		m_buffer_sum_vx = m_buffer_sum_vy = 0.0f;
		
		m_vx = m_vy = 0.0f;
		m_px = m_py = 0.0f;
	}

	public virtual void Dispose()
	{
		m_buffer_vx = null;
		m_buffer_vy = null;
	}
	
	public void setPos(int x, int y)
	{
		m_px = x;
		m_py = y;
	}
	
	public void processAccelerationEvent(uint param1, uint param2)
	{
		float vy = AccelerometerUtil.ACCELERATION_GET_Y(param1, param2);
		if (vy < -SPEED_MAX)
			vy = -SPEED_MAX;
		if (vy > SPEED_MAX)
			vy = SPEED_MAX;
		
		float vx = AccelerometerUtil.ACCELERATION_GET_X(param1, param2);
		if (vx < -SPEED_MAX)
			vx = -SPEED_MAX;
		if (vx > SPEED_MAX)
			vx = SPEED_MAX;
		
		// With smoothing	
		m_buffer_sum_vx -= m_buffer_vx[m_buffer_pos];
		m_buffer_sum_vy -= m_buffer_vy[m_buffer_pos];
		
		// Stores the Y reading in the vx ring and the X reading in the vy ring, so getVX reports
		// the device's Y axis.
		m_buffer_vx[m_buffer_pos] = vy;
		m_buffer_vy[m_buffer_pos] = vx;
		
		m_buffer_sum_vx += vy;
		m_buffer_sum_vy += vx;
		
		if (++m_buffer_pos >= SMOOTH_BUFFER_LENGTH)
		{
			m_buffer_pos = 0;
		}
		
		// Divides by the full length even before the ring fills; one sample of 0.5 gives 0.025,
		// because the empty slots count as zero.
		m_vx = m_buffer_sum_vx / SMOOTH_BUFFER_LENGTH;
		m_vy = m_buffer_sum_vy / SMOOTH_BUFFER_LENGTH;
	}
	
	public void update(int timeElapsedMS)
	{
		float acc = 0.001f*timeElapsedMS;
		// At the 0.5 maximum and 16 ms, the step is 300*0.5*0.016/0.5 = 4.8 units.
		m_px += SPEED_MUL * m_vx * acc / SPEED_MAX;
		m_py += SPEED_MUL * m_vy * acc / SPEED_MAX;
	}
	
	public float getPosX()	{ return m_px; }
	public float getPosY()	{ return m_py; }
	public float getVX()	{ return m_vx; }
	public float getVY()	{ return m_vy; }
	
}
