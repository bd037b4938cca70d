/// <summary>
/// Plays one Animation on an AnimatableObject from a fixed-point position, speed and blend weight.
/// advanceTime scales each delta by the speed, hands the animation's timed events to the listener
/// in order, sends begin and end events, and clamps or wraps at the duration depending on the
/// looped flag. setWeight keeps the owner's per-channel weight totals in step, and setTime moves
/// the next-event cursor. stop detaches the instance, after which its time, weight and listener
/// calls do nothing.
/// </summary>
public class AnimationInstance
{
    public Animation animation;

    protected AnimatableObject animatableObj;

    public int animationTime;
    public int weight;

    /// <summary>
    /// Fixed-point multiplier applied to each time delta, starting at the raw value 4096; zero
    /// makes advanceTime do nothing and a negative value runs time backwards.
    /// </summary>
    private int speed;

    private AnimationListener animationListener;
    /// <summary>
    /// Index of the first event not yet delivered in the current pass through the animation.
    /// </summary>
    private int nextEventIndex;

    private bool isStopped;

    private bool m_isLooped;

    public void addAnimationListener(AnimationListener animListener)
    {
        if (!isStopped)
        {
            animationListener = animListener;
        }
    }
    public void setSpeed(float speed)
    {
        this.speed = Fixed.toFixed(speed);
    }

    public float getSpeed()
    {
        return Fixed.toFloat(speed);
    }

    public void setWeight(float weight)
    {
        if (isStopped)
        {
            return;
        }

        int val = Fixed.toFixed(weight);
        // Only the change is added to each target channel's total, so those totals stay the sum of
        // all instances' weights; a channel aimed at by two tracks receives the change twice.
        int delta = val - this.weight;

        if (delta != 0)
        {
            int tracksCount = animation.getTracksCount();

            for (int i = 0; i < tracksCount; i++)
            {
                animatableObj.channelTotalWeight[animation.getTrackTargetChannelIndex(i)] += delta;
            }

            this.weight = val;
        }
    }

    public float getWeight()
    {
        return Fixed.toFloat(weight);
    }

    public void setLooped(bool value)
    {
        m_isLooped = value;
    }

    public bool getLooped()
    {
        return m_isLooped;
    }

    public void setTime(float time)
    {
        if (!isStopped)
        {
            int val = Fixed.toFixed(time);

            if (val != animationTime)
            {
                animationTime = val;
                // The cursor moves to the first event at or after the new time, or past the last
                // event when there is none, so only events ahead of the new position are fired.
                nextEventIndex = animation.getEventsCount();

                for (int i = 0; i < animation.getEventsCount(); i++)
                {
                    if (animation.getEventTime(i) >= time)
                    {
                        nextEventIndex = i;
                        break;
                    }
                }
            }
        }
    }

    public float getTime()
    {
        return Fixed.toFloat(animationTime);
    }

    public void stop()
    {
        if (!isStopped)
        {
            AnimationInstance s = this;

            int index = animatableObj.allAnimationInstances.IndexOf(0, s);

            if (index >= 0)
            {
                animatableObj.allAnimationInstances.RemoveElementAt(index);
            }

            // From here on setWeight, setTime, advanceTime and addAnimationListener are no-ops,
            // and getAnimation and getAnimatableObject return null.
            animatableObj = null;
            animation = null;
            animationListener = null;
            isStopped = true;
        }
    }

    public Animation getAnimation()
    {
        return animation;
    }

    public AnimatableObject getAnimatableObject()
    {
        return animatableObj;
    }

    public AnimationInstance(Animation anim, AnimatableObject animatableObj)
    {

        this.animation = anim;
        this.animationTime = 0;
        this.weight = 0;
        this.speed = 4096;
        this.animationListener = null;
        this.nextEventIndex = 0;
        this.isStopped = false;
        m_isLooped = false;
        this.animatableObj = animatableObj;
    }

    public void advanceTime(int timeDelta)
    {
        if (isStopped)
        {
            return;
        }

        int maxTime = Fixed.toFixed(animation.getDuration());

        if (speed != 0 && timeDelta != 0 && animationTime < maxTime)
        {
            // The begin event, with index int.MaxValue and no value, fires on each advance that
            // starts at time zero or below, including the one after every loop wrap.
            if (animationTime <= 0 && animationListener != null)
            {
                AnimationEvent beginEvent = new AnimationEvent(int.MaxValue, null);
                animationListener.eventListener(beginEvent, this);
            }

            int timeLeft = Fixed.mul(timeDelta, speed);

            if (animationListener != null)
            {
                // trigger all events between current time and timeLeft
                int eventsCount = animation.getEventsCount();

                // isStopped is checked again because the listener may call stop while handling an
                // event. Example: at 40 with 30 to advance and events at 50 and 80, the event at
                // 50 fires leaving 20; 80 lies beyond 70, so the loop ends and time finishes at
                // 70.
                while (!isStopped && (nextEventIndex < eventsCount && timeLeft != 0))
                {
                    int eventTime = Fixed.toFixed(animation.getEventTime(nextEventIndex));

                    if (animationTime + timeLeft < eventTime)
                    {
                        break;
                    }

                    int triggeredTime = eventTime - animationTime;
                    animationTime += triggeredTime;
                    timeLeft -= triggeredTime;

                    int eventIndex = nextEventIndex;
                    ++nextEventIndex;

                    AnimationEvent animationEvent = new AnimationEvent(eventIndex, animation.getEventValue(eventIndex));

                    animationListener.eventListener(animationEvent, this);
                }
            }

            animationTime += timeLeft;

            if (animationTime >= maxTime) // we reached the end of animation
            {
                int remainingTime = 0;

                // Overshoot is converted back through the speed for the next pass: ending at 110
                // with a duration of 100 carries 10 divided by speed into the advance after the
                // wrap to zero.
                if (m_isLooped)
                {
                    remainingTime = Fixed.div(animationTime - maxTime, speed);
                }

                animationTime = maxTime;

                if (animationListener != null)
                {
                    AnimationEvent endEvent = new AnimationEvent(int.MaxValue - 1, null);
                    animationListener.eventListener(endEvent, this);
                }

                if (m_isLooped)
                {
                    animationTime = 0;

                    if (remainingTime != 0)
                    {
                        advanceTime(remainingTime);
                    }
                }
            }
            else if (animationTime < 0 && m_isLooped) // we rewinded too much
            {
                // Rewinding past zero wraps to one unit before the end and spends the rest of the
                // negative delta from there; without looping the time simply stays below zero.
                int remainingTime = Fixed.div(animationTime, speed);
                animationTime = maxTime - 1;
                advanceTime(remainingTime);
            }
        }
    }
}
