using com.zenmetor.m3g;
using com.zenmetor.shared;

/// <summary>
/// This class is meant to encapsulate and simplify animation controlling.
/// All animation controllers are included to scene when object is added.
/// It's designed to be statically named/numbered.
/// </summary>
public class CDH_Animation
{
    public static AnimationTrack getFirstControlledTrack(Object3D from, AnimationController controller)
    {
        // Tracks on this node are checked from last to first, then children from last to first,
        // depth first; the first match in that order wins. Returns null when no track under from
        // uses controller.
        for (int i = from.getAnimationTrackCount() - 1; i >= 0; i--)
        {
            AnimationTrack track = from.getAnimationTrack(i);
            if (track.getController() == controller)
                return track;
        }
        if (from is Group)
        {
            Group group = (Group)from;
            for (int i = group.getChildCount() - 1; i >= 0; i--)
            {
                AnimationTrack track = getFirstControlledTrack(group.getChild(i), controller);
                if (track != null)
                    return track;
            }
        }
        return null;
    }
    private Object3D m_target;

    // Controller that is currently controlling the target.
    private int m_curController;

    private CVector<AnimationController> m_controllers = new CVector<AnimationController>();

    // Time when current animation was started
    private int m_animationStartTime;

    // Requested animation duration divided by m_durations[i]
    private float m_speed;
    private CVector<int> m_durations = new CVector<int>();

    // Construct the animated for specified target 
    public CDH_Animation(Object3D target)
    {
        m_target = target;
        m_curController = -1;
        m_animationStartTime = -1;
        m_speed = 1.0f;
    }



    public virtual void Dispose()
    {
    }



    // Add new controller and use the duration it was exported with as 'standard'
    public void addController(XString name)
    {
        // The name must resolve to an AnimationController under the target; an object of another
        // type makes the cast throw.
        AnimationController c = (AnimationController)m_target.find(DGHelper.getSwerveID(name.ToChar()));
        // Weight 0 keeps the new controller inactive until setCurrentController picks it.
        c.setWeight(0.0f);
        // At least one track under the target must use this controller. Its keyframe duration
        // becomes the base duration.
        AnimationTrack track = getFirstControlledTrack(m_target, c);
        int duration = track.getKeyframeSequence().getDuration();
        // Controllers and durations are appended together, so a controller's id is its index in
        // both lists, in the order added.
        m_controllers.AddElement(c);
        m_durations.AddElement(duration);

    }



    /// <summary>
    /// Gets the base duration of an animation controller, typically obtained from the Swerve file
    /// the animation controller was exported with.
    /// </summary>
    /// <param name="controllerID"></param>
    /// <returns></returns>
    public int getControllerBaseDuration(int controllerID)
    {
        return m_durations.ElementAt(controllerID);
    }



    /// <summary>
    /// Override the duration of an animation to be played back at a duration different from that
    /// exported with in a swerve file.
    /// </summary>
    /// <param name="controllerID"></param>
    /// <param name="durationMS"></param>
    public void setControllerDuration(int controllerID, int durationMS)
    {
        int duration = m_durations.ElementAt(controllerID);
        // m_speed is base / wanted: a 1000 ms animation set to 500 ms runs at 2.0. One m_speed
        // holds the last call's value; isAnimationComplete uses the current controller's own speed.
        m_speed = (float)duration / durationMS;
        m_controllers[controllerID].setSpeed(m_speed, WindowApp.TimeMS());
    }



    // Select controller to perform animation. 
    //
    // Id = controller's number reflecting the order it was added to animation (use 'EMaskNumbers')
    // 
    // Reverse = should overall animation be played in reversed order?
    //
    // THIS setCurrentController() WILL FINISH CURRENT ANIMATION
    public void setCurrentController(int id, bool reversed = false)
    {
        int globalTimeMS = WindowApp.TimeMS();
        setCurrentController(globalTimeMS, id, reversed);
    }



    // Select controller to perform animation, 'globalTimeMS' is the timestamp that is use to drive it.
    //
    // Id = controller's number reflecting the order it was added to animation (use 'EMaskNumbers')
    //
    // Reverse = should overall animation be played in reversed order?

    // THIS setCurrentController() WILL FINISH CURRENT ANIMATION
    public void setCurrentController(int globalTimeMS, int id, bool reversed = false)
    {
        // All weights drop to 0 first, so at most one controller drives the target.
        stopAllAnimation();

        if (id >= 0 && id < m_controllers.Size())
        {
            AnimationController c = m_controllers.ElementAt(id);
            c.setWeight(1.0f);

            float speed = c.getSpeed();

            // Only the speed's size is kept; the direction comes from reversed.
            if (speed < 0.0f) speed = -speed;

            if (reversed)
            {
                // Reverse playback starts at the end, the base duration, and runs backward.
                c.setPosition((float)m_durations.ElementAt(id), globalTimeMS);
                c.setSpeed(-speed, globalTimeMS);
            }
            else
            {
                c.setPosition(0.0f, globalTimeMS);
                c.setSpeed(speed, globalTimeMS);
            }
        }

        // An out-of-range id leaves every controller stopped but is still stored. A negative id
        // also clears the start time.
        m_curController = id;

        m_animationStartTime = (m_curController >= 0) ? globalTimeMS : -1; // don't register animation start if we're deactivating
    }



    /// <summary>
    /// Apply selected animation to the target and returns it in its 'new' state.
    /// always use current time.
    /// </summary>
    public void animate()
    {
        int globalTimeMS = WindowApp.TimeMS();
        animate(globalTimeMS);
    }



    /// <summary>
    /// /// Apply selected animation to the target and returns it in its 'new' state.
    /// </summary>
    /// <param name="globalTimeMS">the timestamp used to update animation phase</param>
    public void animate(int globalTimeMS)
    {
        // Nothing moves until this is called; selecting a controller only sets weights, position
        // and speed.
        m_target.animate(globalTimeMS);
    }



    // Check whether current animation is complete
    public bool isAnimationComplete()
    {
        int globalTimeMS = WindowApp.TimeMS();
        return isAnimationComplete(globalTimeMS);
    }



    public bool isAnimationComplete(int gloabalTimeMS)
    {
        if (m_curController < 0) return true;
        // Example: a base of 1000 ms at speed 2.0 completes 500 ms after the start. With no
        // controller selected, this always reports complete.
        int duration = (int)(m_durations[m_curController] / System.Math.Abs(m_controllers[m_curController].getSpeed()));
        return gloabalTimeMS - m_animationStartTime >= duration;
    }



    public int getCurrentControllerID()
    {
        return m_curController;
    }



    public int controllersCount()
    {
        return m_controllers.Size();
    }



    // Change all controllers weight to 0 so the object returns to the state defined by its visibility/transformation properties
    public void stopAllAnimation()
    {
        for (int i = 0; i < m_controllers.Size(); i++)
        {
            m_controllers.ElementAt(i).setWeight(0.0f);
        }
    }



	public static bool HaveController(Object3D @object, string controllerName)
	{
		// True only when an object with that id exists. A found object that is not an
		// AnimationController makes the cast throw.
		AnimationController controller = (AnimationController)@object.find(DGHelper.getSwerveID(controllerName));
		return controller != null;
	}

}
