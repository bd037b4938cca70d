using System;

// Token: 0x0200006B RID: 107
public class CStdTime
{
	// Token: 0x17000018 RID: 24
	// (get) Token: 0x060001DE RID: 478 RVA: 0x00007B25 File Offset: 0x00005D25
	private DateTime DateTime
	{
		get
		{
			// m_time holds ticks counted from DateTime.MinValue, so the calendar fields below read
			// it as a date. A millisecond-built value reads as an offset into year 1. Example:
			// 90000 ms gives tm_min 1 and tm_sec 30.
			return new DateTime(this.m_time.Ticks);
		}
	}

	// Token: 0x060001E0 RID: 480 RVA: 0x00007B39 File Offset: 0x00005D39
	public static CStdTime Now()
	{
		return new CStdTime
		{
			m_time = TimeSpan.FromTicks(DateTime.Now.Ticks)
		};
	}

	// Token: 0x060001E1 RID: 481 RVA: 0x00007B1D File Offset: 0x00005D1D
	public CStdTime()
	{
		this.m_time = TimeSpan.FromTicks(DateTime.Now.Ticks);
	}

	// Token: 0x060001E2 RID: 482 RVA: 0x00007B57 File Offset: 0x00005D57
	public CStdTime(uint millisec)
	{
		// This stores a duration, not a clock reading.
		this.m_time = TimeSpan.FromMilliseconds(millisec);
	}

	// Token: 0x060001E3 RID: 483 RVA: 0x00007B6A File Offset: 0x00005D6A
	public static explicit operator int(CStdTime time)
	{
		// The cast truncates fractional milliseconds. Only spans below int.MaxValue ms, about 24.8
		// days, fit in an int. A value from Now() is far larger.
		return (int)time.m_time.TotalMilliseconds;
	}

	// Token: 0x17000019 RID: 25
	// (get) Token: 0x060001E4 RID: 484 RVA: 0x00007B7D File Offset: 0x00005D7D
	public uint tm_hour
	{
		get
		{
			return (uint)this.DateTime.Hour;
		}
	}

	// Token: 0x1700001A RID: 26
	// (get) Token: 0x060001E5 RID: 485 RVA: 0x00007B8B File Offset: 0x00005D8B
	public uint tm_min
	{
		get
		{
			return (uint)this.DateTime.Minute;
		}
	}

	// Token: 0x1700001B RID: 27
	// (get) Token: 0x060001E6 RID: 486 RVA: 0x00007B99 File Offset: 0x00005D99
	public uint tm_sec
	{
		get
		{
			return (uint)this.DateTime.Second;
		}
	}

	// Token: 0x1700001C RID: 28
	// (get) Token: 0x060001E7 RID: 487 RVA: 0x00007BA7 File Offset: 0x00005DA7
	public uint tm_year
	{
		get
		{
			return (uint)this.DateTime.Year;
		}
	}

	// Token: 0x1700001D RID: 29
	// (get) Token: 0x060001E8 RID: 488 RVA: 0x00007BB5 File Offset: 0x00005DB5
	public uint tm_mon
	{
		get
		{
			return (uint)this.DateTime.Month;
		}
	}

	// Token: 0x1700001E RID: 30
	// (get) Token: 0x060001E9 RID: 489 RVA: 0x00007BC3 File Offset: 0x00005DC3
	public uint tm_mday
	{
		get
		{
			return (uint)this.DateTime.Day;
		}
	}

	// Token: 0x060001EA RID: 490 RVA: 0x00007BD1 File Offset: 0x00005DD1
	public static CStdTime operator -(CStdTime t1, CStdTime t2)
	{
		// The difference is negative when t1 is earlier than t2. Reading the calendar fields then
		// builds a DateTime from negative ticks, which throws.
		return new CStdTime
		{
			m_time = t1.m_time - t2.m_time
		};
	}

	// Token: 0x040000D9 RID: 217
	private TimeSpan m_time;
}
