/*
 * Wraps a TimeSpan that holds either an instant, as local-clock ticks, or a millisecond duration.
 * Subtraction returns a span, and the int cast returns whole milliseconds.
 */
using System;

public class CStdTime
{
	/// <summary>
	/// A duration is read as an offset from DateTime's zero, so 90000 ms gives tm_min 1 and tm_sec
	/// 30. A negative difference makes DateTime throw ArgumentOutOfRangeException.
	/// </summary>
	private DateTime DateTime
	{
		get
		{
			return new DateTime(this.m_time.Ticks);
		}
	}

	public static CStdTime Now()
	{
		return new CStdTime
		{
			m_time = TimeSpan.FromTicks(DateTime.Now.Ticks)
		};
	}

	public CStdTime()
	{
		this.m_time = TimeSpan.FromTicks(DateTime.Now.Ticks);
	}

	public CStdTime(uint millisec)
	{
		this.m_time = TimeSpan.FromMilliseconds(millisec);
	}

	public static explicit operator int(CStdTime time)
	{
		return (int)time.m_time.TotalMilliseconds;
	}

	public uint tm_hour
	{
		get
		{
			return (uint)this.DateTime.Hour;
		}
	}

	public uint tm_min
	{
		get
		{
			return (uint)this.DateTime.Minute;
		}
	}

	public uint tm_sec
	{
		get
		{
			return (uint)this.DateTime.Second;
		}
	}

	public uint tm_year
	{
		get
		{
			return (uint)this.DateTime.Year;
		}
	}

	public uint tm_mon
	{
		get
		{
			return (uint)this.DateTime.Month;
		}
	}

	public uint tm_mday
	{
		get
		{
			return (uint)this.DateTime.Day;
		}
	}

	public static CStdTime operator -(CStdTime t1, CStdTime t2)
	{
		return new CStdTime
		{
			m_time = t1.m_time - t2.m_time
		};
	}

	private TimeSpan m_time;
}
