/*
 * Holds keyframed animation clips read from a binary stream and samples them at a given time. load
 * reads a header and then, for each clip, its name, start and end times, optional named events and
 * a set of channels. Packed key times and values are turned into fixed-point int arrays held by
 * the private track type. Each clip is built through the private constructor, which trims the name
 * and stores a 30-bit hash of it so clips in a vector can later be found by hash or by name. The
 * three getInterpolated methods wrap looped time, clamp to the first or last key, and otherwise
 * binary-search the key times and blend between the two surrounding keys.
 */
using System;
using com.zenmetor.shared;

public class AnimationImpl:Animation
{
  /// <summary>
  /// One channel's keys as parallel arrays indexed by key number. m_time holds the fixed-point key
  /// times, which the binary search expects in ascending order, and m_x holds the scalar value or
  /// first component. m_y, m_z and m_w_angle are allocated only for the channel types that use them
  /// and stay null otherwise.
  /// </summary>
  private class AnimationTrack : ICDisposable
  {
    public AnimationTrack(int[] time, int[] x, int[] y, int[] z, int[] w_angle, int targetChannelIndex, uint keysCount, int duration, bool isLooped)
    {
      m_time = time;
      m_x = x;
      m_y = y;
      m_z = z;
      m_w_angle = w_angle;
      m_targetChannelIndex = targetChannelIndex;
      m_keysCount = keysCount;
      m_duration = duration;
      m_is_looped = isLooped;
    }
    /// <summary>
    /// Drops only the array references; the count, duration, target index and loop flag keep their
    /// values.
    /// </summary>
    public void Dispose()
    {
      m_time = null;
      m_x = null;
      m_y = null;
      m_z = null;
      m_w_angle = null;
    }
    public int[] m_time;
    public int[] m_x;
    public int[] m_y;
    public int[] m_z;
    public int[] m_w_angle;

    public int m_targetChannelIndex;
    /// <summary>
    /// Sampling reads indexes 0 and m_keysCount - 1 without a check, so every sampled track needs
    /// at least one key.
    /// </summary>
    public uint m_keysCount;
    /// <summary>
    /// Per-track length in fixed point, read from the channel record and used as the modulo for
    /// looped tracks; it is separate from the clip duration.
    /// </summary>
    public int m_duration;
    public bool m_is_looped;
  }

  private AnimationTrack[] m_animTracks;
  private int m_duration;
  private string m_name;
  /// <summary>
  /// Hash of m_name from getSwerveID, matched by getAnimationBySwerveID.
  /// </summary>
  private int m_nameSwerveID;
  private int m_animTracksCount;

  private AnimationImpl(AnimationTrack[] animTracks, ref string name, int startTime, int endTime, int animTracksCount)
  {
    // Strip off a trailing NULL
    //
    // PROBLEM: When compiling animations, utf names sometimes contain a null on the end,
    // so when comparing names, even if the rest of the bytes are the same, they would not match because
    // of the additional null
    if (name.EndsWith("\0", StringComparison.Ordinal))
    {
      // Only one trailing NUL is removed, and because name is passed by ref the caller's variable
      // also sees the shortened string.
      name = name.Substring(0, name.Length - 1);
    }

    m_animTracks = animTracks;
    // End minus start, with both already converted to fixed point by load.
    m_duration = endTime - startTime;
    m_name = name;
    // Hashed after trimming, so a lookup by the name without its NUL finds this clip.
    m_nameSwerveID = getSwerveID(name);
    m_animTracksCount = animTracksCount;
  }

  /// <summary>
  /// Reads one signed packed component and scales it to roughly -1..1. With one byte per pack, 127
  /// gives 1.0 and -128 gives about -1.008; any other pack size reads a 16-bit short and divides it
  /// by 32767, so 16384 gives about 0.5.
  /// </summary>
  private static float unpackValue(JDataInputStream dis, int bytesPerPack)
  {
    if(bytesPerPack != 1)
    {
      return (float)(dis.readShort()) / Int16.MaxValue;
    }
    else
    {
      return (float)((sbyte)dis.readByte()) / sbyte.MaxValue;
    }
  }

  /// <summary>
  /// Walks the name from its last character to its first, folding each char's low byte into a
  /// 32-bit multiply-and-add accumulator that wraps on overflow. The final mask keeps the low 30
  /// bits, so IDs lie in 0..0x3FFFFFFF. Characters that differ only above their low byte hash
  /// alike.
  /// </summary>
  private static int getSwerveID(string name)
  {
    int result = 0;
    int length = name.Length;
    for(int i = length - 1; i >=0; --i)
    {
      result = result * 1664525 + (int)1013904223 + (name[i] & 0xFF);
    }

    return CMath.Abs(result) & 0x3fffffff;
  }

  public override float getDuration()
  {	
    return Fixed.toFloat(m_duration);
  }

  /// <summary>
  /// Returns the largest index i in [left, right) with array[i] &lt;= value, given ascending times
  /// and array[left] &lt;= value &lt; array[right]. Example: times {0, 10, 20, 30}, left 0, right
  /// 3, value 25. Middle 1 moves left to 1, middle 2 moves left to 2, the loop ends and 2 is
  /// returned, so the keys at 20 and 30 bracket the time.
  /// </summary>
  private int binarySearch(int[] array, int left, int right, int value)
  {
    while(left < right - 1)
    {
      int middle = (left + right) >> 1;

      if(value >= array[middle])
      {
        left = middle;
      }
      else
      {
        right = middle;
      }
    }
    return left;
  }


  public override void getInterpolatedQuaternion(int trackIndex, int time, ref QuaternionFixed quat)
  {
    AnimationTrack track = m_animTracks[trackIndex];

    // Looped tracks map time into [0, m_duration) by remainder. A negative time stays negative
    // under C#'s % and so lands in the first-key clamp below.
    if(track.m_is_looped)
    {
      time = time % track.m_duration;
    }
    // Times before the first key hold the first key, and times at or past the last key hold the
    // last one, so binarySearch only runs when time lies strictly inside the key range.
    if(time < track.m_time[0])
    {
      QuaternionFixed.set(quat, track.m_w_angle[0], track.m_x[0], track.m_y[0], track.m_z[0]);
      return;
    }

    int lastTimePos = (int)(track.m_keysCount - 1);
    if(time >= track.m_time[lastTimePos])
    {
      QuaternionFixed.set(quat, track.m_w_angle[lastTimePos], track.m_x[lastTimePos], track.m_y[lastTimePos], track.m_z[lastTimePos]);
      return;
    }

    // The search range [0, lastTimePos) leaves out the last key, so index + 1 is always a real
    // key.
    int index = binarySearch(track.m_time, 0, lastTimePos, time);
    int xtime = track.m_time[index];
    if(time == xtime)
    {
      QuaternionFixed.set(quat, track.m_w_angle[index], track.m_x[index], track.m_y[index], track.m_z[index]);
      return;
    }
    else
    {
      int nextIndex = index+1;
      QuaternionFixed quatNext = new QuaternionFixed();

      // t is the fixed-point fraction of the way from key index to key index + 1; the clamps above
      // keep the numerator below the divisor.
      int t = Fixed.div(time - xtime ,
                        track.m_time[nextIndex] - xtime ); // normalized

      QuaternionFixed.set(quat, track.m_w_angle[index], track.m_x[index], track.m_y[index], track.m_z[index]);
      QuaternionFixed.set(quatNext, track.m_w_angle[nextIndex], track.m_x[nextIndex], track.m_y[nextIndex], track.m_z[nextIndex]);

      // A negative dot product means the two keys lie in opposite hemispheres of the quaternion
      // sphere, and in that case quatNext is adjusted before the blend.
      if (QuaternionFixed.dot(quat, quatNext) < 0)
      {
        QuaternionFixed.inverse(quatNext);
      }

      QuaternionFixed.interpolate(quat, quatNext, t);
    }
  }

  /// <summary>
  /// Uses the same wrapping, clamping and search as getInterpolatedQuaternion but blends x, y and z
  /// linearly into the caller's array, which needs at least three elements.
  /// </summary>
  public override void getInterpolatedVector(int trackIndex, int time, ref int[] retVal)
  {
    AnimationTrack track = m_animTracks[trackIndex];

    if(track.m_is_looped)
    {
      time = time % track.m_duration;
    }
    if(time < track.m_time[0])
    {
      retVal[0] = track.m_x[0];
      retVal[1] = track.m_y[0];
      retVal[2] = track.m_z[0];
      return;
    }

    int lastTimePos = (int)(track.m_keysCount - 1);
    if(time >= track.m_time[lastTimePos])
    {
      retVal[0] = track.m_x[lastTimePos];
      retVal[1] = track.m_y[lastTimePos];
      retVal[2] = track.m_z[lastTimePos];
      return;
    }

    int index = binarySearch(track.m_time, 0, lastTimePos, time);
    int xtime = track.m_time[index];
    if(time == xtime)
    {
      retVal[0] = track.m_x[index];
      retVal[1] = track.m_y[index];
      retVal[2] = track.m_z[index];
      return;
    }
    else
    {
      int nextIndex = index+1;
      // Example: keys at times 20 and 30 with x values 100 and 200, sampled at 25. The fraction is
      // fixed-point 0.5, so retVal[0] becomes 100 + 100 * 0.5 = 150, with all values in the same
      // fixed-point format.
      int nextValueDiv = Fixed.div(time - xtime,            // time - key.time1
                                   track.m_time[nextIndex] - xtime); // key.time2 - key.time1

      int prevx = track.m_x[index];
      int prevy = track.m_y[index];
      int prevz = track.m_z[index];

      retVal[0] = prevx + (Fixed.mul(track.m_x[nextIndex] - prevx, nextValueDiv));
      retVal[1] = prevy + (Fixed.mul(track.m_y[nextIndex] - prevy, nextValueDiv));
      retVal[2] = prevz + (Fixed.mul(track.m_z[nextIndex] - prevz, nextValueDiv));
    }
  }

  /// <summary>
  /// Scalar form of the same sampling, reading m_x only, for channels such as the camera and
  /// texture parameters that load one value per key.
  /// </summary>
  public override int getInterpolatedValue(int trackIndex, int time)
  {
    AnimationTrack track = m_animTracks[trackIndex];

    if(track.m_is_looped)
    {
      time = time % track.m_duration;
    }

    int value = 0;

    if(time < track.m_time[0])
    {
      value = track.m_x[0];
    }
    else
    {
      int lastTimePos = (int)(track.m_keysCount - 1);

      if(time >= track.m_time[lastTimePos])
      {
        value = track.m_x[lastTimePos];
      }
      else
      {
        int index = binarySearch(track.m_time, 0, lastTimePos, time);
        int xtime = track.m_time[index];

        if(time == xtime)
        {
          value = track.m_x[index];
        }
        else
        {
          int nextIndex = index+1;

          int nextValueDiv = Fixed.div(time - xtime,            // time - key.time1
                                       track.m_time[nextIndex] - xtime); // key.time2 - key.time1

          int prevx = track.m_x[index];
          value = prevx + (Fixed.mul(track.m_x[nextIndex] - prevx, nextValueDiv));
        }
      }
    }
    return value;
  }

  public override int getTracksCount()
  {
    return m_animTracksCount;
  }

  public override int getTrackTargetChannelIndex(int trackIndex)
  {
    return m_animTracks[trackIndex].m_targetChannelIndex;
  }

  /// <summary>
  /// Per-track fixed-point length, unlike getDuration(), which converts the clip's end minus start
  /// to float.
  /// </summary>
  protected override int getDuration(int trackIndex)
  {
    return m_animTracks[trackIndex].m_duration;
  }

  /// <summary>
  /// Clears the track references without calling each track's own Dispose, then calls the base
  /// Dispose.
  /// </summary>
  public override void Dispose()
  {
    for(int i = 0; i < m_animTracksCount; ++i)
    {
      m_animTracks[i] = null;
    }
    m_animTracks = null;

    m_name = null;

    base.Dispose();
  }


	/// <summary>
	/// Reads all clips in one pass and appends each one to objectAnimations. The header is an int
	/// object type, a byte packed-value width and a short clip count, followed by each clip's
	/// fields in exactly the order read below.
	/// </summary>
	public static void load(JDataInputStream dis, ref CVector<AnimationImpl> objectAnimations)
	{
		int animatableObjectType = (int)dis.readInt();
		// Passed to unpackValue as bytesPerPack: 1 selects signed-byte packing, and any other
		// value selects 16-bit shorts.
		int systemByteSize = (int)dis.readByte();
		int animationNameCount = (int)dis.readShort();
		for (int i = 0; i < animationNameCount; i++)
		{
            string animationName = dis.readUTF();
			
            // load animation timings
			int startTime = Fixed.toFixed( (int)dis.readInt() );
			int endTime = Fixed.toFixed( (int)dis.readInt() );
			uint duration = (uint)(Fixed.trunc(endTime - startTime));
			// Key times are stored as unsigned 16-bit values, so for clips longer than 65535 units
			// each stored time is multiplied by duration / 65535. Example: a duration of 131070
			// gives a factor of 2.0, so a stored time of 1000 loads as 2000.
			float durationAdjustment = duration <= UInt16.MaxValue ? 1.0f : (float)duration/UInt16.MaxValue;

            // load the animation event timings
			ushort animationEventCount = (ushort)dis.readUnsignedShort();
			CVector<float> animationEventTimes = new CVector<float>();
			CVector<string> animationEventNames = new CVector<string>();
			if(animationEventCount > 0)
			{
				for(int j = 0; j < animationEventCount; j++)
				{
          int animationEventTime = dis.readInt();
          string animationEventName = dis.readUTF();

					animationEventTimes.AddElement(animationEventTime);
					animationEventNames.AddElement(animationEventName);
				}
			}

            // load animation channels
            
      ushort animationChannelCount = (ushort)dis.readShort();

			AnimationTrack[] animTracks = new AnimationTrack[animationChannelCount];
			int animTrackIndex;
			for (animTrackIndex = 0; animTrackIndex < animationChannelCount; animTrackIndex++)
			{
				animTracks[animTrackIndex] = null;
			}

			for (animTrackIndex = 0; animTrackIndex < animationChannelCount; animTrackIndex++)
			{
				// Each channel record holds a short target index, a byte type, an int duration
				// converted to fixed point, a byte loop flag and a short key count, followed by
				// key data whose layout depends on the type.
				int targetChannelIndex = (int)dis.readShort();
				int channelType = (int)dis.readByte();
				int channelDuration = Fixed.toFixed((int)dis.readInt());

				// Check to see if the animation will wrap:
				bool isLooped = dis.readByte() != 0;

        int keyCount = (int)dis.readShort();

				int[] channelTimes = new int[keyCount];
				int[] channelX = new int[keyCount];
				int[] channelY = null;
				int[] channelZ = null;
				int[] channelW = null;

				switch ((AnimatableObject.ChannelType)channelType)
				{
					case AnimatableObject.ChannelType.CHANNEL_TYPE_ROTATION:	// w, x, y, z
						channelY = new int[keyCount];
						channelZ = new int[keyCount];
						channelW = new int[keyCount];
						// Fixed-point Euler axis/angle.
						// (x, y, z) = axis, W = angle
						for (int j = 0; j < keyCount; j++)
						{
							// Each rotation key is a time followed by four packed components,
							// angle first, each scaled by unpackValue before the fixed-point
							// conversion.
							int animTrackTimeInMS = (int)( (float)dis.readUnsignedShort()*durationAdjustment );	// time
							channelTimes[j] = Fixed.toFixed( animTrackTimeInMS );
							channelW[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) );	// angle
							channelX[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) );	// axis x
							channelY[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) );	// axis y
							channelZ[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) );	// axis z
						}
						break;
					case AnimatableObject.ChannelType.CHANNEL_TYPE_POSITION:
					case AnimatableObject.ChannelType.CHANNEL_TYPE_SCALE:							// x, y, z
						{
              channelY = new int[keyCount];
              channelZ = new int[keyCount];

							// The max/min pair comes before the keys. Scale keys are packed values
							// mapped as value * maxValue + minValue, while position keys are raw
							// floats offset by minValue only.
							float maxValue = dis.readFloat();
							float minValue = dis.readFloat();

							for (int j = 0; j < keyCount; ++j)
							{
								channelTimes[j] = Fixed.toFixed( (int)( dis.readUnsignedShort()*durationAdjustment ) );	// time

								if (channelType == (int)(AnimatableObject.ChannelType.CHANNEL_TYPE_POSITION))	// backwards compatibility
								{
									channelX[j] = Fixed.toFixed( dis.readFloat() + minValue );
									channelY[j] = Fixed.toFixed( dis.readFloat() + minValue );
									channelZ[j] = Fixed.toFixed( dis.readFloat() + minValue );
								}
								else
								{
									channelX[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) * maxValue + minValue );
									channelY[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) * maxValue + minValue );
									channelZ[j] = Fixed.toFixed( unpackValue(dis, systemByteSize) * maxValue + minValue );
								}
							}
							break;
						}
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
						  // Single-value channels store one packed component per key, mapped by
						  // the same max/min rule and kept in m_x alone.
						  float maxValue = dis.readFloat();
						  float minValue = dis.readFloat();
						  for (int j = 0; j < keyCount; j++)
						  { 
							  float animTrackTimeInMS = dis.readUnsignedShort() * durationAdjustment;
							  float animTrackValue = unpackValue(dis, systemByteSize) * maxValue + minValue;
							  channelTimes[j] = Fixed.toFixed( animTrackTimeInMS );
							  channelX[j] = Fixed.toFixed( animTrackValue );
						  }
						  break;
						}
				}

				// Assign data to a track
				animTracks[animTrackIndex] = new AnimationTrack(channelTimes, channelX, channelY, channelZ, channelW, targetChannelIndex, (uint)keyCount, channelDuration, isLooped);
			}

			// The constructor may shorten animationName through ref before storing and hashing it.
			AnimationImpl retAnimation = new AnimationImpl(animTracks, ref animationName, startTime, endTime, (int)animationChannelCount);
	      
			if(!animationEventTimes.IsEmpty())
			{
        retAnimation.setEvents(ref animationEventTimes, ref animationEventNames, animationEventCount);
        animationEventNames.RemoveAllElements();
      }

			objectAnimations.AddElement(retAnimation);
		}
	}

  /// <summary>
  /// Linear scan that returns the first clip whose hash matches, or null if none does; two names
  /// that hash alike can't be told apart here.
  /// </summary>
  public static AnimationImpl getAnimationBySwerveID(int animSwerveID, ref CVector<AnimationImpl> anims)
  {
    AnimationImpl retVal = null;

    for(int i = 0; i < anims.Size(); i++)
    {
      if(anims.ElementAt(i).m_nameSwerveID == animSwerveID)
      {
        retVal = anims.ElementAt(i);
        break;
      }
    }
    return retVal;
  }

  /// <summary>
  /// Uses the constructor's hash, so the name must match the stored one after its trailing NUL was
  /// trimmed.
  /// </summary>
  public static AnimationImpl getAnimationByName(string name, ref CVector<AnimationImpl> anims)
  {
    return getAnimationBySwerveID(getSwerveID(name), ref anims);
  }

  public override string getName()
  {
    return m_name;
  }
}
