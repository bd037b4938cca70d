/*
 * Holds the parameters of one window animation: paired start and end values for position, size and
 * opacity, with separate forward and reverse timings and easing methods. Index 0 of each pair is
 * the start or forward side, and index 1 is the end or reverse side. Init copies the window's
 * current rectangle into both slots, so the setters only change the slots that differ and then
 * derive the enable flags from each pair. RunEasy and RunOpacity read dirType to choose which side
 * to ease from, and they pass EasyLib a begin value and a change.
 */
using System.Linq;


public class EasyParams
{
	// Indexes of clearFlags and setFlags: applied when the easing starts and when it ends.
	public const int POSITION_OPEN = 0, POSITION_CLOSE = 1;
	public float horizDelayTime;
	public float vertDelayTime;
	public float horizBackParam;
	public float vertBackParam;
	public float opacityDelayTime;
	public float opacityTopSpaceTime;
	public float opacityStartTime;
	public int userParams;
	/// <summary>
	/// Each pair holds start in [0] and end in [1]. Values are stored as short, so a float passed
	/// to a setter is truncated toward zero by the cast.
	/// </summary>
	public short[] left = new short[2];
	public short[] top = new short[2];
	public short[] width = new short[2];
	public short[] height = new short[2];
	public float[] fullTimes = new float[2];
	public float horizStartTime;
	public float vertStartTime;
	public float[] opacity = new float[2];
	public bool isMovingEnabled;
	public bool isBubbleEnabled;
	public bool isStarted;
	public EasyLib.EMethod[] horizMethods = new EasyLib.EMethod[2];
	public EasyLib.EMethod[] vertMethods = new EasyLib.EMethod[2];
	public EasyLib.EMethod[] opacityMethods = new EasyLib.EMethod[2];
	public EasyLib.EDirType dirType;
	public int[] clearFlags = new int[2];
	public int[] setFlags = new int[2];


    public EasyParams(Window w, EasyLib.EMethod method)
    {
        Init(w, method);
    }
    public EasyParams( Window w, EasyLib.EMethod forwardMethod, EasyLib.EMethod reverseMethod)
	{
		Init(w, forwardMethod, reverseMethod);
	}

    /// <summary>
    /// Copies element by element into this instance's own arrays, so the copy shares no array with
    /// old and later edits to one do not touch the other.
    /// </summary>
    public EasyParams(EasyParams old)
	{
		{
			isStarted = old.isStarted;
			left[0] = old.left[0];
			left[1] = old.left[1];
			top[0] = old.top[0];
			top[1] = old.top[1];
			width[0] = old.width[0];
			width[1] = old.width[1];
			height[0] = old.height[0];
			height[1] = old.height[1];
			fullTimes[0] = old.fullTimes[0];
			fullTimes[1] = old.fullTimes[1];
			horizDelayTime = old.horizDelayTime;
			vertDelayTime = old.vertDelayTime;
			horizStartTime = old.horizStartTime;
			vertStartTime = old.vertStartTime;
			horizBackParam = old.horizBackParam;
			vertBackParam = old.vertBackParam;
			opacity[0] = old.opacity[0];
			opacity[1] = old.opacity[1];
			opacityTopSpaceTime = old.opacityTopSpaceTime;
			opacityDelayTime = old.opacityDelayTime;
			opacityStartTime = old.opacityStartTime;
			horizMethods[0] = old.horizMethods[0];
			vertMethods[0] = old.vertMethods[0];
			horizMethods[1] = old.horizMethods[1];
			vertMethods[1] = old.vertMethods[1];
			opacityMethods[0] = old.opacityMethods[0];
			opacityMethods[1] = old.opacityMethods[1];
			dirType = old.dirType;
			clearFlags[0] = old.clearFlags[0];
			clearFlags[1] = old.clearFlags[1];
			setFlags[0] = old.setFlags[0];
			setFlags[1] = old.setFlags[1];
			userParams = old.userParams;
			isMovingEnabled = old.isMovingEnabled;
			isBubbleEnabled = old.isBubbleEnabled;
		}
	}

    public bool IsRunning()
    {
        // Any direction other than NOTHING counts as running, whether forward or back.
        return (dirType != EasyLib.EDirType.NOTHING);
    }

    public bool IsMoving()
    {
        return (isMovingEnabled);
    }

    public bool IsBubble()
    {
        return (isBubbleEnabled);
    }

    public bool IsOpacity()
    {
        // Opacity only animates when start and end differ, so the Init default of 1.0 to 1.0
        // counts as no opacity change.
        return (opacity[0] != opacity[1]);
    }

    public virtual void Init(Window w, EasyLib.EMethod method)
    {
        // The reverse easing is derived from the forward one by EasyLib.ReverseMethod.
        Init(w, method, EasyLib.ReverseMethod(method));
    }

    public virtual void Init(Window w, EasyLib.EMethod forwardMethod, EasyLib.EMethod reverseMethod)
    {
        isStarted = false;
        // Both slots start at the window's current geometry. A later SetMoving or SetBubble that
        // sets only the start slot therefore animates toward where the window already is.
        left[0] = left[1] = (short)(w.Left());
        top[0] = top[1] = (short)(w.Top());
        width[0] = width[1] = (short)(w.Width());
        height[0] = height[1] = (short)(w.Height());
        fullTimes[0] = fullTimes[1] = 0.0f;
        horizDelayTime = vertDelayTime = 0.0f;
        horizStartTime = vertStartTime = 0.0f;
        horizBackParam = vertBackParam = 1.70158f;
        opacity[0] = opacity[1] = 1.0f;
        opacityTopSpaceTime = 0.0f;
        opacityDelayTime = 0.0f;
        opacityStartTime = 0.0f;
        horizMethods[0] = vertMethods[0] = forwardMethod;
        horizMethods[1] = vertMethods[1] = reverseMethod;
        opacityMethods[0] = opacityMethods[1] = EasyLib.EMethod.LINEAR;
        dirType = EasyLib.EDirType.NOTHING;
        clearFlags[0] = clearFlags[1] = 0;
        setFlags[0] = setFlags[1] = 0;
        userParams = 0;
        isMovingEnabled = false;
        isBubbleEnabled = false;
    }

    public virtual void SetReverseMethod(EasyLib.EMethod method)
    {
        horizMethods[1] = vertMethods[1] = method;
    }

    public virtual void SetFullTime(float fullTime)
    {
        fullTimes[0] = fullTimes[1] = fullTime;
        // Forward opacity finishes early: a full time of 1.0 gives opacityTopSpaceTime 0.3, so
        // RunOpacity eases over 0.7. Only this method and SetFullTimes set the value, and Init
        // resets it to 0.
        opacityTopSpaceTime = fullTimes[0] * 0.3f;
    }

    public virtual void SetFullTimes(float forwardFullTime, float reverseFullTime)
    {
        fullTimes[0] = forwardFullTime;
        fullTimes[1] = reverseFullTime;
        opacityTopSpaceTime = fullTimes[0] * 0.3f;
    }

    public virtual void SetDelayTime(float delayTime)
    {
        opacityDelayTime = horizDelayTime = vertDelayTime = delayTime;
    }

    public virtual void SetDelayTimes( float p_horizDelayTime, float p_vertDelayTime)
    {
        horizDelayTime = p_horizDelayTime;
        vertDelayTime = p_vertDelayTime;
        // Opacity begins with whichever axis starts first; for example, delays of 0.2 and 0.5 give
        // an opacity delay of 0.2.
        opacityDelayTime = MathLib.Min(horizDelayTime, vertDelayTime);
    }

    public virtual void SetMoving(float startLeft, float startTop)
    {
        left[0] = (short)startLeft;
        top[0] = (short)startTop;
        // Only the start slots change here. The end slots keep what Init or an earlier call left,
        // and moving is enabled only if some start differs from its end.
        isMovingEnabled = ((left[0] != left[1]) || (top[0] != top[1]));
    }

    public virtual void SetMoving(float startLeft, float startTop, float endLeft, float endTop)
    {
        left[0] = (short)startLeft;
        left[1] = (short)endLeft;
        top[0] = (short)startTop;
        top[1] = (short)endTop;
        isMovingEnabled = ((left[0] != left[1]) || (top[0] != top[1]));
    }

	/// <summary>
	/// Width and height default to 0, so when no size is given the window grows from zero to its
	/// end size.
	/// </summary>
	public virtual void SetBubble(float startLeft, float startTop, float startWidth = 0f, float startHeight = 0f)
	{
		left[0] = (short)startLeft;
		top[0] = (short)startTop;
		width[0] = (short)startWidth;
		height[0] = (short)startHeight;
		isMovingEnabled = ((left[0] != left[1]) || (top[0] != top[1]));
		isBubbleEnabled = ((width[0] != width[1]) || (height[0] != height[1]));
	}

	public virtual void SetOpacity(float start, float end)
    {
        opacity[0] = start;
        opacity[1] = end;
    }

    public virtual void SetOpacity(float value)
    {
        opacity[0] = value;
        opacity[1] = value;
    }

    public virtual int RunEasy(EasyLib.EMethod[] methods, float time, short[] values, float s)
    {
        int index;
        float fullTime;
        int begin, end;

        // BACK eases from the end slot toward the start, while NOTHING and FORWARD both take the
        // else branch. The third value is a change rather than an end: values {100, 300} give
        // begin 100 and change 200 forward, and begin 300 and change -200 back.
        if (dirType == EasyLib.EDirType.BACK)
        {
            index = 1;
            fullTime = fullTimes[1];

            begin = values[1];
            end = values[0] - values[1];
        }
        else
        {
            index = 0;
            fullTime = fullTimes[0];

            begin = values[0];
            end = values[1] - values[0];
        }

        // EasyLib.Run is always called with FORWARD because direction is already encoded in begin
        // and change. Its result is rounded to an int.
        return MathLib.Round(EasyLib.Run(EasyLib.EDirType.FORWARD, methods[index], time, begin, end, fullTime, s));
    }

    public float RunOpacity(float time)
    {
        int index;
        float fullTime;
        float begin, end;

        if (dirType == EasyLib.EDirType.BACK)
        {
            index = 1;
            fullTime = fullTimes[1];

            begin = opacity[1];
            end = opacity[0] - opacity[1];
        }
        else
        {
            index = 0;
            // Forward opacity uses the forward full time minus opacityTopSpaceTime, while the
            // reverse branch uses the whole reverse time.
            fullTime = fullTimes[0] - opacityTopSpaceTime;

            begin = opacity[0];
            end = opacity[1] - opacity[0];
        }

        // Opacity uses this fixed back parameter instead of horizBackParam or vertBackParam.
        return EasyLib.Run(EasyLib.EDirType.FORWARD, opacityMethods[index], time, begin, end, fullTime, 1.70158f);
    }
}
