/*
 * Stores an animation curve as timestamped keyframes and samples it for animation tracks; each
 * keyframe is a float array whose first componentCount entries are its value. Keys come from
 * ReadContent, from the public constructor plus setKeyframe, or from the copy constructor.
 * SampleAnimation maps world time through the track or its controller, finds the surrounding keys
 * in the valid range and adds a weighted interpolated value to the caller's array. Before that it
 * lazily runs preProcess, which checks timestamp order, normalizes quaternion keys and stores
 * SPLINE or SQUAD tangents after each value. Edits inside the valid range clear that cached state.
 * A valid range whose first index is above its last wraps past the list's end.
 */
using Microsoft.Xna.Framework.Content;
using System;
using System.Text;
using System.Collections.Generic;
using Support;

namespace com.zenmetor.m3g
{
  public class KeyframeSequence : Object3D
  {
    /// <summary>
    /// The interpolation codes run from 176 to 180 with no gaps. The constructor's range check and
    /// INTERP_STRINGS, indexed by interpolation - LINEAR, both depend on that order.
    /// </summary>
    public const int LINEAR = 176;
    public const int SLERP = 177;
    public const int SPLINE = 178;
    public const int SQUAD = 179;
    public const int STEP = 180;
    /// <summary>
    /// The repeat modes 192 and 193 index REPEAT_MODE_STRINGS as repeatMode - CONSTANT, so they
    /// must stay adjacent.
    /// </summary>
    public const int CONSTANT = 192;
    public const int LOOP = 193;
    [ContentSerializer(ElementName = "Interpolation")]
    private int interpolation;
    [ContentSerializer(ElementName = "RepeatMode")]
    private int repeatMode;
    [ContentSerializer(ElementName = "Duration")]
    private int duration;
    [ContentSerializer(ElementName = "ValidRangeFirst")]
    private int validRangeFirst;
    [ContentSerializer(ElementName = "ValidRangeLast")]
    private int validRangeLast;
    [ContentSerializer(ElementName = "ComponentCount")]
    private int componentCount;
    /// <summary>
    /// Each array holds componentCount values, or three times that once SPLINE or SQUAD tangents
    /// are stored. The layout is the value, then the outgoing tangent at offset componentCount,
    /// then the incoming tangent at offset 2 * componentCount.
    /// </summary>
    [ContentSerializer(ElementName = "Keyframes")]
    private List<Keyframe> keyframes;
    /// <summary>
    /// Excluded from serialization. It is set only by preProcess and tells SampleAnimation that
    /// ordering checks, normalization and tangents are current.
    /// </summary>
    [ContentSerializerIgnore]
    private bool preProcessed;
    /// <summary>
    /// Fields are read after the base class's fields in a fixed order: six ints, a keyframe count,
    /// then for each keyframe a time, a value count and that many floats. Keyframes are appended to
    /// the existing list, so the list must already be allocated, as the internal constructor does.
    /// Each value array keeps whatever length the stream gives.
    /// </summary>
    internal override void ReadContent(ContentReader input)
    {
        base.ReadContent(input);
        interpolation = input.ReadInt32();
        repeatMode = input.ReadInt32();
        duration = input.ReadInt32();
        validRangeFirst = input.ReadInt32();
        validRangeLast = input.ReadInt32();
        componentCount = input.ReadInt32();
        int numKeyframes = input.ReadInt32();
        for (int i = 0; i < numKeyframes; i++)
        {
          int time = input.ReadInt32();
          int numVals = input.ReadInt32();
          float[] values = new float[numVals];
          for (int j = 0; j < numVals; j++)
          {
            values[j] = input.ReadSingle();
          }
          keyframes.Add(new Keyframe(time, values));
        }
    }
    /// <summary>
    /// Sets STEP and CONSTANT defaults and allocates the empty keyframe list that ReadContent
    /// appends to.
    /// </summary>
    internal KeyframeSequence()
    {
      interpolation = STEP;
      repeatMode = CONSTANT;
      duration = 0;
      validRangeFirst = 0;
      validRangeLast = 0;
      componentCount = 0;
      keyframes = new List<Keyframe>();
      preProcessed = false;
    }
    /// <summary>
    /// Allocates numKeyframes keyframes at time 0 with zeroed values, and the valid range covers
    /// all of them. Duration stays 0, so setDuration must be called before SampleAnimation, which
    /// throws while duration is 0 or less.
    /// </summary>
    public KeyframeSequence(int numKeyframes, int numComponents, int interpolation)
    {
      if (numKeyframes <= 0)
      {
        throw new ArgumentOutOfRangeException("numKeyframes");
      }
      if (numComponents <= 0)
      {
        throw new ArgumentOutOfRangeException("numComponents");
      }
      // Because the codes are contiguous, exactly the five interpolation types pass this check;
      // for example, 175 and 181 throw.
      if ((interpolation < LINEAR) || (interpolation > STEP))
      {
        throw new ArgumentOutOfRangeException("interpolation");
      }
      this.keyframes = new List<Keyframe>(numKeyframes);
      this.componentCount = numComponents;
      this.interpolation = interpolation;
      this.repeatMode = CONSTANT; // default

      int keyframeValueCount = componentCount;

      // extra slots needed to store spline tangents
      if ((this.interpolation == SPLINE) || (this.interpolation == SQUAD))
      {
        // For example, 4 components under SQUAD give 12-slot arrays: 4 for the value, 4 for the
        // outgoing tangent and 4 for the incoming tangent.
        keyframeValueCount *= 3;
      }

      // allocate keyframes
      for (int i = 0; i < numKeyframes; i++)
      {
        Keyframe kf = new Keyframe(0, new float[keyframeValueCount]);
        keyframes.Add(kf);
      }

      this.duration = 0;
      this.validRangeFirst = 0;
      // With 5 keyframes the range is 0 to 4, so getCyclicRangeSize returns 5.
      this.validRangeLast = numKeyframes - 1;
      this.preProcessed = false;
    }

    /// <summary>
    /// Copies each keyframe into a new array, tangent slots included, so later edits to the copy do
    /// not reach the source. Copying preProcessed as-is is consistent because the computed tangents
    /// come along with the values.
    /// </summary>
    internal KeyframeSequence(KeyframeSequence other)
      : base(other)
    {
      // primitive types are copied by value
      interpolation = other.interpolation;
      repeatMode = other.repeatMode;
      duration = other.duration;
      validRangeFirst = other.validRangeFirst;
      validRangeLast = other.validRangeLast;
      componentCount = other.componentCount;
      preProcessed = other.preProcessed;

      if (other.keyframes != null)
      {
        this.keyframes = new List<Keyframe>(other.keyframes.Count);
        for (int i = 0, n = other.keyframes.Count; i < n; ++i)
        {
          // Clone on a float array gives a new array with the same elements.
          float[] copyv = (float[])other.keyframes[i].values.Clone();
          keyframes.Add(new Keyframe(other.keyframes[i].time, copyv));
        }
      }
      else
      {
        this.keyframes = new List<Keyframe>();
      }
    }


    /*
     * Returns the number of elements in one keyframe.
     * @return the number of elements in one keyframe.
     */
    public int getComponentCount()
    {
      return componentCount;
    }

    /*
     * Returns the number of keyframe elements.
     * @return the number of keyframe elements.
     */
    public int getKeyframeCount()
    {
      return keyframes.Count;
    }

    /*
     * Returns the interpolation method.
     * @return the interpolation method.
     */
    public int getInterpolationType()
    {
      return interpolation;
    }

    /*
     * Sets a keyframe at the given index.
     * @param index the keyframe index.
     * @param time the time-stamp of this keyframe in milliseconds.
     * @param value the elements of this keyframe.
     */

    public void setKeyframe(int index, int time, float[] value)
    {
      // The index is not checked here; the List indexer throws for values outside 0..Count-1.
      if (time < 0)
      {
        throw new ArgumentOutOfRangeException("time");
      }

      keyframes[index].time = time;
      // Only the first componentCount entries are copied, so value must have at least that many.
      // Any tangent slots keep their old contents until preProcess recomputes them.
      Array.Copy(value, keyframes[index].values, componentCount);

      /* 
       * If this keyframe has modified a processed interval, 
       * need to recalculate the interpolation coefficients.  
       */
      if (preProcessed)
      {
        // Only an index inside the valid range invalidates the cached state. For a wrapped range
        // with first 3 and last 1 over 5 keys, indices 3, 4, 0 and 1 clear it, and index 2 does
        // not.
        if (validRangeFirst <= validRangeLast)
        {
          if (index >= validRangeFirst && index <= validRangeLast)
          {
            preProcessed = false;
          }
        }
        else
        {
          if (index >= validRangeFirst || index <= validRangeLast)
          {
            preProcessed = false;
          }
        }
      }
    }

    /*
     * Gets the keyframe at the specified index location. 
     * @param index index of the keyframe
     * @param value an array to hold the keyframe elements.
     * @return  time-stamp of the keyframe, in milliseconds.
     */
    public int getKeyframe(int index, float[] value)
    {
      Keyframe k = keyframes[index];

      // Only the value part is copied out, never the tangent slots. The caller's array needs at
      // least componentCount entries.
      Array.Copy(keyframes[index].values, value, componentCount);

      return k.time;
    }

    /*
     * The valid range specifies a range of keyframes are to be used for interpolation.
     * @param first first keyframe in the interpolation range.
     *Keyframes before the first can be reused for describing other animation segments.
     *@param last last keyframe in the interpolation range.
     *Keyframes after the this one can be reused for describing other animation segments.
     */
    public void setValidRange(int first, int last)
    {
      // Bounds and ordering are not checked here; preProcessed is cleared so that they are checked
      // when preProcess next runs.
      validRangeFirst = first;
      // A first index larger than last is accepted here and makes the range wrap from the list's
      // end back to index 0.
      validRangeLast = last;
      preProcessed = false;
    }

    /*
     * Gets the index of the first keyframe in the valid range.
     * @return index of the first keyframe in the valid range. 
     */
    public int getValidRangeFirst()
    {
      return validRangeFirst;
    }

    /*
     * Gets the index of the last keyframe in the valid range.
     * @return index of the last keyframe in the valid range.
     */
    public int getValidRangeLast()
    {
      return validRangeLast;
    }

    /*
     *This is the duration, in milliseconds, of one loop of the animation.
     * @param duration, in milliseconds 
     */
    public void setDuration(int duration)
    {
      // Zero and negative values throw, so once set the duration stays positive, which
      // SampleAnimation requires before it wraps or clamps time.
      if (duration <= 0)
      {
        throw new ArgumentOutOfRangeException("duration");
      }
      this.duration = duration;
    }

    /*
     * Returns the duration for this animation sequence.
     * @return the duration for this animation sequence.
     */
    public int getDuration()
    {
      return duration;
    }

    /*Sets the repeat mode for this sequence.
     * Determines what to do when the world time exceeds the duration of the animation.
     * @param mode repeat mode 
     */
    public void setRepeatMode(int mode)
    {
      // Only the two repeat modes are accepted; every other value throws and leaves the current
      // mode unchanged.
      if ((mode != CONSTANT) && (mode != LOOP))
      {
        throw new ArgumentOutOfRangeException("mode");
      }

      repeatMode = mode;
    }

    /*
     *Gets the repeat mode of this sequence.
     *@return repeat mode 
     *see: #CONSTANT
     *see: #LOOP
     */
    public int getRepeatMode()
    {
      return repeatMode;
    }


    /// <summary>
    /// The order must match LINEAR through STEP, since AppendFields indexes this table by
    /// interpolation - LINEAR.
    /// </summary>
    private static string[] INTERP_STRINGS = { "LINEAR", "SLERP", "SPLINE", "SQUAD", "STEP" };
    private static string[] REPEAT_MODE_STRINGS = { "CONSTANT", "LOOP" };

    /// <summary>
    /// Adds weight times the sampled value into outVal, so several tracks can accumulate into one
    /// array, and returns a validity time. The return is 0 while the value is changing. It is
    /// float.MaxValue when the time is clamped past the last key or the range has a single key.
    /// Before the first key in CONSTANT mode it is the time left until that key. For LINEAR, SLERP
    /// and STEP, when the output already equals the next key's values, it is the time until that
    /// key.
    /// </summary>
    internal float SampleAnimation(int worldTime, AnimationTrack track, float[] outVal, float weight)
    {
      if (duration <= 0)
      {
        throw new InvalidOperationException("duration <= 0");
      }

      // This must run before tangent slots are read, because preProcess grows SPLINE and SQUAD
      // arrays. It also throws for out-of-order timestamps or a last key later than the duration.
      if (!preProcessed)
      {
        preProcess();
      }

      // For example, 5 keys with first 3 and last 1 give a range of 4 keys: 3, 4, 0 and 1.
      int keyRange = getCyclicRangeSize(); // number of keyframes
      int numKeys = getKeyframeCount();
      if (numKeys == 0)
      {
        // An empty list returns 0 and leaves outVal untouched.
        return 0.0f;
      }

      int index0 = validRangeFirst;
      float time0 = this.keyframes[index0].time;
      // Positions run unwrapped from index0 to rangeEnd - 1, and % numKeys maps each to a real
      // index. For example, first 3 with size 4 over 5 keys gives rangeEnd 7 and lastIndex 6, and
      // 6 % 5 = 1, which is validRangeLast.
      int rangeEnd = index0 + keyRange;
      int lastIndex = rangeEnd - 1;
      float time1 = this.keyframes[lastIndex % numKeys].time;

      bool past = false;
      float validTime = -1.0f;

      // calculate the animation time (wrap if necessary)
      float animTime;
      // Without a controller the time is 0. Otherwise the looped position is reduced modulo the
      // duration. With a duration of 1000, position 2350 gives count 2 and time 350. Position -150
      // truncates to count 0 and becomes 850 after adding the duration.
      if (repeatMode == LOOP)
      {
        int count;
        if (track.getController() == null)
        {
          animTime = 0.0f;
        }
        else
        {
          animTime = track.getController().getPositionLooped(worldTime, duration);
        }
        count = (int)(animTime / duration);
        animTime -= duration * count;

        if (animTime < 0.0f)
        {
          animTime += duration;
        }
      }
      else
      {
        // CONSTANT
        animTime = track.getTime(worldTime);
        // Before the first key, the time is held at that key, past is set, and validTime becomes
        // the time remaining until the key is reached.
        if (animTime < time0)
        {
          // time outside the start boundary
          validTime = time0 - animTime;
          animTime = time0;
          past = true;
        }
        else
        {
          // animtime >= duration is outside the validTime range
          if (animTime >= duration)
          {
            // For example, with a duration of 1000, a track time of 1200 becomes 999.
            animTime = duration - 1;
          }

          // Past the last key the value holds for good, so validTime becomes float.MaxValue.
          if (animTime > time1)
          {
            // time outside the end boundary
            validTime = float.MaxValue;
            animTime = time1;
          }
        }
      }

      // calculate interpolation parameters
      bool immediate = true; // use parameters directly
      int index2; // keyframe the evaluation starts from
      float t = 0.0f; // interpolation weight

      // can occur if valid range covers only one key
      if (keyRange == 1)
      {
        // A single-key range has nothing to interpolate, so that key's value holds indefinitely.
        index2 = index0;
        validTime = float.MaxValue;
      }
      // evaluate constant values
      else if (past || (animTime < time0) || (animTime >= time1))
      {
        // In LOOP mode, times after the last key or before the first fall in the gap that wraps
        // around the end. That gap is interpolated from the last key to the first, which
        // getClampedIndex returns for lastIndex. With a duration of 1000 and keys at 100 and 800,
        // loopDuration is 300. A time of 900 gives t ≈ 0.33, and a time of 50 gives t = (200 + 50)
        // / 300 ≈ 0.83.
        if (repeatMode == LOOP)
        {
          index2 = lastIndex;
          float lastTime = time1;

          if (this.interpolation != STEP)
          {
            // STEP keeps immediate true, so it outputs the last key's value across the whole gap.
            immediate = (animTime == lastTime);
          }

          if (!immediate)
          {
            float loopDuration = (duration - time1) + time0;
            if (animTime < time0)
            {
              t = ((duration - time1) + animTime) / loopDuration;
            }
            else
            {
              t = (animTime - lastTime) / loopDuration;
            }
          }
        }
        else
        {
          // In CONSTANT mode this branch holds the first key's value before the range and the last
          // key's value at or after its time.
          index2 = past ? index0 : lastIndex;
        }

      }
      // find the adjacent keyframes
      else
      {
        // Walks forward from the first range key until the time falls before the next key, never
        // passing rangeEnd. For example, with key times 0, 200 and 500 and a time of 300, it stops
        // at index2 = 1 with time0 200 and time1 500, so t = 100 / 300 ≈ 0.33.
        index2 = index0;
        time0 = keyframes[index2].time;
        time1 = keyframes[(index2 + 1) % numKeys].time;

        while ((index2 + 1 < rangeEnd) && (animTime >= time1))
        {
          ++index2;
          time0 = time1;
          time1 = keyframes[(index2 + 1) % numKeys].time;
        }

        // Landing exactly on a key uses that key's values directly and skips interpolation.
        immediate = (animTime == time0);

        if (!immediate)
        {
          t = (animTime - time0) / (time1 - time0);
        }
      }

      int track_length = outVal.Length;
      int n = track_length < componentCount ? track_length : componentCount;

      // Uses the starting key's values, wrapped with % numKeys. The loops cover componentCount
      // entries, so outVal must have at least that many.
      if (immediate || interpolation == STEP)
      {
        float[] key = keyframes[index2 % numKeys].values;
        if (weight == 1.0f)
        {
          for (int i = 0; i < componentCount; ++i)
          {
            outVal[i] += key[i];
          }
        }
        else
        {
          for (int i = 0; i < componentCount; ++i)
          {
            outVal[i] += weight * key[i];
          }
        }
      }
      else
      {
        int index1 = index2 % numKeys;
        // index3 is the key after index2 within the range, wrapping from the range's last key back
        // to its first.
        int index3 = getClampedIndex(index2);
        switch (interpolation)
        {
          case LINEAR:
            {
              float[] key1 = keyframes[index1].values;
              float[] key3 = keyframes[index3].values;

              if (weight == 1.0f)
              {
                for (int i = 0; i < componentCount; ++i)
                {
                  float v1 = key1[i];
                  float v3 = key3[i];
                  // This is linear interpolation. For example, v1 = 2, v3 = 6 and t = 0.25 add 3,
                  // scaled by weight in the other branch.
                  outVal[i] += v1 + (v3 - v1) * t;
                }
              }
              else
              {
                for (int i = 0; i < componentCount; ++i)
                {
                  float v1 = key1[i];
                  float v3 = key3[i];
                  outVal[i] += weight * (v1 + (v3 - v1) * t);
                }
              }

            }
            break;

          case SLERP:
            {
              // spherical linear interpolation
              float[] key1 = keyframes[index1].values;
              float[] key3 = keyframes[index3].values;

              // The first four values of each key are read as a quaternion. The result's X, Y, Z
              // and W are added to outVal[0..3], so outVal needs at least four entries.
              Orientation q1 = new Orientation(key1);
              Orientation q3 = new Orientation(key3);
              Orientation quatOut;
              quatOut = new Orientation();

              quatOut.SlerpTo(ref q1, ref q3, t);
              if (weight != 1.0f)
              {
                quatOut *= weight;
              }

              outVal[0] += quatOut.Value.X;
              outVal[1] += quatOut.Value.Y;
              outVal[2] += quatOut.Value.Z;
              outVal[3] += quatOut.Value.W;
            }
            break;

          case SPLINE:
            {
              // cubic hermitian interpolation
              float[] key1 = keyframes[index1].values;
              float[] key3 = keyframes[index3].values;

              // heapIndex is the offset of the incoming tangent in each key's array.
              int heapIndex = componentCount * 2;

              float t2 = t * t;
              float t3 = t2 * t;

              // These build the cubic Hermite basis: h1 = 2t³ - 3t² + 1, h2 = -2t³ + 3t², h3 = t³
              // - 2t² + t and h4 = t³ - t². For example, t = 0.5 gives 0.5, 0.5, 0.125 and -0.125.
              float h1 = 2.0f * t3;
              float h2 = -h1;
              float h3 = t3;
              float h4 = t3;

              float t2x3 = 3.0f * t2;
              h1 += -t2x3 + 1.0f;
              h2 += t2x3;
              h3 += -2.0f * t2 + t;
              h4 -= t2;

              if (weight == 1.0f)
              {
                for (int i = 0; i < componentCount; ++i)
                {
                  // The terms combine the start value, the end value, the start key's outgoing
                  // tangent and the end key's incoming tangent.
                  outVal[i] += h1 * key1[i] + h2 * key3[i] + h3 * key1[componentCount + i] + h4 * key3[heapIndex + i];
                }
              }
              else
              {
                for (int i = 0; i < componentCount; ++i)
                {
                  outVal[i] += weight * (h1 * key1[i] + h2 * key3[i] + h3 * key1[componentCount + i] + h4 * key3[heapIndex + i]);
                }
              }
            }
            break;

          case SQUAD:
            {
              // cubic hermitian using quaternions

              float[] key1 = keyframes[index1].values;
              float[] key3 = keyframes[index3].values;

              Orientation q1 = new Orientation(key1);
              Orientation q3 = new Orientation(key3);
              // s1 reads the start key's outgoing tangent at offset componentCount, and s3 reads
              // the end key's incoming tangent at offset 2 * componentCount, as calcSplineParams
              // wrote them.
              Orientation s1 = new Orientation(key1, componentCount);
              Orientation s3 = new Orientation(key3, componentCount * 2);

              Orientation quatOut;
              quatOut = new Orientation();
              quatOut.Squad(ref q1, ref s1, ref s3, ref q3, t);
              if (weight != 1.0f)
              {
                quatOut *= weight;
              }

              outVal[0] += quatOut.Value.X;
              outVal[1] += quatOut.Value.Y;
              outVal[2] += quatOut.Value.Z;
              outVal[3] += quatOut.Value.W;
            }
            break;


          // STEP never reaches this case, because the branch above handles every STEP sample.
          case STEP:
            break;
        }
      }

      // determine if the track interval is still valid
      if (validTime < 0.0f)
      {
        // A validTime still negative here means none of the earlier rules set it, so it defaults
        // to 0, meaning the value changes over time. When the output matches the next key, the
        // value holds until that key's time. If that time lies behind the current time it wraps by
        // the duration: a next key at 100, a time of 900 and a duration of 1000 give 200.
        validTime = 0.0f;

        switch (interpolation)
        {
          case LINEAR:
          case SLERP:
          case STEP:
            {
              n = track_length < componentCount ? track_length : componentCount;
              // find the next interval where the value changes
              int index = getClampedIndex(index2);
              float[] key = keyframes[index].values;
              bool match = true;

              // find the first element that does not match
              for (int i = 0; i < n; ++i)
              {
                if ((outVal[i] != key[i]))
                {
                  match = false; // mismatch
                  break;
                }
              }

              if (match)
              {
                validTime = keyframes[index].time - animTime;
                if (validTime < 0.0f)
                {
                  validTime += duration;
                }
              }
            }
            break;
        }
      }
      return validTime;
    }

    /// <summary>
    /// Checks that timestamps do not decrease across the valid range. For a wrapped range this
    /// includes the pair formed by the last list entry and entry 0. It then requires the range's
    /// last key to be no later than the duration. After that it marks the sequence processed and
    /// prepares per-interpolation data: normalized quaternions for SLERP, tangents for SPLINE, and
    /// both for SQUAD.
    /// </summary>
    private void preProcess()
    {
      // check keyframes in interpolation range
      if (validRangeFirst <= validRangeLast)
      {
        // single interval
        for (int i = validRangeFirst; i < validRangeLast; ++i)
        {
          if (keyframes[i].time > keyframes[i + 1].time)
          {
            throw new InvalidOperationException("time-stamp out of order");
          }
        }
      }
      else
      {
        int numKeys = getKeyframeCount();

        // split interval
        for (int i = validRangeFirst; i < (numKeys - 1); ++i)
        {
          if (keyframes[i].time > keyframes[i + 1].time)
          {
            throw new InvalidOperationException("time-stamp out of order");
          }
        }
        if (keyframes[numKeys - 1].time > keyframes[0].time)
        {
          throw new InvalidOperationException("time-stamp out of order");
        }
        for (int i = 0; i < (validRangeLast - 1); ++i)
        {
          if (keyframes[i].time > keyframes[i + 1].time)
          {
            throw new InvalidOperationException("time-stamp out of order");
          }
        }
      }

      int cyclicRangeSize = getCyclicRangeSize();
      // check that last keyframe fits
      if (keyframes[validRangeLast].time > duration)
      {
        throw new InvalidOperationException("time-stamp out of range");
      }

      preProcessed = true;

      // calculate sequence interpolation parameters
      switch (interpolation)
      {
        case SPLINE:
          calcSplineParams(false);
          break;

        case SLERP:
          {
            int numKeys = getKeyframeCount();
            for (int i = validRangeFirst; i < (validRangeFirst + cyclicRangeSize); ++i)
            {
              float[] key = keyframes[i % numKeys].values;

              // convert unit quaternion to normal form, so that conjugate
              // can be used instead of inverse.
              Orientation quat = new Orientation(key[3], key[0], key[1], key[2]);

              // Keys are stored as X, Y, Z, W, while the constructor takes W first; the normalized
              // components are written back in stored order.
              quat.Normalize();
              key[0] = quat.GetX();
              key[1] = quat.GetY();
              key[2] = quat.GetZ();
              key[3] = quat.GetW();


            }
          }
          break;

        case SQUAD:
          {
            int numKeys = getKeyframeCount();
            for (int i = validRangeFirst; i < (validRangeFirst + cyclicRangeSize); ++i)
            {

              float[] key = keyframes[i % numKeys].values;

              // convert unit quaternion to normal form, so that conjugate
              // can be used instead of inverse.
              Orientation quat = new Orientation(key[3], key[0], key[1], key[2]);

              quat.Normalize();
              key[0] = quat.GetX();
              key[1] = quat.GetY();
              key[2] = quat.GetZ();
              key[3] = quat.GetW();

            }

            // Tangents are computed after normalization, so they are built from unit quaternions.
            calcSplineParams(true);
          }
          break;
      }
    }

    /*
     *	Returns the number of keyframes within
     *	the valid interpolation range. The valid
     *	range conceptually wraps around the end
     *	of the sequence.
     */
    private int getCyclicRangeSize()
    {
      int size;
      // For example, first 1 and last 3 give 3 keys, and first 3 and last 1 over 5 keys give 5 - 3
      // + 1 + 1 = 4.
      if (validRangeFirst <= validRangeLast)
      {
        size = ((validRangeLast - validRangeFirst) + 1);
      }
      else
      {
        int numKeyFrames = getKeyframeCount();
        size = (numKeyFrames - validRangeFirst) + validRangeLast + 1;
      }
      return size;
    }

    /*
     *	Calculates the tangents used by spline and squad
     *	interpolation and stores them after the keyframe values.
     */
    private void calcSplineParams(bool quaternion)
    {
      // Visits each range position i unwrapped, from validRangeFirst to validRangeFirst + size -
      // 1. It uses i for the boundary and neighbour logic and i % numKeys for storage.
      int cyclicRangeSize = getCyclicRangeSize();
      int wrapTime = duration;
      int lastIndex = validRangeFirst + cyclicRangeSize - 1;
      int numKeys = getKeyframeCount();

      for (int i = validRangeFirst; i <= lastIndex; ++i)
      {
        int keyIndex = i % numKeys;
        float[] key = keyframes[keyIndex].values;

        // make room for the two tangents
        if (key.Length == componentCount)
        {
          // Array.Resize creates a new array, so the keyframe's reference must be replaced for the
          // grown storage to persist.
          Array.Resize<float>(ref key, 3 * componentCount);
          keyframes[keyIndex].values = key;
        }

        // Only CONSTANT mode has boundaries, at the range's first and last keys. For SPLINE their
        // tangents are zeroed, so the curve arrives and leaves flat; for SQUAD both ratios become
        // 0.
        bool boundary = (repeatMode == CONSTANT) && (i == validRangeFirst || i == lastIndex);

        if (!quaternion && boundary)
        {
          for (int j = componentCount; j < componentCount * 3; ++j)
          {
            key[j] = 0.0f;
          }
        }
        else
        {
          // These neighbours wrap at the range ends, so the first key's previous neighbour is the
          // last key and the reverse.
          int prevIndex = getClampedPrevIndex(i);
          int nextIndex = getClampedIndex(i);

          float ratioBefore;
          float ratioAfter;
          if (boundary)
          {
            ratioBefore = 0.0f;
            ratioAfter = 0.0f;
          }
          else
          {
            int prevTime = keyframes[prevIndex].time;
            int time = keyframes[keyIndex].time;
            int nextTime = keyframes[nextIndex].time;
            // In LOOP mode the first key's previous neighbour lies one loop earlier, and the last
            // key's next neighbour one loop later. With a duration of 1000 and keys at 100, 400
            // and 900, the first key sees prev -100 and next 400, a span of 500. That gives
            // ratioBefore 0.4 and ratioAfter 0.6.
            if (i == validRangeFirst)
            {
              prevTime -= wrapTime;
            }
            else if (i == lastIndex)
            {
              nextTime += wrapTime;
            }
            int span = nextTime - prevTime;
            // The two ratios always sum to 1 and weight each tangent by how far the key sits from
            // each neighbour.
            ratioBefore = (float)(time - prevTime) / (float)span;
            ratioAfter = (float)(nextTime - time) / (float)span;
          }

          if (quaternion)
          {
            // fromPrev and toNext hold what SetRelativeTo derives for previous-to-current and
            // current-to-next, with all keys read in stored X, Y, Z, W order.
            Orientation quat = new Orientation(key[3], key[0], key[1], key[2]);
            Orientation fromPrev = new Orientation();
            Orientation toNext = new Orientation();
            float[] prevKey = keyframes[prevIndex].values;
            float[] nextKey = keyframes[nextIndex].values;

            Orientation neighbour = new Orientation(prevKey[3], prevKey[0], prevKey[1], prevKey[2]);
            fromPrev.SetRelativeTo(ref neighbour, ref quat);
            neighbour = new Orientation(nextKey[3], nextKey[0], nextKey[1], nextKey[2]);
            toNext.SetRelativeTo(ref quat, ref neighbour);

            float[] relPrev = { fromPrev.GetX(), fromPrev.GetY(), fromPrev.GetZ(), fromPrev.GetW() };
            float[] relNext = { toNext.GetX(), toNext.GetY(), toNext.GetZ(), toNext.GetW() };
            float[] outArg = new float[4];
            float[] inArg = new float[4];
            for (int j = 0; j < 4; ++j)
            {
              float sum = relPrev[j] + relNext[j];
              outArg[j] = (ratioAfter * sum - relNext[j]) / 2.0f;
              inArg[j] = (relPrev[j] - ratioBefore * sum) / 2.0f;
            }

            Orientation outExp = new Orientation(outArg[3], outArg[0], outArg[1], outArg[2]);
            Orientation inExp = new Orientation(inArg[3], inArg[0], inArg[1], inArg[2]);
            outExp.Exponentiate();
            inExp.Exponentiate();

            for (int j = 0; j < 4; ++j)
            {
              key[j + componentCount] = key[j];
            }

            Orientation outTangent = quat;
            outTangent *= outExp;
            // The outgoing tangent fills offsets componentCount to componentCount + 3, and the
            // incoming tangent fills the next four. With 4 components the incoming tangent starts
            // at 8, which equals 2 * componentCount, where the SQUAD sampler reads it.
            int index = componentCount;
            key[index++] = outTangent.GetX();
            key[index++] = outTangent.GetY();
            key[index++] = outTangent.GetZ();
            key[index++] = outTangent.GetW();

            Orientation inTangent = quat;
            inTangent *= inExp;
            key[index++] = inTangent.GetX();
            key[index++] = inTangent.GetY();
            key[index++] = inTangent.GetZ();
            key[index++] = inTangent.GetW();
          }
          else
          {
            float[] prevKey = keyframes[prevIndex].values;
            float[] nextKey = keyframes[nextIndex].values;
            int inOffset = 2 * componentCount;
            for (int j = 0; j < componentCount; ++j)
            {
              // Both tangents share the neighbour difference, scaled by the opposite spacing
              // ratios. For example, prev 0, next 10 and ratios 0.4 and 0.6 give an outgoing
              // tangent of 6 and an incoming tangent of 4.
              float delta = nextKey[j] - prevKey[j];
              key[componentCount + j] = ratioAfter * delta;
              key[inOffset + j] = ratioBefore * delta;
            }
          }
        }
      }
    }

    /*
     *	Calculates an index into the range taking
     *	into account wrapping around the range
     *	boundaries.
     */
    private int getClampedIndex(int index)
    {
      // Expects an unwrapped position, as its callers pass. For range 1..3, 2 gives 3 and 3 gives
      // 1. For first 3 and last 1 over 5 keys, 3 gives 4, 4 gives 0, 5 (real index 0) gives 1, and
      // 6 (real index 1) gives 3.
      int nextKey;
      if (validRangeFirst <= validRangeLast)
      {
        if (index >= validRangeLast)
        {
          nextKey = validRangeFirst;
        }
        else
        {
          nextKey = index + 1;
        }
      }
      else
      {

        int numKeys = getKeyframeCount();
        if (index >= validRangeFirst && index <= (numKeys - 1))
        {
          if (index >= (numKeys - 1))
          {
            nextKey = 0;
          }
          else
          {
            nextKey = index + 1;
          }
        }
        else
        {
          index -= numKeys;
          if (index >= validRangeLast)
          {
            nextKey = validRangeFirst;
          }
          else
          {
            nextKey = index + 1;
          }
        }

      }
      return nextKey;
    }

    /*
     *	Calculates an index into the range taking
     *	into account wrapping around the range
     *	boundaries.
     */
    private int getClampedPrevIndex(int index)
    {
      int prevKey;
      // This mirrors getClampedIndex. For range 1..3, 1 gives 3 and 2 gives 1. For first 3 and
      // last 1 over 5 keys, 3 gives 1, 4 gives 3, 5 (real index 0) gives 4, and 6 (real index 1)
      // gives 0.
      if (validRangeFirst <= validRangeLast)
      {
        if (index <= validRangeFirst)
        {
          prevKey = validRangeLast;
        }
        else
        {
          prevKey = index - 1;
        }
      }
      else
      {

        int numKeys = getKeyframeCount();

        if (index >= validRangeFirst && index <= (numKeys - 1))
        {
          if (index <= validRangeFirst)
          {
            prevKey = validRangeLast;
          }
          else
          {
            prevKey = index - 1;
          }
        }
        else
        {
          index -= numKeys;
          if (index <= 0)
          {
            prevKey = numKeys - 1;
          }
          else
          {
            prevKey = index - 1;
          }
        }

      }
      return prevKey;
    }

    internal override void ApplyTrackValues(int property, float[] value)
    {
      // NOP
    }

    internal override Object3D CreateCopy()
    {
      // Returns a copy made by the copy constructor, so keyframe arrays are duplicated rather than
      // shared.
      return new KeyframeSequence(this);
    }


    internal override void AppendFields(StringBuilder sb)
    {

      sb.Append("Interpolation:");
      // Both table lookups subtract the first code, so a stored interpolation or repeat mode
      // outside the defined codes throws here.
      sb.Append(INTERP_STRINGS[interpolation - LINEAR]);

      sb.Append(" RepeatMode:");
      sb.Append(REPEAT_MODE_STRINGS[repeatMode - CONSTANT]);

      sb.Append(" Duration:");
      sb.Append(duration);

      sb.Append(" ValidRangeFirst:");
      sb.Append(validRangeFirst);

      sb.Append(" ValidRangeLast:");
      sb.Append(validRangeLast);

      sb.Append(" Keyframes:{");

      for (int i = 0; i < keyframes.Count; i++)
      {
        Keyframe k = keyframes[i];
        sb.Append(' ');
        sb.Append(i);
        sb.Append(':');

        // Prints every stored entry, including any tangent slots that preProcess appended.
        k.AppendValues(sb);
      }
      sb.Append(" }");
      sb.Append(' ');
      base.AppendFields(sb);
    }

    /// <summary>
    /// Keyframes are held by reference in the list, and calcSplineParams replaces their values
    /// arrays in place.
    /// </summary>
    private sealed class Keyframe
    {
      [ContentSerializer]
      public int time;
      [ContentSerializer]
      public float[] values = null;

      public Keyframe()
      {
        time = 0;
        values = null;
      }

      /// <summary>
      /// Stores the given array without copying, so it becomes this keyframe's storage.
      /// </summary>
      public Keyframe(int time, float[] values)
      {
        this.time = time;
        this.values = values;
      }

      public override string ToString()
      {
        StringBuilder fb = new StringBuilder(1024);
        AppendValues(fb);
        return fb.ToString();
      }

      public void AppendValues(StringBuilder sb)
      {
        sb.Append("{ Time:");
        sb.Append(time);
        sb.Append(" Values:{");
        for (int i = 0; i < values.Length; i++)
        {
          sb.Append(' ');
          sb.Append(values[i]);
        }
        sb.Append(" }");
      }
    }
  }
}
