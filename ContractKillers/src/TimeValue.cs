using System;
using com.zenmetor.shared;

/// <summary>
/// TimeValue is assumed to be seconds.  It can be paused/start and it functions as a stopwatch with format().
/// </summary>

public class TimeValue
{
    // Pause/resume management
    protected float pauseStartTimeSec;
    protected float pauseTimeSec;

    public static bool IS_FLOAT_SIGN_BIT_SET(float f)
    {
        // The cast converts the value, not its bits. This is true only when the value truncates to
        // a negative int: -1 gives true, while -0.5 truncates to 0 and gives false.
        return (((int)(f)) & ((int)-2147483648) /*FPU_SIGN_MASK*/) != 0 ? true : false;
    }

    public TimeValue()
    {
        Reset();
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Reset                                                         *
    // *      Sets TimeValue back to square 1                          *
    // *****************************************************************
    public void Reset()
    {
        pauseStartTimeSec = -1;
        // The start point is now, so TimeSec() returns 0 right after a reset.
        pauseTimeSec = WindowApp.TimeSec();
    }
	
	
	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Pause                                                         *
    // *      Express TimeValue as stopwatch activity is suspended     *
    // *****************************************************************
    public void Pause()
    {
        if (!IsPaused())
        {
            pauseStartTimeSec = WindowApp.TimeSec();
        }
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Resume                                                        *
    // *      Express TimeValue as stopwatch resumes ticking           *
    // *****************************************************************
    public void Resume()
    {
        if (IsPaused())
        {
            // The paused span moves the start point forward. Paused at 10 s and resumed at 15 s,
            // it shifts by 5, and the reading continues from the paused value.
            pauseTimeSec += (WindowApp.TimeSec() - pauseStartTimeSec);
            pauseStartTimeSec = -1;
        }
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * IsPaused                                                      *
    // *      Is the stopwatch paused?                                 *
    // *****************************************************************
    public bool IsPaused()
    {
        // -1 marks "not paused"; any pause start above -1 counts as paused. This holds as long as
        // WindowApp.TimeSec() is never negative.
        return !(IS_FLOAT_SIGN_BIT_SET(pauseStartTimeSec));
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * TimeSec                                                       *
    // *      Get current stopwatch time value in seconds              *
    // *****************************************************************
    public float TimeSec()
    {
        if (IsPaused())
        {
            // While paused, the reading stays frozen at the pause moment.
            return (pauseStartTimeSec - pauseTimeSec);
        }
        else
        {
            return (WindowApp.TimeSec() - pauseTimeSec);
        }
    }


	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * SetTimeSec                                                    *
    // *      Sets the current time value, which will have implications*
    // *      upon Resume                                              *
    // *****************************************************************
    public void SetTimeSec(float value)
    {
        if (IsPaused())
        {
            // The start point is moved so TimeSec() returns value. When paused, it stays at value
            // and counts on from there after Resume.
            pauseTimeSec = (pauseStartTimeSec - value);
        }
        else
        {
            pauseTimeSec = (WindowApp.TimeSec() - value);
        }
    }

	
	
	// *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Format                                                        *
    // *      Output the current time value, formatted in time steps   *
    // * float time: the seconds expressing the time value in s        *
    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * Format                                                        *
    // *      In-param variation on above Format                      *
    // *****************************************************************

    public static string Format(ref string @out, float time, bool autoHours) {
        // The float is rounded to whole seconds before formatting.
        return Format(ref @out, MathLib.Round(time), autoHours);
    }

    public static string Format(ref string @out, int time, bool autoHours) {
        // totalmins holds seconds, hours holds minutes and days holds hours; they fill TimeSpan's
        // hours, minutes and seconds in that order. 3725 s gives 1, 2, 5 and prints 01:02:05. From
        // 24 hours up, a day part appears: 90000 s prints 1.01:00:00.
        int seconds = (int) time;
        int totalmins = seconds % 60;
        int hours = seconds / 60;
        int days = hours / 60;
        hours -= (days * 60);

        TimeSpan ts = new TimeSpan(days, hours, totalmins);
        return ts.ToString();
    }

    public static XString Format(float time, bool autoHours)
    {
        string temp = new String(new char[32]);
        return Format(ref temp, time, autoHours);
    }

    public static XString Format(int time, bool autoHours)
    {
        string temp = new String(new char[32]);
        return Format(ref temp, time, autoHours);
    }
    
    public string Format(string @out, bool autoHours)
    {
        return Format(ref @out, TimeSec(), autoHours);
    }
    
    public XString Format(bool autoHours)
    {
        return Format(TimeSec(), autoHours);
    }
};
