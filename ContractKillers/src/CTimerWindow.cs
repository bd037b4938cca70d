/*
 * A text window that counts down to the target time m_time and redraws as hours:minutes:seconds
 * only when the remaining value changes.
 */
using com.zenmetor.shared;

public class CTimerWindow : TextWindow
{	
	public CTimerWindow( long time, CFont font ) : base( font )
	{
		m_time = time;
		// -1 can never equal a clamped remaining time, so the first Update always renders.
		m_lastTimeLeft = -1;
	}

	public void Reset( long time )
	{
		m_time = time;
	}

	public override void Update()
	{
        string s;
        long timeLeft = m_time - (long)App.GetTime();

        if (timeLeft < 0) 
            timeLeft = 0;

        if (timeLeft != m_lastTimeLeft) 
        {
            m_lastTimeLeft = timeLeft;
            // Treats the value as seconds, e.g. 3725 gives "01:02:05".
            s = string.Format("{0}:{1}:{2}", ((timeLeft)/3600L).ToString("00"), ((timeLeft)/60L%60L).ToString("00"), ((timeLeft)%60L).ToString("00"));
            SetText(s);
            base.Update();
        }
    }

	
	// Members
	long		m_time;
	long		m_lastTimeLeft;
};
