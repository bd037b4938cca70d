/*
 * Base for objects driven by weighted animations: play creates an AnimationInstance bound to this
 * object and adds it to allAnimationInstances, and advanceTime converts a float time step to fixed
 * point once and passes it to every instance. Subclasses implement the protected setters that
 * write position, rotation, scale, camera and texture channel values, plus getChannelsCount and
 * animate.
 */
using com.zenmetor.shared;

public abstract class AnimatableObject : ICDisposable
{
    public enum ChannelType
    {
        CHANNEL_TYPE_POSITION=0,
        CHANNEL_TYPE_ROTATION,
        CHANNEL_TYPE_SCALE,
        CHANNEL_TYPE_CAMERA_FOV, 
        CHANNEL_TYPE_CAMERA_NEAR_CLIP,
        CHANNEL_TYPE_CAMERA_FAR_CLIP,
        CHANNEL_TYPE_TEXTURE_2D_U_OFFSET,
        CHANNEL_TYPE_TEXTURE_2D_V_OFFSET,
        CHANNEL_TYPE_TEXTURE_2D_U_SCALE,
        CHANNEL_TYPE_TEXTURE_2D_V_SCALE,
        CHANNEL_TYPE_TEXTURE_2D_W_ANGLE,
        CHANNEL_TYPE_COMPOSITING_MODE_ALPHA,
        /// <summary>
        /// Not a channel: its value, 12, is the number of channel types listed above it.
        /// </summary>
        CHANNEL_TYPES_COUNT
    };
    public CVector<AnimationInstance> allAnimationInstances = new CVector<AnimationInstance>();

    public int[] channelTotalWeight;

    public AnimatableObject()
    {
        // Set to null here and in Dispose; no array is allocated in this class.
        channelTotalWeight = null;
    }

    public virtual void Dispose()
    {
        channelTotalWeight = null;
    }

    /// <summary>
    /// The instance is registered before it is returned, so later advanceTime calls step it.
    /// </summary>
    public AnimationInstance play(Animation anim, float weight, bool looped = false)
    {
        AnimationInstance animInstance = new AnimationInstance(anim, this);
        animInstance.setWeight(weight);
        animInstance.setLooped(looped);
        allAnimationInstances.AddElement(animInstance);
        return animInstance;
    }

    public void advanceTime(float timeDelta)
    {
        int timeDeltaFixed = Fixed.toFixed(timeDelta);

        for (int i = 0; i < allAnimationInstances.Size(); i++)
        {
            allAnimationInstances.ElementAt(i).advanceTime(timeDeltaFixed);
        }
    }

    protected abstract void setRotationChannelQauternionValue(int channel, QuaternionFixed value);
    protected abstract void setPositionChannelVectorValue(int channel, int[] /* int value[3] */ value);
    protected abstract void setScaleChannelVectorValue(int channel, int[] /* int value[3] */ value);
    protected abstract void setCameraPropertyChannelValue(int channel, int value, byte channelType);
    protected abstract void setTexturePropertyChannelValue(int channel, int value, byte channelType);
    protected abstract int getChannelsCount();
    public abstract void animate();

    
};
