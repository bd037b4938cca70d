/// <summary>
/// Two progress bars. One is an energy bar whose label alternates between the value count and a
/// refill countdown. The other animates the change between an old and a new value with a band that
/// moves back to zero over PROGRESS_DECREASE_TIME_MS.
/// </summary>
public class CEnergyProgressBar : DRADARIA_ProgressBar
{
	public CEnergyProgressBar(int color, int width)
		: base(color, width)
	{}

	public void SetValues(int energy, int maxEnergy, int secsLeft)
	{
		m_energy = energy;
		m_maxEnergy = maxEnergy;
		m_secsLeft = secsLeft;
	}

	public override void Update()
	{
		SetCurrValue(m_energy);
		SetMaxValue(m_maxEnergy);
		UpdateBarParams();

		// Uptime in whole seconds mod 8 below 4 shows the countdown for four seconds of every
		// eight. At 13.5 s, 13 % 8 = 5, so the count text from UpdateBarParams stays. A full bar
		// never shows the countdown.
		if ((ICStdUtil.GetUpTimeMS() / 1000) % 8 < 4 && m_energy < m_maxEnergy)
			SetText(DGHelper.ClockStringFromSeconds((uint)m_secsLeft));
	}

	private int m_energy;
	private int m_maxEnergy;
	private int m_secsLeft;
}


public class CAnimatedProgressBar : DRADARIA_ProgressBar
{
	public CAnimatedProgressBar(int width, string resColor, string resLeft, string resRight, string resBar, string resExtraColor = null)
		: base(width, resColor, resLeft, resRight, resBar, resExtraColor)
	{}

	public CAnimatedProgressBar(int color, int width, int extraColor = -1)
		: base(color, width, extraColor)
	{}
	
	public virtual void SetCurrValueWithAnimation( int currValue )
	{
		m_valueUpdateTime = ICStdUtil.GetUpTimeMS();
		// The band is the old-minus-new difference in percent of max, using integer math: going
		// from 80 to 50 of 100 gives 30, while a rise gives a negative band.
		m_extraPercents = ((m_currValue - currValue) * 100) / m_maxValue;
		m_extraPercents = MathLib.Clamp(m_extraPercents, -100f, 100f);
		// A rate of 0.0025 per ms empties any band in 400 ms; a band of 30 moves 0.075 per ms.
		m_speed = m_extraPercents * 0.0025f;
		base.SetCurrValue(currValue);
	}

	public virtual void SetSpecialPercents( int percents )
	{
		m_valueUpdateTime = ICStdUtil.GetUpTimeMS();
		m_extraPercents = m_percents - percents;
		m_extraPercents = MathLib.Clamp(m_extraPercents, -100f, 100f);
		m_speed = m_extraPercents * 0.0025f;
		// The speed comes from the full difference, but a drop is zeroed here, so only rises
		// animate.
		if (m_extraPercents > 0)
			m_extraPercents = 0;
		base.SetSpecialPercents(percents);
	}

	public bool IsAnimationRunning()
	{
		return !(m_extraPercents == 0.0f);
	}

	public override void Update()
	{
		// Movement starts 200 ms after the last change. A negative band has negative speed, so
		// subtracting moves it up toward zero.
		if (m_extraPercents > 0 && (ICStdUtil.GetUpTimeMS() - m_valueUpdateTime) > PROGRESS_DECREASE_START_DELAY_MS)
		{
			m_extraPercents -= WindowApp.DeltaTimeMS() * m_speed;
			if (m_extraPercents < 0.0f)
			{
				m_extraPercents = 0;
			}
		}
		else if (m_extraPercents < 0 && (ICStdUtil.GetUpTimeMS() - m_valueUpdateTime) > PROGRESS_DECREASE_START_DELAY_MS)
		{
			m_extraPercents -= WindowApp.DeltaTimeMS() * m_speed;
			if (m_extraPercents > 0.0f)
			{
				m_extraPercents = 0;
			}
		}
	}

	float m_speed;
	uint m_valueUpdateTime;
}
