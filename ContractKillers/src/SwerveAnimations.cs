/*
 * Drives scene-graph keyframe animations that are grouped by the user ID of their controllers and
 * switched between with timed weight cross-fades. LoadFrom walks an object graph and builds a
 * singly linked list of Animation wrappers, one per distinct controller ID; each wrapper ramps its
 * weight between two times and notes when a non-looped clip has run past its end. Starting an
 * animation that has a group number stops playing animations of other groups on the same object
 * and queues it in a BlendingGroup keyed by object and group. The owner's Update must run every
 * frame: it arms fade-outs, advances each animation, then rescales older group members so the
 * newest one's weight and theirs sum to one.
 */
using System;
using sysStringBuilder = System.Text.StringBuilder;
using sysDebug = System.Diagnostics.Debug;
using com.zenmetor.m3g;
using com.zenmetor.shared;


public class SwerveAnimations
{
    //
    // SwerveAnimations.Animation
    //
    public class Animation
    {
        public SwerveAnimations m_owner;
        
        protected Object3D m_root;
        public int m_durationMS;    // In milliseconds
        public float m_durationSec; // In seconds
        public bool m_isLooped;
        protected bool m_isBlendingEnabled;     // Yes/No - to use or not use this animation in blending system ("Start" method will reset this flag to false)
        protected bool m_isPaused;
        protected float m_speedBeforePaused;
        public int m_startTimeMS;       // Time in MS when weight will be set to m_startWeight
        public int m_endTimeMS;         // Time in MS when weight will be set to m_endWeight
        public float m_startWeight;     // Animation weight on start time
        public float m_endWeight;       // Animation weight on end time
        /// <summary>
        /// Unscaled ramp weight; the owner's blending pass writes scaled weights straight to the
        /// controller, so this can differ from Weight().
        /// </summary>
        public float m_curWeight;       // Current weight
        public int m_objectNum;         // Object num (group num) which owns this animation
        public int m_animGroupNum;      // Animation group - to stop animations from the same group when start the anim
        /// <summary>
        /// Nonzero once a non-looped clip has run past either end; IsPlaying then reports false,
        /// and the next Update call performs the Stop.
        /// </summary>
        protected int m_autoStopTimeMS;     // If != 0, anim will be playing automatically, it means stop when time for this is coming, may be < 0
        public com.zenmetor.m3g.AnimationController m_animController = new com.zenmetor.m3g.AnimationController();
        public Animation m_next;


        public Animation() 
        {
            m_owner = null;
            m_durationMS = 0;
            m_durationSec = 0;
            m_isLooped = false;
            m_isBlendingEnabled = false;
            m_isPaused = false;
            m_speedBeforePaused = 0.0f;
            m_objectNum = -1;
            m_animGroupNum = -1;

            m_startTimeMS = 0;
            m_endTimeMS = 0;
            m_curWeight = 0.0f;
            m_startWeight = 0.0f;
            m_endWeight = 1.0f;
            m_next = null;
            m_autoStopTimeMS = 0;
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The stop is deferred by one call: the update that detects the end only records the time,
        /// so the clip keeps its last weight for one more frame.
        /// </summary>
        public void Update(int timeMS)
        {
            if (m_autoStopTimeMS != 0)
            {
                Stop();
                return;
            }

            if (!IsPlaying()) 
            { 
                return; 
            }

            // Looped clips never auto-stop, and neither does a clip at speed zero, for example
            // while paused.
            if (!m_isLooped)
            {
                float pos = PositionSec(timeMS);
                float speed = Speed(timeMS);
                if (speed < 0.0f)
                {
                    if (pos < 0.0f)
                    {
                        m_autoStopTimeMS = timeMS;
                        return;
                    }
                }
                else if (speed > 0.0f)
                {
                    if (pos >= m_durationSec)
                    {
                        m_autoStopTimeMS = timeMS;
                        return;
                    }
                }
            }

            // Weight is ramped only when a transition span exists. E.g. start 1000, end 1500,
            // weights 0.2 to 1.0: at 1250, k = 0.5 and the weight becomes 0.6; before 1000 it
            // stays at 0.2, and after 1500 it is 1.0.
            if ((m_startTimeMS < m_endTimeMS))
            {
                float newWeight;
                if (timeMS <= m_startTimeMS)
                {
                    newWeight = m_startWeight;
                }
                else if (timeMS > m_endTimeMS)
                {
                    newWeight = m_endWeight;
                }
                else
                {
                    float k = ((float)(timeMS - m_startTimeMS) / (float)(m_endTimeMS - m_startTimeMS));
                    newWeight = MathLib.Lerp(m_startWeight, m_endWeight, k);
                }
                // SetWeight stops the animation once a ramp toward zero falls below the blend
                // threshold, which is how fade-outs end.
                SetWeight(newWeight);
            }
        }

        protected void Update() { Update(m_owner.TimeMS()); }


        // Getters and setters
        public Object3D Root() { return m_root; }
        public void SetRoot(ref Object3D root) { m_root = root; }
        public bool IsLooped() { return m_isLooped; }
        public bool IsPaused() { return m_isPaused; }
        /// <summary>
        /// Playing means a nonzero controller weight and no pending auto-stop, so Stop, which
        /// zeroes the weight, is what ends playback.
        /// </summary>
        public bool IsPlaying() { return ((m_animController.getWeight() != 0.0f) && (m_autoStopTimeMS == 0)); }
        public void SetPlaying(bool value) { if (!value) { Stop(); } else if (!IsPlaying()) { Start(0.0f, 1.0f, 0.0f); } }
        public bool IsBlendingEnabled() { return m_isBlendingEnabled; }
        public int ObjectNum() { return m_objectNum; }
        public void SetObjectNum(int value) { m_objectNum = value; }
        public int AnimGroupNum() { return m_animGroupNum; }
        public void SetAnimGroupNum(int groupNum, bool isBlendingEnabled) { m_animGroupNum = groupNum; m_isBlendingEnabled = isBlendingEnabled; }
        public int DurationMS() { return m_durationMS; }
        public float DurationSec() { return m_durationSec; }
        public float Weight() { return m_animController.getWeight(); }
        /// <summary>
        /// Any value under the blend threshold, zero included, also stops the animation and clears
        /// its ramp.
        /// </summary>
        public void SetWeight(float value) { m_curWeight = value; m_animController.setWeight(value); if (value < SwerveHelper.MIN_WEIGHT_BLEND_VALUE) { Stop(); } }

        /// <summary>
        /// Controller positions are in milliseconds; this converts them to seconds.
        /// </summary>
        public float PositionSec(int timeMS) { return m_animController.getPosition(timeMS) * 0.001f; }
        public void SetPositionSec(float pos, int timeMS) { m_animController.setPosition(pos * 1000.0f, timeMS); }

        public float Speed(int timeMS) { return m_animController.getSpeed(); }
        public void SetSpeed(float value, int timeMS) { m_animController.setSpeed(value, timeMS); }

        /// <summary>
        /// Saves the current speed and freezes the clip by setting speed zero; only a playing, not
        /// yet paused animation is affected, so repeated calls keep the original speed.
        /// </summary>
        public void Pause(int timeMS) { if (!m_isPaused && IsPlaying()) { m_isPaused = true; m_speedBeforePaused = Speed(timeMS); SetSpeed(0.0f, timeMS); } }
        public void Resume(int timeMS) { if (m_isPaused) { m_isPaused = false; SetSpeed(m_speedBeforePaused, timeMS); } }

        public float PositionSec() { return PositionSec(m_owner.TimeMS()); }
        public void SetPositionSec(float pos) { SetPositionSec(pos, m_owner.TimeMS()); }

        public float Speed() { return Speed(m_owner.TimeMS()); }
        public void SetSpeed(float value) { SetSpeed(value, m_owner.TimeMS()); }

        public void Pause() { Pause(m_owner.TimeMS()); }
        public void Resume() { Resume(m_owner.TimeMS()); }



        /// <summary>
        /// Times are in the owner's clock milliseconds. With endTimeMS not after startTimeMS there
        /// is no ramp and the weight jumps straight to endWeight; otherwise the start weight is
        /// raised to at least the blend threshold so SetWeight and IsPlaying do not treat it as
        /// stopped.
        /// </summary>
        public void StartAtTimeMS(int startTimeMS, float speed = 1.0f, int endTimeMS = 0, float startWeight = 0.0f, float endWeight = 1.0f)
        {
            m_isPaused = false;
            m_autoStopTimeMS = 0;
        
            m_startTimeMS = startTimeMS;
            m_endTimeMS = endTimeMS;
            m_startWeight = ((endTimeMS > startTimeMS) ? MathLib.Max(SwerveHelper.MIN_WEIGHT_BLEND_VALUE, startWeight) : endWeight);
            m_endWeight = endWeight;
            m_curWeight = m_startWeight;

            m_animController.setWeight(m_startWeight);
            // A forward clip starts at position 0 and a reverse clip at its duration, so a
            // negative speed plays from end to start.
            m_animController.setPosition((speed >= 0.0f ? 0.0f : m_durationMS), startTimeMS);
            m_animController.setSpeed(speed, startTimeMS);

            // Stop all other animations from the same group (if the group is set)
            if (m_animGroupNum >= 0)
            {
                // Stops playing animations of the same object whose non-negative group number
                // differs from this one; those sharing this group keep playing so the blending
                // pass can fade them out.
                for (Animation anim = m_owner.m_first; anim != null; anim = anim.m_next)
                {
                    if ((anim != this) && (anim.m_objectNum == m_objectNum) && (anim.m_animGroupNum >= 0) && (anim.m_animGroupNum != m_animGroupNum) && anim.IsPlaying())
                    {
                        anim.Stop();
                    }
                }

                // Only animations with blending enabled join a BlendingGroup; others simply take
                // effect at their own ramp.
                if (m_isBlendingEnabled)
                {
                    m_owner.RegisterBlending(this);
                }
            }
        }

        /// <summary>
        /// Converts seconds to owner-clock milliseconds. E.g. at time 10000 with delay 0.5 and
        /// transition 0.25, the clip starts at 10500 and ramps its weight up to 10750.
        /// </summary>
        public void Start(float delaySec = 0, float speed = 1.0f, float transitionTimeSec = 0.0f, float startWeight = 0.0f, float endWeight = 1.0f)
        {
            int startTimeMS = m_owner.TimeMS() + (int)(delaySec * 1000.0f);
            StartAtTimeMS(startTimeMS, speed, startTimeMS + (int)(transitionTimeSec * 1000.0f), startWeight, endWeight);
        }

        /// <summary>
        /// Clears the ramp and pending auto-stop, and sets weight zero, which makes IsPlaying
        /// false.
        /// </summary>
        public void Stop()
        {
            m_isPaused = false;
            m_autoStopTimeMS = 0;
            m_startTimeMS = m_endTimeMS = 0;
            m_startWeight = m_endWeight = m_curWeight = 0.0f;
            m_animController.setWeight(0.0f);
        }
    }


    /// <summary>
    /// Returns null for a track whose controller ID is 0 after silencing it; tracks sharing a
    /// nonzero ID merge into one Animation that is looped if any track loops and whose duration is
    /// the longest track's.
    /// </summary>
    protected Animation RegisterAnimationTrack(ref AnimationTrack animTrack)
    {
        AnimationController animCnt = animTrack.getController();
        int animId = animCnt.getUserID();
        
        if (animId == 0)
        {
            // CAUTION: disable animTrack if animId is 0! 
            // We would have to remove this animTrack from the scene, 
            // BUT, HERE WE DO NOT HAVE A NODE BECAUSE OF BUG IN UNITY! 
            // SO, we have to destroy animation track by weight:
            animCnt.setWeight(0.0f);
            return null;
        }

        Animation anim = Anim(animId);
        if (anim == null)
        {
            // New wrappers are pushed at the head of the list, so index 0 is the most recently
            // registered animation, and each starts stopped with weight zero.
            anim = new Animation();
            anim.m_owner = this;
            anim.m_animController = animCnt;
            anim.m_next = this.m_first;
            this.m_first = anim;
            ++m_number;
            anim.Stop();
        }

        KeyframeSequence keyframeSeq = animTrack.getKeyframeSequence();
        anim.m_isLooped = anim.m_isLooped || (keyframeSeq.getRepeatMode() == KeyframeSequence.LOOP);
        anim.m_durationMS = CMath.Max(anim.m_durationMS, keyframeSeq.getDuration());
        anim.m_durationSec = anim.m_durationMS * 0.001f;
        return anim;
    }

    /// <summary>
    /// Depth-first walk over object references; an AnimationTrack is registered and not descended
    /// into further.
    /// </summary>
    protected void LoadFrom_r(ref Object3D obj)
    {
        AnimationTrack animTrack = obj as AnimationTrack;
        if (animTrack != null)
        {
            RegisterAnimationTrack(ref animTrack);
            return;
        }

        if (obj != null)
        {
            // Called first with null to get the count, then again to fill an array of that size.
            int numRefs = obj.getReferences(null);
            if (numRefs > 0)
            {
                Object3D[] refs = new Object3D[numRefs];
                obj.getReferences(refs);
                for (int i = 0; i < numRefs; i++)
                {
                    LoadFrom_r(ref refs[i]);
                }
            }
        }
    }
    
    
    
    /// <summary>
    /// Finds or creates the group for this object and group number, then moves the animation to the
    /// end of the list, so the last element is always the most recently started one; clearing
    /// m_isBlendingStarted makes the next Update arm fade-outs again.
    /// </summary>
    protected void RegisterBlending(Animation anim)
    {
        BlendingGroup group = FindBlendingGroup(anim);
        if (group == null)
        {
            group = new BlendingGroup();
            group.m_objectNum = anim.m_objectNum;
            group.m_animGroupNum = anim.m_animGroupNum;
            group.m_next = m_firstBlendingGroup;
            m_firstBlendingGroup = group;
        }

        int index = group.m_anims.IndexOf(anim);
        if (index >= 0)
        {
            group.m_anims.RemoveElementAt(index);
        }
        group.m_anims.AddElement(anim);
        group.m_isBlendingStarted = false;
    }


    /// <summary>
    /// Linear search of the group list; a group is matched by object number and group number
    /// together.
    /// </summary>
    protected BlendingGroup FindBlendingGroup(Animation anim)
    {
        for (BlendingGroup group = m_firstBlendingGroup; group != null; group = group.m_next)
        {
            if ((group.m_objectNum == anim.m_objectNum) && (group.m_animGroupNum == anim.m_animGroupNum))
            {
                return group;
            }
        }
        return null;
    }



    protected Object3D m_root;
    protected Animation m_first;
    /// <summary>
    /// Count of animations in the list; LoadFrom returns it and Reset counts it back down to zero.
    /// </summary>
    protected int m_number;


    /// <summary>
    /// Animations of one object and group number that are cross-fading, oldest first, newest last.
    /// </summary>
    protected class BlendingGroup
    {
        public int m_objectNum;
        public int m_animGroupNum;
        public bool m_isBlendingStarted;
        public BlendingGroup m_next;
        public CVector<SwerveAnimations.Animation> m_anims = new CVector<SwerveAnimations.Animation>();
    }
    protected BlendingGroup m_firstBlendingGroup;


    
    public SwerveAnimations()
    {
        m_first = null;
        m_number = 0;
        m_firstBlendingGroup = null;
    }

    public virtual void Dispose()
    {
        Reset();
    }

    /// <summary>
    /// Unlinks every animation and blending group node and drops the root; the controllers
    /// themselves are left as they were.
    /// </summary>
    public void Reset()
    {
        while (m_first != null)
        {
            Animation anim = m_first;
            m_first = anim.m_next;
            anim.m_next = null;
            --m_number;
        }

        while (m_firstBlendingGroup != null)
        {
            BlendingGroup group = m_firstBlendingGroup;
            m_firstBlendingGroup = group.m_next;
            group.m_next = null;
        }

        m_root = null;
    }


    /// <summary>
    /// Replaces any previous contents and returns how many distinct animation IDs were found under
    /// obj.
    /// </summary>
    public int LoadFrom(Object3D obj)
    {
        Reset();
        m_root = obj;
        LoadFrom_r(ref obj);
        return m_number;
    }



    public Object3D Root()
    {
        return m_root;
    }


    /// <summary>
    /// Clock in milliseconds used by every overload without a time argument; overriding it changes
    /// the time base of the whole set.
    /// </summary>
    public virtual int TimeMS()
    {
        return WindowApp.TimeMS();
    }


    public int AnimsNumber() { return m_number; }
    public Animation FirstAnim() { return m_first; }

    public Animation AnimByIndex(int index)
    {
        int i = 0;
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            if (i == index)
            {
                return anim;
            }
            ++i;
        }
        return null;
    }


    /// <summary>
    /// Linear search by controller user ID; returns the first match or null.
    /// </summary>
    public Animation Anim(int animId)
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            if (((com.zenmetor.m3g.Object3D)anim.m_animController).getUserID() == animId)
            {
                return anim;
            }
        }
        return null;
    }

    public Animation Anim(string animName)
    {
        return Anim(SwerveHelper.Id(animName));
    }


    public bool IsPlaying()
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            if (anim.IsPlaying()) { return true; }
        }
        return false;
    }

    //
    // if animsNumber == 0, function checks all animations.
    // otherwise - only animations in the passed list.
    //
    public bool IsPlayingExcept(int[] animsIdList, int animsNumber)
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            bool isLastAnim = false;
            int id = anim.m_animController.getUserID();
            for (int i = 0; i < animsNumber; ++i)
            {
                if (animsIdList[i] == id)
                {
                    isLastAnim = true;
                    break;
                }
            }
            if (!isLastAnim)
            {
                if (anim.IsPlaying()) { return true; }
            }
        }
        return false;
    }


    public bool IsPlayingExcept(int animId)
    {
        return IsPlayingExcept(new int[] { animId }, 1);
    }


    public bool IsPlayingExcept(ref string animName)
    {
        return IsPlayingExcept(SwerveHelper.Id(animName));
    }

    public bool IsLooped()
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            if (anim.IsLooped()) { return true; }
        }
        return false;
    }


    public void StopAll()
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            anim.Stop();
        }
    }


    public void StopAllExcept(int[] animsIdList, int animsNumber)
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            bool isLastAnim = false;
            int id = anim.m_animController.getUserID();
            for (int i = 0; i < animsNumber; ++i)
            {
                if (animsIdList[i] == id)
                {
                    isLastAnim = true;
                    break;
                }
            }
            if (!isLastAnim)
            {
                anim.Stop();
            }
        }
    }
    public void StopAllExcept(int animId)
    {
        StopAllExcept(new int[] { animId }, 1);
    }
    public void StopAllExcept(ref string animName)
    {
        StopAllExcept(SwerveHelper.Id(animName));
    }

    /// <summary>
    /// Every animation is started in list order, and each start can stop animations of other groups
    /// on the same object, so with groups set only the last-started group per object may remain.
    /// </summary>
    public void StartAllAtTimeMS(int timeMS, float speed = 1.0f)
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            anim.StartAtTimeMS(timeMS, speed);
        }
    }
    public void StartAll(float delaySec = 0.0f, float speed = 1.0f)
    {
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            anim.Start(delaySec, speed);
        }
    }
    /// <summary>
    /// Stops everything first so that only the requested animation plays; an unknown ID leaves all
    /// stopped.
    /// </summary>
    public void StartAloneAtTimeMS(int animId, int timeMS, float speed = 1.0f)
    {
        StopAll();
        StartAtTimeMS(animId, timeMS, speed);
    }
    public void StartAloneAtTimeMS(ref string animName, int timeMS, float speed = 1.0f)
    {
        StartAloneAtTimeMS(SwerveHelper.Id(animName), timeMS, speed);
    }

    public void StartAlone(int animId, float delaySec = 0.0f, float speed = 1.0f)
    {
        StopAll();
        Start(animId, delaySec, speed);
    }

    public void StartAlone(ref string animName, float delaySec = 0.0f, float speed = 1.0f)
    {
        StartAlone(SwerveHelper.Id(animName), delaySec, speed);
    }

    public void StartAtTimeMS(int animId, int startTimeMS, float speed = 1.0f, int endTimeMS = 0, float startWeight = 0.0f, float endWeight = 1.0f)
    {
        Animation anim = Anim(animId);
        if (anim != null)
        {
            anim.StartAtTimeMS(startTimeMS, speed, endTimeMS, startWeight, endWeight);
        }
    }

    public void StartAtTimeMS(ref string animName, int startTimeMS, float speed = 1.0f, int endTimeMS = 0, float startWeight = 0.0f, float endWeight = 1.0f)
    {
        StartAtTimeMS(SwerveHelper.Id(animName), startTimeMS, speed, endTimeMS, startWeight, endWeight);
    }

    public void Start(int animId, float delaySec = 0, float speed = 1.0f, float transitionTimeSec = 0.0f, float startWeight = 0.0f, float endWeight = 1.0f)
    {
        Animation anim = Anim(animId);
        if (anim != null)
        {
            anim.Start(delaySec, speed, transitionTimeSec, startWeight, endWeight);
        }
    }
    public void Start(ref string animName, float delaySec = 0, float speed = 1.0f, float transitionTimeSec = 0.0f, float startWeight = 0.0f, float endWeight = 1.0f)
    {
        Start(SwerveHelper.Id(animName), delaySec, speed, transitionTimeSec, startWeight, endWeight);
    }

    public void SetObjectNum(int animId, int value) 
    {
        Animation anim = Anim(animId);
        if (anim != null)
        {
            anim.SetObjectNum(value);
        }
    }
    public void SetObjectNum(ref string animName, int value) { SetObjectNum(SwerveHelper.Id(animName), value); }

    public void SetAnimGroupNum(int animId, int groupNum, bool isBlendingEnabled)
    {
        Animation anim = Anim(animId);
        if (anim != null)
        {
            anim.SetAnimGroupNum(groupNum, isBlendingEnabled);
        }
    }
    public void SetAnimGroupNum(ref string animName, int groupNum, bool isBlendingEnabled) { SetAnimGroupNum(SwerveHelper.Id(animName), groupNum, isBlendingEnabled); }

    public void Pause(int timeMS) { for (Animation anim = m_first; anim != null; anim = anim.m_next) { anim.Pause(timeMS); } }
    public void Resume(int timeMS) { for (Animation anim = m_first; anim != null; anim = anim.m_next) { anim.Resume(timeMS); } }

    public void Pause() { Pause(TimeMS()); }
    public void Resume() { Resume(TimeMS()); }



    /// <summary>
    /// Runs in three passes whose order matters: arm fade-outs for groups whose newest animation
    /// has reached its start time, advance every animation's ramp, then prune groups and normalise
    /// weights.
    /// </summary>
    public void Update(int timeMS)
    {
        // Update blending groups
        for (BlendingGroup group = m_firstBlendingGroup; group != null; group = group.m_next)
        {
            // Arming happens once per RegisterBlending call, when the clock reaches the start time
            // of the newest member.
            if (!group.m_isBlendingStarted)
            {
                Animation anim = group.m_anims.LastElement();
                if (timeMS >= anim.m_startTimeMS)
                {
                    // Set all animations still not stopped into the state when they're immediately beginning to stop: 
                    // starting weights will be set as current weights, but ending weights will be set as 0 and time properly shifted
                    group.m_isBlendingStarted = true;

                    // Calculate the delta weight
                    int timeDelta = anim.m_endTimeMS - anim.m_startTimeMS;
                    float timeS;
                    float dWeight;
                    // Fade rate in weight per second of the newest animation's ramp. E.g. a ramp
                    // from 0.01 to 1.0 over 500 ms gives 0.99 / 0.5 = 1.98 per second.
                    if (timeDelta > 0)
                    {
                        timeS = timeDelta * 0.001f;
                        dWeight = (anim.m_endWeight - anim.m_startWeight) / timeS;
                    }
                    else
                    {
                        timeS = 0.0f;
                        dWeight = 0.0f;
                    }

                    // Prepare animations for group blending
                    int i;
                    for (i = 0; i < group.m_anims.Size(); ++i)
                    {
                        Animation animOld = group.m_anims.ElementAt(i);
                        if ((animOld != anim) && animOld.IsPlaying() && animOld.IsBlendingEnabled())
                        {
                            animOld.m_startTimeMS = anim.m_startTimeMS;
                            // Each older playing member fades from its current weight to zero at
                            // the same rate. E.g. weight 0.6 at 1.98 per second ends 303 ms after
                            // the start; with no transition the end equals the start, no ramp
                            // runs, and the normalisation pass below stops it instead.
                            animOld.m_endTimeMS   = animOld.m_startTimeMS + (timeDelta > 0 ? (int)(animOld.m_curWeight * 1000.0f / dWeight) : 0);

                            animOld.m_startWeight = animOld.m_curWeight;
                            animOld.m_endWeight   = 0.0f;
                        }
                    }
                }
            }
        }

        // Update animations
        for (Animation anim = m_first; anim != null; anim = anim.m_next)
        {
            // Applies ramps and auto-stops, which may stop animations and so change what the
            // pruning pass removes.
            anim.Update(timeMS);
        }



        // Update weights of animations in groups
        BlendingGroup iniPrev = null;
        BlendingGroup iniNext = null;
        // The next node is saved before the body runs because an empty group is unlinked inside
        // it; iniPrev advances only past groups that are kept.
        for (BlendingGroup group = m_firstBlendingGroup; group != null; group = iniNext)
        {
            iniNext = group.m_next;

            // Remove unactive animations
            for (int il = group.m_anims.Size() - 1; il >= 0; --il)
            {
                // Iterating backwards lets removal by index run without skipping elements.
                Animation anim = group.m_anims.ElementAt(il);
                if (!anim.IsPlaying() || !anim.IsBlendingEnabled())
                {
                    group.m_anims.RemoveElementAt(il);
                }
            }

            if (group.m_anims.Size() <= 0)
            {
                // Group is empty - remove it from the list
                if (iniPrev != null)
                {
                    iniPrev.m_next = iniNext;
                }
                else
                {
                    m_firstBlendingGroup = iniNext;
                }
                group.m_next = null;
                group = null;
            }
            else
            {
                // Group is not empty - try to update it
                iniPrev = group;

                // Before arming, the newest member has not started and is skipped; the scan then
                // picks the highest index whose start time has been reached.
                int iAnimLast = group.m_anims.Size() - 1 - (group.m_isBlendingStarted ? 0 : 1);
                for (; iAnimLast >= 0; --iAnimLast)
                {
                    Animation anim = group.m_anims.ElementAt(iAnimLast);
                    if (timeMS >= anim.m_startTimeMS) { break; }
                }

                if (iAnimLast >= 0)
                {
                    // Scale all animations here (from 0 to iLAst-1)
                    float normK = group.m_anims.ElementAt(iAnimLast).m_curWeight;
                    float sumK = 0.0f;
                    int i;
                    for (i = 0; i < iAnimLast; ++i) 
                    { 
                        sumK += group.m_anims.ElementAt(i).m_curWeight;
                    }
                    // Members below iAnimLast share whatever weight it leaves. E.g. newest at 0.4
                    // with older members at 0.6 and 0.3: the sum 0.9 gives a factor 0.6 / 0.9, so
                    // they become 0.4 and 0.2. With the newest at 1.0 the factor is 0, which stops
                    // them all.
                    float blendK = ((sumK > 0) ? ((1.0f - normK) / sumK) : 0);

                    for (i = iAnimLast - 1; i >= 0; --i)
                    {
                        Animation anim = group.m_anims.ElementAt(i);
                        float newWeight = anim.m_curWeight * blendK;
                        if (newWeight < SwerveHelper.MIN_WEIGHT_BLEND_VALUE)
                        {
                            anim.Stop();
                        }
                        else
                        {
                            // Written to the controller only, so m_curWeight keeps the unscaled
                            // ramp value for the next frame's scaling.
                            anim.m_animController.setWeight(newWeight);
                        }
                    }
                }
            }
        }
    }


    public void Update() { Update(TimeMS()); }


} // SwerveAnimations
