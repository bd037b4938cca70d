/*
 * Blends skeleton animations by keeping one descriptor per playing AnimationInstance and moving
 * each instance's weight toward a desired value over a transition time. startAnimation plays an
 * instance on the AnimatableSwerveObject and appends a descriptor whose weight starts at 0. The
 * stop calls only set the desired weight to 0 and begin a fade. update must be called every frame:
 * it interpolates the weights, pushes them to the instances, and stops and removes dead
 * descriptors whose fade has ended. Serialize and DeSerialize save and rebuild the alive
 * descriptors in one field order, and eventListener filters animation events before passing them
 * to the outer listener.
 */
using System.Linq;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;


public class AnimationTransition : AnimationListener
{
    /// <summary>
    /// Source of every AnimationInstance this class plays; startAnimation calls its play method.
    /// </summary>
    private AnimatableSwerveObject m_skeletonAnimObj;
    /// <summary>
    /// Outer listener that receives filtered events; it may be null, and then only looped instances
    /// get this class registered as their listener.
    /// </summary>
    private AnimationListener m_animListener;
    /// <summary>
    /// Descriptors in start order; DeSerialize relies on startAnimation appending, so the newest
    /// descriptor is LastElement.
    /// </summary>
    private CVector<AnimationDescriptor> m_anims_desc = new CVector<AnimationDescriptor>();

    /// <summary>
    /// Writes each char as one byte, dropping its high bits, until the array ends or a NUL char is
    /// reached, then always writes a terminating 0 byte; for "run" the bytes are 'r', 'u', 'n', 0.
    /// </summary>
    public static void DosWriteStr(ref DataOutputStream dos, char[] str)
    {
        int i = 0;
        while (i < str.Length && str[i] != 0)
        {
            dos.writeByte((byte)str[i++]);
        }
        dos.writeByte((byte)0);
    }
    /// <summary>
    /// Reads bytes into str up to and including the first 0 byte; the caller's array must have room
    /// for the whole string plus that terminator.
    /// </summary>
    public static void JDisReadStr(ref JDataInputStream jdis, ref char[] str)
    {
        int i = 0;
        while (true)
        {
            str[i] = (char)jdis.readByte();
            if (str[i] == 0)
            {
                break;
            }
            ++i;
        }
    }

    public AnimationTransition(AnimatableSwerveObject skeletonAnimObj, AnimationListener animListener)
    {
        m_skeletonAnimObj = skeletonAnimObj;
        m_animListener = animListener;
    }

    /// <summary>
    /// Stops every instance at once, with no fades, before disposing the base listener.
    /// </summary>
    public override void Dispose()
    {
        shutDownAllAnims();
        base.Dispose();
    }

    /// <summary>
    /// Must be called with the elapsed milliseconds; it is the only place that advances fades and
    /// removes finished descriptors.
    /// </summary>
    public void update(int elapsedTimeMS)
    {
        updateWeights(elapsedTimeMS);
    }

    public void startAnimation(string animName, ref CVector<AnimationImpl> anims, float weight, bool looped = false, int transitionTimeMS = 0, float speed = 1.0f, float posTimeMS = 0.0f)
    {
        startAnimation(AnimationImpl.getAnimationByName(animName, ref anims), weight, looped, transitionTimeMS, speed, posTimeMS);
    }

    public void startAnimation(AnimationImpl anim, float weight, bool looped = false, int transitionTimeMS = 0, float speed = 1.0f, float posTimeMS = 0.0f)
    {
        // The instance starts with the final weight, but the next updateWeights call overwrites it
        // with the descriptor's current weight.
        AnimationInstance ai = m_skeletonAnimObj.play(anim, weight, false);

        // Looped animations are always listened to so their started and finished events can be filtered
        // out in eventListener even when no outer listener exists.
        if(m_animListener != null || looped)
        {
            ai.addAnimationListener(this);
        }
        ai.setSpeed(speed);
        ai.setLooped(looped);
        // The start offset wraps to the animation length; for example, posTimeMS 2500 on a 1000 ms
        // animation sets the time to 500.
        if (posTimeMS != 0.0f)
        {
            ai.setTime((int)posTimeMS % (int)ai.getAnimation().getDuration());
        }

        AnimationDescriptor ad = new AnimationDescriptor();
        ad.m_ai = ai;
        ad.m_desired_weight = weight;
        // The weight begins at 0, so with a transition the instance fades in from 0 to weight;
        // with transitionTimeMS 0 the next update jumps straight to weight.
        ad.m_start_weight = ad.m_cur_weight = 0.0f;
        ad.m_isLooped = looped;
        ad.m_transition_duration = transitionTimeMS;
        ad.m_transition_elapsed_time = 0;
        ad.m_isAlive = true;

        m_anims_desc.AddElement(ad);
    }

    /// <summary>
    /// Stops only the first descriptor whose animation name maps to the same swerve ID, so other
    /// instances of that animation keep playing; an unknown name does nothing because the private
    /// overload ignores null.
    /// </summary>
    public void stopAnimation(ref string animName, int fadeDownTransitionTimeMS = 0)
    {
        AnimationDescriptor ad = getAnimDesc(DGHelper.getSwerveID(animName));
        if (ad != null)
        {
            ad.m_isAlive = false;
        }
        stopAnimation(ad, fadeDownTransitionTimeMS);
    }
    public void stopAllAnims(int fadeDownTransitionTimeMS = 0)
    {
        // Marking the descriptor dead is what lets updateWeights remove it once its fade ends;
        // stopAnimation by name does this too.
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            AnimationDescriptor ad = m_anims_desc.ElementAt(i);
            ad.m_isAlive = false;
            stopAnimation(ad, fadeDownTransitionTimeMS);
        }
    }

    /// <summary>
    /// Starts a fade to 0 from the current weight; the descriptor is removed only if the caller
    /// also cleared m_isAlive, and a duration of 0 removes it on the very next update.
    /// </summary>
    private void stopAnimation(AnimationDescriptor ad, int fadeDownTransitionTimeMS)
    {
        if (ad != null)
        {
            ad.m_desired_weight = 0.0f;
            ad.m_start_weight = ad.m_cur_weight;
            ad.m_transition_elapsed_time = 0;
            ad.m_transition_duration = fadeDownTransitionTimeMS;
        }
    }

    /// <summary>
    /// Matches by instance reference; eventListener uses it to find the descriptor for an event's
    /// source.
    /// </summary>
    private AnimationDescriptor getAnimDesc(AnimationInstance animInst)
    {
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            if (m_anims_desc.ElementAt(i).m_ai == animInst)
            {
                return m_anims_desc.ElementAt(i);
            }
        }
        return null;
    }

    /// <summary>
    /// Compares swerve IDs derived from the animation names and returns the first match in start
    /// order.
    /// </summary>
    private AnimationDescriptor getAnimDesc(int swvID)
    {
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            int id = DGHelper.getSwerveID(m_anims_desc.ElementAt(i).m_ai.getAnimation().getName());

            if (id == swvID)
            {
                return m_anims_desc.ElementAt(i);
            }
        }
        return null;
    }

    private void updateWeights(int timeMS)
    {
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            AnimationDescriptor ad = m_anims_desc.ElementAt(i);
            // A positive duration means a fade is running; 0, or the -1 set below, means the
            // weight simply follows the desired value.
            if (ad.m_transition_duration > 0)
            {
                ad.m_transition_elapsed_time += timeMS;
                bool isTransitionOver = ad.m_transition_elapsed_time >= ad.m_transition_duration;
                if (isTransitionOver)
                {
                    // -1 marks the fade as done, so later updates take the else branch and the
                    // removal pass below treats the fade as finished.
                    ad.m_transition_duration = -1;
                    ad.m_cur_weight = ad.m_desired_weight;
                }
                else
                {
                    // Linear interpolation by the elapsed fraction: fading from 0.8 to 0 over 300
                    // ms gives, after 150 ms, 0.8 + (0 - 0.8) * 0.5 = 0.4.
                    ad.m_cur_weight = ad.m_start_weight + ((ad.m_desired_weight - ad.m_start_weight) * Fixed.toFloat(Fixed.div(ad.m_transition_elapsed_time, ad.m_transition_duration)));
                }
            }
            else
            {
                ad.m_cur_weight = ad.m_desired_weight;
            }
            ad.m_ai.setWeight(ad.m_cur_weight);
        }
        // Walks backwards so RemoveElementAt does not shift elements not yet visited; it removes
        // only stopped descriptors whose fade is over and stops their instances.
        for (int i = m_anims_desc.Size() - 1; i >= 0; --i)
        {
            AnimationDescriptor ad = m_anims_desc.ElementAt(i);
            if (!ad.m_isAlive && ad.m_transition_duration <= 0)
            {
                ad.m_ai.stop();
                ad.m_ai = null;
                m_anims_desc.RemoveElementAt(i);
            }
        }
    }

    private void shutDownAllAnims()
    {
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            AnimationInstance ai = m_anims_desc.ElementAt(i).m_ai;
            if (ai != null)
            {
                ai.stop();
                ai = null;
            }
        }
        m_anims_desc.RemoveAllElements();
    }

    /// <summary>
    /// Writes only alive descriptors, so animations that are fading out are not saved; the count is
    /// written as one byte, so it must stay below 256, and the field order must match DeSerialize.
    /// </summary>
    public void Serialize(DataOutputStream dos)
    {
        int num = 0;
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            if (m_anims_desc.ElementAt(i).m_isAlive)
            {
                ++num;
            }
        }
        dos.writeByte((byte)num);
        for (int i = 0; i < m_anims_desc.Size(); ++i)
        {
            AnimationDescriptor ad = m_anims_desc.ElementAt(i);
            if (ad.m_isAlive)
            {
                dos.writeByte((byte)(ad.m_isLooped ? 1 : 0));
                dos.writeInt(ad.m_transition_duration);
                dos.writeInt(Fixed.toFixed(ad.m_desired_weight));
                dos.writeInt(Fixed.toFixed(ad.m_cur_weight));
                dos.writeInt(Fixed.toFixed(ad.m_start_weight));
                dos.writeInt(ad.m_transition_elapsed_time);

                string animName = ad.m_ai.getAnimation().getName();
                DosWriteStr(ref dos, animName.ToCharArray());
                // Play time and speed are stored as Fixed values, like the weights.
                dos.writeInt(Fixed.toFixed(ad.m_ai.getTime()));
                dos.writeInt(Fixed.toFixed(ad.m_ai.getSpeed()));
            }
        }
    }

    /// <summary>
    /// Reads fields in the order Serialize wrote them and rebuilds each animation through
    /// startAnimation. It then overwrites the new descriptor's desired and current weights, elapsed
    /// fade time and play time with the saved values. The saved start weight is what is passed as
    /// the weight argument.
    /// </summary>
    public void DeSerialize(JDataInputStream jdis, ref CVector<AnimationImpl> anims)
    {
        byte num = jdis.readByte();
        for (int i = 0; i < num; ++i)
        {
            bool isLooped = jdis.readByte() == 0 ? false : true;
            int transDur = jdis.readInt();
            float d_weight  = Fixed.toFloat(jdis.readInt());
            float c_weight  = Fixed.toFloat(jdis.readInt());
            float s_weight  = Fixed.toFloat(jdis.readInt());
            int transDurEl = jdis.readInt();
            char[] animName = new char[30];
            JDisReadStr(ref jdis, ref animName);
            float time = Fixed.toFloat(jdis.readInt());
            float speed = Fixed.toFloat(jdis.readInt());

            startAnimation(new string(animName), ref anims, s_weight, isLooped, transDur, speed);
            // startAnimation appends, so the descriptor just created is the last element.
            AnimationDescriptor cur_ad = m_anims_desc.LastElement();
            cur_ad.m_desired_weight = d_weight;
            cur_ad.m_cur_weight = c_weight;
            cur_ad.m_transition_elapsed_time = transDurEl;
            cur_ad.m_ai.setTime(time);
        }
    }

    /// <summary>
    /// Returns the first matching instance even if it is already fading out, or null when no
    /// descriptor matches.
    /// </summary>
    public AnimationInstance GetAnimationByName(ref string animName)
    {
        AnimationDescriptor ad = getAnimDesc(DGHelper.getSwerveID(animName));
        if (ad != null)
        {
            return ad.m_ai;
        }
        return null;
    }

    /// <summary>
    /// For looped animations, the started and finished events (at the start and each wrap) are swallowed;
    /// other events reach the outer listener only while the animation is alive. An instance with no
    /// descriptor would make ad null here.
    /// </summary>
    public override void eventListener(AnimationEvent _event, AnimationInstance animInst)
    {
        AnimationDescriptor ad = getAnimDesc(animInst);
        bool isExpectedEvent = false;
        if (ad.m_isLooped)
        {
            switch ((AnimationListener.EventAnimation)_event.m_id)
            {
                case EventAnimation.EVENT_ANIMATION_STARTED:
                    isExpectedEvent = true;
                    break;
                case EventAnimation.EVENT_ANIMATION_FINISHED:
                    isExpectedEvent = true;
                    break;
            }
        }

        if (!isExpectedEvent && ad.m_isAlive && m_animListener != null)
        {
            m_animListener.eventListener(_event, animInst);
        }
    }
}
