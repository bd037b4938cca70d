using System;
/// <summary>
/// Moves a value from start to end with an acceleration phase, a constant-speed phase and a
/// deceleration phase; times are in msec.
/// </summary>
public class Interpolation
{
    internal static float START_VALUE = 0.0f;
    internal static float END_VALUE = 1.0f;
    internal static float SQRT_1OVER2 = 0.70710677f;

    public enum Type : int
    {
        LINEAR = 0,
        SINE = 1
    }

    protected Type type; // type of interpolation

    // initial parameters
    protected float startValue; // start value
    protected float endValue; // end value
    protected float startTime; // start time
    protected float linearStartTime; // linear phase start time
    protected float decelStartTime; // deceleration phase start time
    protected float endTime; // end time
    protected float accelTime; // acceleration time
    protected float linearTime; // linear phase time
    protected float decelTime; // deceleration time

    protected bool stopAtEnd; // stop at end of interval, or continue from it with a constant speed

    // common Specs
    protected float startSpeed; // interpolation start speed 

    protected float linearSpeed; // speed in linear phase
    protected float linearStartValue; // value in the start of linear phase
    protected float decelStartValue; // value in the start of deceleration phase


    // params used in Value() and Speed() methods -- speed improvement
    protected float curTime;
    protected float curValue;

    public Interpolation()
    {
        type = Type.LINEAR;

        startSpeed = 0.0f;
        linearSpeed = 0.0f;
        linearStartValue = 0.0f;
        decelStartValue = 0.0f;

        SetInterval(START_VALUE, END_VALUE);
    }

    // set interpolation interval
    public void SetInterval(float p_startValue, float p_endValue)
    {
        startValue = p_startValue;
        endValue = p_endValue;
        // curTime is set to a sentinel far in the past so the first Value call does not hit the
        // cache.
        curTime = (float)(-1000000);
        curValue = startValue;

        accelTime = 0.0f;
        linearTime = 0.0f;
        decelTime = 0.0f;

        startTime = linearStartTime = decelStartTime = endTime = curTime;

        stopAtEnd = true;
    }

    // initialize all parameters for given interpolation
    // p_startTime - start time (in msec) of interpolation
    // p_fullTime - interpolation duration (in msec)                
    // linear - only LINEAR or SINE values are supported
    //
    // p_stopAtEnd - interpolation reached end time?
    //   true - stop and return last value before [p_startTime + p_fullTime]
    //   false - continue with a constant speed (speed at the end of interval)
    public void Init(Type p_type, float p_startTime, float p_fullTime, float p_accelTime, float p_decelTime, float p_startSpeed = 0f, bool p_stopAtEnd = true)
    {
        type = p_type;
        startSpeed = p_startSpeed;

        curTime = p_startTime;
        curValue = startValue;

        // empty interval --> don't interpolate
        if (p_fullTime <= 0)
        {
            accelTime = 0.0f;
            linearTime = 0.0f;
            decelTime = 0.0f;

            startTime = linearStartTime = decelStartTime = endTime = p_startTime;

            stopAtEnd = true; // value returned is independent on parameter. p_stopAtEnd
            return;
        }

        // decide aceleration and deceleration times
        if ((p_accelTime + p_decelTime) > p_fullTime)
        {
            // Shrinks both ramps in proportion when they do not fit; accel 300, decel 100, full
            // 200 gives 150 and 50, with no linear phase.
            accelTime = p_accelTime * p_fullTime / (p_accelTime + p_decelTime);
            decelTime = p_fullTime - accelTime;
        }
        else
        {
            accelTime = p_accelTime;
            decelTime = p_decelTime;
        }

        linearTime = p_fullTime - accelTime - decelTime;

        startTime = p_startTime;
        linearStartTime = startTime + accelTime;
        decelStartTime = linearStartTime + linearTime;
        endTime = decelStartTime + decelTime;

        float avg;
        // avg is the mean speed of a ramp as a share of linear speed: 0.5 for the linear ramp,
        // about 0.707 for the sine ramp.
        if (type != Type.SINE)
            avg = 0.5f; // same as cos(60)
        else
            avg = SQRT_1OVER2; // same as cos(45)

        // Chosen so the three phases cover the range exactly; 0 to 1 over 1000 ms with 200 ms
        // ramps (LINEAR) gives 1/(600+400*0.5) = 0.00125 per ms.
        linearSpeed = (endValue - startValue) / (linearTime + (accelTime + decelTime) * avg);

        // 0.00125*200*0.5 = 0.125, so with the numbers above the linear phase runs from 0.125 to
        // 0.875.
        linearStartValue = startValue + linearSpeed * accelTime * avg;
        decelStartValue = endValue - linearSpeed * decelTime * avg;

        this.stopAtEnd = p_stopAtEnd; // accessed only if [time >= endTime]
    }

    public float StartValue()
    {
        return startValue;
    }

    public float EndValue()
    {
        return endValue;
    }

    public float StartTime()
    {
        return startTime;
    }

    public float EndTime()
    {
        return endTime;
    }

    public float LinearStartTime()
    {
        return linearStartTime;
    }

    public float DecelStartTime()
    {
        return decelStartTime;
    }

    // return interpolated value ant given time
    public float Value(float time)
    {
        // Repeat calls for the same time return the cached value; Speed has no such cache.
        if (time == curTime)
            return curValue;

        curTime = time;

        float aTime;
        float val;
        float l;

        // acceleration phase
        if (time < linearStartTime)
        {
            // A zero-length Init sets every time to the start, so this branch and the end check
            // handle it without dividing by the zero ramp time.
            if (time < startTime)
                return (curValue = startValue);

            aTime = time - startTime;
            val = aTime / accelTime;

            switch (type)
            {
                default:
                    l = val * val * 0.5f * accelTime;
                    break;
                case Type.SINE:
                    // MathLib trig takes degrees here, so val*90 sweeps a quarter turn as val goes
                    // from 0 to 1.
                    l = (1 - MathLib.Cos(val * 90)) * SQRT_1OVER2 * accelTime;
                    break;
            }
            return (curValue = startValue + linearSpeed * l);
        }

        // deceleration phase
        if (time > decelStartTime)
        {
            // With stopAtEnd false the value continues past endTime at the speed reached there.
            if (time >= endTime && stopAtEnd)
                return (curValue = endValue);
            if (time >= endTime)
                return (curValue = endValue + (decelTime > 0 ? 0 : linearSpeed) * (time - endTime));

            aTime = time - decelStartTime;
            val = aTime / decelTime;

            switch (type)
            {
                default:
                    l = (val - val * val * 0.5f) * decelTime;
                    break;
                case Type.SINE:
                    l = MathLib.Sin(val * 90) * SQRT_1OVER2 * decelTime;
                    break;
            }
            return (curValue = decelStartValue + linearSpeed * l);
        }

        // linear phase
        aTime = time - linearStartTime;
        return (curValue = linearStartValue + linearSpeed * aTime);
    }

    // return interpolation speed at given time
    public float Speed(float time)
    {
        float aTime;
        float val;
        float l;

        // acceleration phase
        if (time < linearStartTime)
        {
            if (time < startTime)
                return 0;

            aTime = time - startTime;
            val = aTime / accelTime;

            switch (type)
            {
                default:
                    l = val;
                    break;
                case Type.SINE:
                    l = MathLib.Sin(val * 90);
                    break;
            }
            return linearSpeed * l;
        }

        // deceleration phase
        if (time > decelStartTime)
        {
            if (time >= endTime && stopAtEnd)
                return 0;
            if (time >= endTime)
                return decelTime > 0 ? 0 : linearSpeed;

            aTime = time - decelStartTime;
            val = aTime / decelTime;

            switch (type)
            {
                default:
                    l = (1 - val);
                    break;
                case Type.SINE:
                    l = MathLib.Cos(val * 90);
                    break;
            }
            return linearSpeed * l;
        }

        // linear phase
        return linearSpeed;
    }

    // return true, if interpolation reached end at given time
    public bool IsFinishedForTime(float time)
    {
        // Strictly after endTime; at exactly endTime this is still false.
        return (endTime < time);
    }
}
