using com.zenmetor.shared;

public class AnimationEvent
{
    public int m_id;				///< event id.
    public string m_string_value;      ///< event's string.
    /// <summary>
    /// Holds an event id and its string as given. Neither is checked.
    /// </summary>
    public AnimationEvent(int id, string stringValue)
    {
        m_id = id;
        m_string_value = stringValue;
    }

};
/// Animation instance notify listener.
public abstract class AnimationListener
{
    public enum EventAnimation
    {
        /// <summary>
        /// STARTED is int.MaxValue and FINISHED is one below it, at the top of the int range.
        /// </summary>
        EVENT_ANIMATION_STARTED = 0x7FFFFFFF,   ///< indicates the animation of instance has started.
        EVENT_ANIMATION_FINISHED = EVENT_ANIMATION_STARTED - 1, ///< indicates the animation of instance has finished.
        STOP_MOVEMENT_ANIMATION = EVENT_ANIMATION_FINISHED, ///< unit body events (CUnitBody): a body animation has finished.
        STOP_IDLE_ANIMATION_WITH_BONES = STOP_MOVEMENT_ANIMATION - 1,
    };
    /// notify event to listener.
    public abstract void eventListener(AnimationEvent @event, AnimationInstance animInst);
    public virtual void Dispose()
    { }

};
