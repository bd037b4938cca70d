/*
 * Reads a channel map from a stream, binds each animation channel to a scene object found in a
 * group by id, and each frame blends the tracks of all active animation instances into one value
 * per channel before writing it to that object. init builds parallel per-channel arrays (target
 * object, type, weight, used flag) and one value array per channel type; the constructor calls it,
 * so every array exists before animate runs. animate works in two passes: the first folds each
 * track of a positive-weight instance into its channel as a weighted running average, and the
 * second hands each used channel's value to the setter for its type. The setters convert
 * fixed-point values to floats and change only the animated property of the target Transformable,
 * Camera or Mesh. Dispose releases the arrays, so animate must not run after it.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

/// <summary>
/// Blends every active animation instance into per-channel values, then writes the results onto the
/// mapped scene objects.
/// </summary>
public class AnimatableSwerveObject : AnimatableObject
{

    /// <summary>
    /// Total channel count read from the stream; it sizes every per-channel array, and valid global
    /// channel indices are 0 to this count minus 1.
    /// </summary>
    protected int totalChannelsCount; // all
    /// <summary>
    /// Type byte of each global channel, copied from the group it was read in; it selects both the
    /// value array and the setter used for that channel.
    /// </summary>
    protected byte[] channelType;
    /// <summary>
    /// Global index of the first channel of each type. Subtracting it from a channel's global index
    /// gives that channel's position inside its type's value array.
    /// </summary>
    protected int[] typedChannelStartIndex;
    /// <summary>
    /// Values are grouped by channel type; a channel's slot is its global index minus
    /// typedChannelStartIndex of its type, multiplied by 3 for vectors.
    /// </summary>
    protected object[][] typedChannelValues;
    // same channels in different animations have to be replaced with one ( with max weight => old totalWeight )
    private Object3D[] channelToObject3DMap;
    /// <summary>
    /// Normalised weight accumulated so far this frame for each channel. It is the running
    /// denominator of the blend and is overwritten by the first track that reaches the channel.
    /// </summary>
    private int[] channelWeight;
    /// <summary>
    /// True once any track has written the channel this frame. The second pass in animate writes
    /// only used channels, so a channel no track reached keeps its object's previous state.
    /// </summary>
    private bool[] channelUsed;

    /// <summary>
    /// Raw projection codes as returned by Camera.getProjection.
    /// </summary>
    private enum CameraProjectionType
    {
        /// <summary>
        /// Compared against the value returned by getProjection in setCameraPropertyChannelValue;
        /// only the Parallel and Perspective members lead to a write.
        /// </summary>
        CameraProjectionType_Generic = 48,
        CameraProjectionType_Parallel = 49,
        CameraProjectionType_Perspective = 50,
        CameraProjectionType_Force_Enum_To_Int = 0x7fffffff
    };


    //---------------------------------------------------------------------------------------------------
    private void init(Group g, JDataInputStream dis)
    {
        // Number of channels consumed so far. It is also the global index of the first channel in
        // the next group.
        int read = 0;
        // The stream format is a total count, then groups of: count, type byte, and that many
        // object ids.
        totalChannelsCount = dis.readShort();

        // All per-channel arrays share this length, and the group counts read below are expected
        // to sum to it.
        channelToObject3DMap = new Object3D[totalChannelsCount];
        channelWeight = new int[totalChannelsCount];
        channelTotalWeight = new int[totalChannelsCount];
        channelUsed = new bool[totalChannelsCount];
        channelType = new byte[totalChannelsCount];
        // One start index and one value array per channel type, indexed by the type byte.
        typedChannelStartIndex = new int[(int) ChannelType.CHANNEL_TYPES_COUNT];
        typedChannelValues = new object[(int) ChannelType.CHANNEL_TYPES_COUNT][];

        // New arrays already hold zero and false. The loop makes the starting state explicit
        // before any group is read.
        for (int i = 0; i < totalChannelsCount; ++i)
        {
            channelWeight[i] = 0;
            channelTotalWeight[i] = 0;
            channelUsed[i] = false;
            channelType[i] = 0;
        }

        // A type with no group in the stream keeps start index 0 and a null value array.
        for (int i = 0; i < (int) ChannelType.CHANNEL_TYPES_COUNT; ++i)
        {
            typedChannelStartIndex[i] = 0;
            typedChannelValues[i] = null;
        }

        // Each pass reads one group and advances read by its count, stopping once the declared
        // total has been reached.
        while (read < totalChannelsCount)
        {
            int channelCurCount = dis.readShort();
            byte channelType_ = (byte) dis.readByte();
            // Assumes each type appears in at most one contiguous group; a second group of the
            // same type would overwrite the start index and the value array.
            typedChannelStartIndex[(int) channelType_] = read;
            // A type byte outside these cases leaves its value array null. Its channels are still
            // mapped, but the default cases in animate never touch them.
            switch ((ChannelType) channelType_)
            {
                case ChannelType.CHANNEL_TYPE_POSITION:
                case ChannelType.CHANNEL_TYPE_SCALE:
                    // Three components per channel; for example, 4 position channels need 12
                    // slots.
                    typedChannelValues[(int) channelType_] = new object[channelCurCount*(int) VectorType.COMPONENT_COUNT];
                    break;
                case ChannelType.CHANNEL_TYPE_ROTATION:
                    // Rotation uses a typed QuaternionFixed array stored in the object[][] slot.
                    // Each slot is filled with an instance here so that the first track can write
                    // into it by reference.
                    typedChannelValues[(int) channelType_] = new QuaternionFixed[channelCurCount];
                    for (int i = 0; i < typedChannelValues[(int) channelType_].Length; i++)
                    {
                        typedChannelValues[(int) channelType_][i] = new QuaternionFixed();
                    }
                    break;
                case ChannelType.CHANNEL_TYPE_CAMERA_FOV:
                case ChannelType.CHANNEL_TYPE_CAMERA_NEAR_CLIP:
                case ChannelType.CHANNEL_TYPE_CAMERA_FAR_CLIP:
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_OFFSET:
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_OFFSET:
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_SCALE:
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_SCALE:
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_W_ANGLE:
                case ChannelType.CHANNEL_TYPE_COMPOSITING_MODE_ALPHA:
                    // Scalar types use one slot per channel. Slots begin null and receive a boxed
                    // int from the first track that reaches the channel; the channelUsed check
                    // makes sure nothing reads them before that.
                    typedChannelValues[(int) channelType_] = new object[channelCurCount];
                    break;
                default:
                    break;
            }
            for (int i = 0; i < channelCurCount; ++i)
            {
                // Each id is looked up in the group passed in, and the result is stored at the
                // channel's global index, read + i.
                int id = dis.readInt();
                // An id that is not found maps to null, and the setters then skip that channel.
                channelToObject3DMap[read + i] = g.find(id);
                // Every channel in the group gets the group's type byte.
                channelType[read + i] = channelType_;
            }
            // A group running past the declared total overflows the per-channel arrays.
            read += channelCurCount;
        }
    }

    //---------------------------------------------------------------------------------------------------
    protected override int getChannelsCount()
    {
        // Returns the count read from the stream in init.
        return totalChannelsCount;
    }

    //---------------------------------------------------------------------------------------------------
    protected override void setRotationChannelQauternionValue(int channel, QuaternionFixed q)
    {
        // The object set by the matrix is then given a zero orientation, so the rotation survives
        // only in the transform.
        Transformable t = (Transformable) channelToObject3DMap[channel];
        if (t != null)
        {
            // Angle 0 with an all-zero axis, applied after the matrix below.
            swvOrientation o = new swvOrientation();
            o.angle = 0;
            o.axis.x = 0;
            o.axis.y = 0;
            o.axis.z = 0;
            float[] matrix = new float[16];
            // Converts the blended quaternion into a 16-entry float matrix, which is loaded into a
            // Transform and set on the object.
            QuaternionFixed.toMatrix(q, matrix);
            Transform tr = new Transform();
            tr.set(matrix);
            t.setTransform(tr);
            t.setOrientation(o.angle, o.axis.x, o.axis.y, o.axis.z);
            tr = null;
        }
    }

    //---------------------------------------------------------------------------------------------------
    protected override void setPositionChannelVectorValue(int channel, int[] value)
    {
        // Casting null gives null, which is skipped. A mapped object that is not a Transformable
        // makes the cast throw.
        Transformable t = (Transformable) channelToObject3DMap[channel];
        if (t != null)
        {
            swvVector3D pos = new swvVector3D();
            // Each fixed-point component is converted to float, and all three are set together,
            // replacing the whole translation.
            pos.x = Fixed.toFloat(value[0]);
            pos.y = Fixed.toFloat(value[1]);
            pos.z = Fixed.toFloat(value[2]);
            t.setTranslation(pos.x, pos.y, pos.z);
        }
    }

    //---------------------------------------------------------------------------------------------------
    protected override void setScaleChannelVectorValue(int channel, int[] value)
    {
        // Same pattern as the position setter, but the three components replace the object's
        // scale.
        Transformable t = (Transformable) channelToObject3DMap[channel];
        if (t != null)
        {
            swvVector3D scale = new swvVector3D();
            scale.x = Fixed.toFloat(value[0]);
            scale.y = Fixed.toFloat(value[1]);
            scale.z = Fixed.toFloat(value[2]);
            t.setScale(scale.x, scale.y, scale.z);
        }
    }

    //---------------------------------------------------------------------------------------------------
    protected override void setCameraPropertyChannelValue(int channel, int value, byte channelType)
    {
        // Camera channels need the mapped object to be a Camera; a null entry is skipped.
        Camera cam = (Camera) channelToObject3DMap[channel];
        if (cam != null)
        {
            // Reads the current projection so that only the animated field changes and the rest
            // are written back as they were.
            float[] table = new float[(int) swvProjectionType.SWV_CP_COUNT];
            // getProjection fills the table with the current projection parameters and returns the
            // projection type code, which is compared with CameraProjectionType below.
            int projectionType = cam.getProjection(table);
            // channelType is the channel's type byte passed in by animate. Only the FOV, near clip
            // and far clip types change a table entry; any other type leaves the table as it was
            // read.
            switch ((ChannelType) channelType)
            {
                case ChannelType.CHANNEL_TYPE_CAMERA_FOV:
                    table[(int) swvProjectionType.SWV_CP_FOV] = Fixed.toFloat(value);
                    break;
                case ChannelType.CHANNEL_TYPE_CAMERA_NEAR_CLIP:
                    table[(int) swvProjectionType.SWV_CP_NEAR] = Fixed.toFloat(value);
                    break;
                case ChannelType.CHANNEL_TYPE_CAMERA_FAR_CLIP:
                    table[(int) swvProjectionType.SWV_CP_FAR] = Fixed.toFloat(value);
                    break;
            }
            // Generic projections are not rewritten.
            switch ((CameraProjectionType) projectionType)
            {
                case CameraProjectionType.CameraProjectionType_Parallel:
                    {
                        // All four parameters are written back, three of them unchanged from
                        // getProjection, so the animated value replaces just one of them.
                        cam.setParallel(table[(int) swvProjectionType.SWV_CP_FOV], table[(int) swvProjectionType.SWV_CP_ASPECT], table[(int) swvProjectionType.SWV_CP_NEAR], table[(int) swvProjectionType.SWV_CP_FAR]);
                    }
                    break;
                case CameraProjectionType.CameraProjectionType_Perspective:
                    {
                        cam.setPerspective(table[(int) swvProjectionType.SWV_CP_FOV], table[(int) swvProjectionType.SWV_CP_ASPECT], table[(int) swvProjectionType.SWV_CP_NEAR], table[(int) swvProjectionType.SWV_CP_FAR]);
                    }
                    break;
            }
        }
    }

    //---------------------------------------------------------------------------------------------------
    protected override void setTexturePropertyChannelValue(int channel, int value, byte channelType)
    {
        // Texture transforms reuse Transformable's translation, scale and orientation.
        Transformable t = (Transformable) channelToObject3DMap[channel];
        // A null entry is skipped; a non-Transformable target makes the cast above throw.
        if (t != null)
        {
            // These structs serve only as buffers. Each case converts one of them to a float
            // array, fills it from the target's current value, converts it back and changes a
            // single component.
            swvVector3D translation = new swvVector3D();
            swvVector3D scale = new swvVector3D();
            swvOrientation orientation = new swvOrientation();
            // Converted once here, since every case below uses the same float value.
            float fValue = Fixed.toFloat(value);
            switch ((ChannelType) channelType)
            {
                // The U offset replaces the translation's x and the V offset its y; the other
                // components are written back as read.
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_OFFSET:
                    {
                        float[] array = (float[]) translation;
                        t.getTranslation(array);
                        translation = (swvVector3D) array;
                        translation.x = fValue;
                        t.setTranslation(translation.x, translation.y, translation.z);
                    }
                    break;
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_OFFSET:
                    {
                        float[] array = (float[]) translation;
                        t.getTranslation(array);
                        translation = (swvVector3D) array;
                        translation.y = fValue;
                        t.setTranslation(translation.x, translation.y, translation.z);
                    }
                    break;
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_SCALE:
                    {
                        float[] array = (float[]) scale;
                        // Scale is read through getScale, so the untouched scale components keep
                        // their current values.
                        t.getScale(array);
                        // there is no scale buffer, but the translation buffer size is no less than scale...
                        scale = (swvVector3D) array;
                        scale.x = fValue;
                        t.setScale(scale.x, scale.y, scale.z);
                    }
                    break;
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_SCALE:
                    {
                        float[] array = (float[]) scale;
                        t.getScale(array);
                        scale = (swvVector3D) array;
                        scale.y = fValue;
                        t.setScale(scale.x, scale.y, scale.z);
                    }
                    break;
                case ChannelType.CHANNEL_TYPE_TEXTURE_2D_W_ANGLE:
                    {
                        // The current orientation is fetched through the same array conversion
                        // used for translation and scale.
                        float[] array = (float[]) orientation;
                        t.getOrientation(array);
                        orientation = (swvOrientation) array;
                        // The W angle always rotates about the z axis.
                        orientation.angle = fValue;
                        orientation.axis.x = 0;
                        orientation.axis.y = 0;
                        orientation.axis.z = 1;
                        t.setOrientation(orientation.angle, orientation.axis.x, orientation.axis.y, orientation.axis.z);
                    }
                    break;
                // Other types, including compositing alpha, do nothing here; animate sends only
                // the five texture types to this method.
                default:
                    break;
            }
        }
    }

    //---------------------------------------------------------------------------------------------------
    public AnimatableSwerveObject(Group skeleton, JDataInputStream map)
    {
        // Every field starts out null or zero, and init then allocates all of them from the
        // stream.
        channelToObject3DMap = null;
        channelWeight = null;
        channelUsed = null;
        totalChannelsCount = 0;
        channelType = null;
        typedChannelStartIndex = null;
        typedChannelValues = null;

        // Reads the whole channel map from the stream and leaves the stream positioned after it.
        init(skeleton, map);
    }

    //---------------------------------------------------------------------------------------------------
    override public void Dispose()
    {
        // Releases each type's value array before dropping the outer array itself.
        for (int i = 0; i < (int) ChannelType.CHANNEL_TYPES_COUNT; i++)
        {
            AnimatableObject.ChannelType t = (AnimatableObject.ChannelType) i;
            if (t == AnimatableObject.ChannelType.CHANNEL_TYPE_ROTATION)
            {
                typedChannelValues[i] = null;
            }
            else
            {
                typedChannelValues[i] = null;
            }
        }
        typedChannelValues = null;

        channelToObject3DMap = null;
        channelWeight = null;
        channelUsed = null;
        channelType = null;
        typedChannelStartIndex = null;

        // The base class is disposed only after this class's own arrays are released.
        base.Dispose();
    }

    //---------------------------------------------------------------------------------------------------
    public override void animate()
    {
        int i, j;
        // Flags are reset every frame, so the first contributing track overwrites a channel and
        // later ones blend into it.
        for (i = 0; i < totalChannelsCount; ++i)
            channelUsed[i] = false;
        // Instances are processed in list order. The first track to reach a channel seeds it, and
        // later tracks blend into that value.
        int animationsCount = allAnimationInstances.Size();
        for (i = 0; i < animationsCount; ++i)
        {
            AnimationInstance curAnimationInstance = allAnimationInstances.ElementAt(i);
            Animation curAnimation = curAnimationInstance.animation;
            // Each instance carries its own time, so the tracks of one animation are all sampled
            // at that time.
            int curAnimationTime = curAnimationInstance.animationTime;
            int curTracksCount = curAnimation.getTracksCount();
            for (j = 0; j < curTracksCount; ++j)
            {
                // Instances with zero or negative weight contribute nothing.
                if (curAnimationInstance.weight > 0)
                {
                    // The track's target is a global channel index into the arrays built by init.
                    int curTrackTargetChannelIndex = curAnimation.getTrackTargetChannelIndex(j);
                    // Channels with no total weight are skipped, which also avoids dividing by
                    // zero below.
                    if (channelTotalWeight[curTrackTargetChannelIndex] > 0)
                    {
                        byte curTrackTargetChannelType = channelType[curTrackTargetChannelIndex];
                        switch ((AnimatableObject.ChannelType) curTrackTargetChannelType)
                        {
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_ROTATION:
                                {
                                    QuaternionFixed[] curTargetChannelRotation = (QuaternionFixed[]) (typedChannelValues[(int) curTrackTargetChannelType]);
                                    // Position inside the rotation array. For example, if rotation
                                    // channels start at global index 10, channel 12 is slot 2.
                                    int index = curTrackTargetChannelIndex - typedChannelStartIndex[(int) curTrackTargetChannelType];
                                    // Each weight is normalised by the channel's total weight in
                                    // fixed point.
                                    int weight = Fixed.div(curAnimationInstance.weight, channelTotalWeight[curTrackTargetChannelIndex]);
                                    // Already seeded this frame, so the new sample is blended into
                                    // the stored rotation rather than replacing it.
                                    if (channelUsed[curTrackTargetChannelIndex])
                                    {
                                        QuaternionFixed q = new QuaternionFixed();
                                        // A fresh quaternion receives this track's sample, so the
                                        // accumulated value stays intact until the blend.
                                        curAnimation.getInterpolatedQuaternion(j, curAnimationTime, ref q);
                                        // The accumulated weight plus this track's share becomes
                                        // the new denominator and is stored below, even when it is
                                        // zero.
                                        int weightTotal = weight + channelWeight[curTrackTargetChannelIndex];
                                        if (weightTotal != 0) {
                                            // A running average: the new track's share is k = w /
                                            // (w + accumulated). With two equal weights, k is 0.5
                                            // on the second track.
                                            int k = Fixed.div(weight, weightTotal);
                                            // Flips q into the same hemisphere (times -1, the same
                                            // rotation) so the blend takes the short arc.
                                            if (QuaternionFixed.dot(curTargetChannelRotation[index], q) < 0)
                                                QuaternionFixed.mul(q, new QuaternionFixed(-4096, 0, 0, 0));
                                            QuaternionFixed.interpolate(curTargetChannelRotation[index], q, k);
                                        }
                                        channelWeight[curTrackTargetChannelIndex] = weightTotal;
                                    }
                                    else
                                    {
                                        // The first track writes its sample straight into the
                                        // preallocated slot by reference, and its weight becomes
                                        // the starting accumulated weight.
                                        curAnimation.getInterpolatedQuaternion(j, curAnimationTime, ref curTargetChannelRotation[index]);
                                        channelWeight[curTrackTargetChannelIndex] = weight;
                                        channelUsed[curTrackTargetChannelIndex] = true;
                                    }
                                    typedChannelValues[(int) curTrackTargetChannelType] = curTargetChannelRotation;
                                }
                                break;
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_POSITION:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_SCALE:
                                {
                                    object[] curTargetChannelValues = typedChannelValues[(int) curTrackTargetChannelType];
                                    // Vector slots are three wide. For example, if scale channels
                                    // start at 5, channel 7 is slot 2 and its components sit at 6,
                                    // 7 and 8.
                                    int index = (curTrackTargetChannelIndex - typedChannelStartIndex[(int) curTrackTargetChannelType])*(int) VectorType.COMPONENT_COUNT;
                                    int[] buffer = new int[(int) VectorType.COMPONENT_COUNT];
                                    // The track fills the three-component buffer with its
                                    // interpolated vector.
                                    curAnimation.getInterpolatedVector(j, curAnimationTime, ref buffer);
                                    int weight = Fixed.div(curAnimationInstance.weight, channelTotalWeight[curTrackTargetChannelIndex]);
                                    if (channelUsed[curTrackTargetChannelIndex])
                                    {
                                        int weightTotal = weight + channelWeight[curTrackTargetChannelIndex];
                                        if (weightTotal != 0)
                                        {
                                            // With normalised weights 0.25 and 0.75, the second
                                            // track gives k = 0.75/1.0 = 0.75, so stored values 0
                                            // and 8 blend to 0 + (8 - 0)*0.75 = 6, the weighted
                                            // mean.
                                            int k = Fixed.div(weight, weightTotal);
                                            curTargetChannelValues[index] = (int) curTargetChannelValues[index] + Fixed.mul((int) buffer[0] - (int) curTargetChannelValues[index], k);
                                            ++index;
                                            curTargetChannelValues[index] = (int) curTargetChannelValues[index] + Fixed.mul((int) buffer[1] - (int) curTargetChannelValues[index], k);
                                            ++index;
                                            curTargetChannelValues[index] = (int) curTargetChannelValues[index] + Fixed.mul((int) buffer[2] - (int) curTargetChannelValues[index], k);
                                        }
                                        channelWeight[curTrackTargetChannelIndex] = weightTotal;
                                    }
                                    else
                                    {
                                        // The first track copies its three components in and marks
                                        // the channel as used.
                                        curTargetChannelValues[index++] = buffer[0];
                                        curTargetChannelValues[index++] = buffer[1];
                                        curTargetChannelValues[index] = buffer[2];
                                        channelWeight[curTrackTargetChannelIndex] = weight;
                                        channelUsed[curTrackTargetChannelIndex] = true;
                                    }
                                    typedChannelValues[(int) curTrackTargetChannelType] = curTargetChannelValues;
                                }
                                break;
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_CAMERA_FOV:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_CAMERA_NEAR_CLIP:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_CAMERA_FAR_CLIP:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_OFFSET:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_OFFSET:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_SCALE:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_SCALE:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_TEXTURE_2D_W_ANGLE:
                            case AnimatableObject.ChannelType.CHANNEL_TYPE_COMPOSITING_MODE_ALPHA:
                                {
                                    object[] curTargetChannelValues = typedChannelValues[(int) curTrackTargetChannelType];
                                    int index = curTrackTargetChannelIndex - typedChannelStartIndex[(int) curTrackTargetChannelType];
                                    // Scalar channels sample a single fixed-point value per track.
                                    int curValue = curAnimation.getInterpolatedValue(j, curAnimationTime);
                                    int weight = Fixed.div(curAnimationInstance.weight, channelTotalWeight[curTrackTargetChannelIndex]);
                                    if (channelUsed[curTrackTargetChannelIndex])
                                    {
                                        int weightTotal = weight + channelWeight[curTrackTargetChannelIndex];
                                        if (weightTotal != 0)
                                        {
                                            int k = Fixed.div(weight, weightTotal);
                                            // Same running average as the vectors, applied to one
                                            // component.
                                            curTargetChannelValues[index] = (int) curTargetChannelValues[index] + Fixed.mul(curValue - (int) curTargetChannelValues[index], k);
                                        }
                                        channelWeight[curTrackTargetChannelIndex] = weightTotal;
                                    }
                                    else
                                    {
                                        // Stored boxed as an int; later blends and the second pass
                                        // unbox it.
                                        curTargetChannelValues[index] = curValue;
                                        channelWeight[curTrackTargetChannelIndex] = weight;
                                        channelUsed[curTrackTargetChannelIndex] = true;
                                    }
                                    typedChannelValues[(int) curTrackTargetChannelType] = curTargetChannelValues;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }
        // Second pass: pushes each blended channel value to its scene object.
        for (j = 0; j < totalChannelsCount; ++j)
        {
            // Only channels written in the first pass are pushed to their objects this frame.
            if (channelUsed[j] == true)
            {
                byte curTrackTargetChannelType = channelType[j];
                // Slot inside the type's value array, worked out as in the first pass.
                int i1 = j - typedChannelStartIndex[(int) curTrackTargetChannelType];
                Object[] curTargetChannelValues = typedChannelValues[(int) curTrackTargetChannelType];
                switch ((ChannelType) curTrackTargetChannelType)
                {
                    case ChannelType.CHANNEL_TYPE_ROTATION:
                        {
                            setRotationChannelQauternionValue(j, ((QuaternionFixed[]) curTargetChannelValues)[i1]);
                        }
                        break;
                    case ChannelType.CHANNEL_TYPE_POSITION:
                    case ChannelType.CHANNEL_TYPE_SCALE:
                        {
                            // Turns the slot into the index of its first component; the next two
                            // components follow it.
                            i1 *= (int) VectorType.COMPONENT_COUNT;
                            Object[] obj = curTargetChannelValues;
                            int[] buff = new int[]
                                                {
                                                    (int) obj[i1],
                                                    (int) obj[i1 + 1],
                                                    (int) obj[i1 + 2]
                                                };
                            switch ((ChannelType) curTrackTargetChannelType)
                            {
                                case ChannelType.CHANNEL_TYPE_POSITION:
                                    {
                                        setPositionChannelVectorValue(j, buff);
                                    }
                                    break;
                                case ChannelType.CHANNEL_TYPE_SCALE:
                                    {
                                        setScaleChannelVectorValue(j, buff);
                                    }
                                    break;
                            }
                            curTargetChannelValues = obj;
                        }
                        break;
                    case ChannelType.CHANNEL_TYPE_CAMERA_FOV:
                    case ChannelType.CHANNEL_TYPE_CAMERA_NEAR_CLIP:
                    case ChannelType.CHANNEL_TYPE_CAMERA_FAR_CLIP:
                        // The blended raw fixed-point value is passed on, and the setter converts
                        // it.
                        setCameraPropertyChannelValue(j, (int) curTargetChannelValues[i1], curTrackTargetChannelType);
                        break;

                    case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_OFFSET:
                    case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_OFFSET:
                    case ChannelType.CHANNEL_TYPE_TEXTURE_2D_U_SCALE:
                    case ChannelType.CHANNEL_TYPE_TEXTURE_2D_V_SCALE:
                    case ChannelType.CHANNEL_TYPE_TEXTURE_2D_W_ANGLE:
                        // The type byte lets the texture setter pick the one property to change.
                        setTexturePropertyChannelValue(j, (int) curTargetChannelValues[i1], curTrackTargetChannelType);
                        break;

                    case ChannelType.CHANNEL_TYPE_COMPOSITING_MODE_ALPHA:
                        {
                            // Alpha channels need a Mesh target; a null entry is skipped.
                            Mesh target = (Mesh) channelToObject3DMap[j];
                            if (target != null)
                            {
                                int f = (int) curTargetChannelValues[i1];
                                // Alpha is fixed point where 4096 is 1.0; it is clamped to 0..4096
                                // and the mesh is hidden when the value is 0.
                                if (f > 4096)
                                    f = 4096;
                                else if (f < 0)
                                    f = 0;

                                // Rendering is turned off exactly when the clamped value is 0, and
                                // it is set every frame the channel is used.
                                target.setRenderingEnable((f != 0));

                                // The clamped value is converted to float before being set as the
                                // mesh's alpha factor.
                                float falpha = Fixed.toFloat(f);

                                target.setAlphaFactor(falpha);
                                // The parent gets a boosted alpha, capped at 1, and stays visible
                                // from a mesh alpha of about 0.004 upward.
                                falpha += 0.49607843F;

                                if (falpha > 1.0f)
                                    falpha = 1.0f;

                                Node n = target.getParent();
                                // Assumes the mesh has a parent; a parentless target throws here.
                                n.setAlphaFactor(falpha);
                                // The parent is rendered only while its boosted alpha is at least
                                // 0.5.
                                n.setRenderingEnable((falpha >= 0.5f));
                            }
                        }
                        break;
                }
                typedChannelValues[(int) curTrackTargetChannelType] = curTargetChannelValues;
            }
        }
    }
}
