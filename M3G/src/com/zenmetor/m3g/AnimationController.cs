namespace com.zenmetor.m3g
{
  using System;
  using System.Text;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework;

  /// <summary> Class AnimationController. </summary>
  public class AnimationController : Object3D
  {
    /// <summary> The playback speed. </summary>
    [ContentSerializer(ElementName = "Speed")]
    private float playbackSpeed;

    /// <summary> The blend weight. </summary>
    [ContentSerializer(ElementName = "Weight")]
    private float blendWeight;

    /// <summary> The start of the active interval. </summary>
    [ContentSerializer(ElementName = "ActiveIntervalStart")]
    private int activeIntervalStart;

    /// <summary> The end of the active interval. </summary>
    [ContentSerializer(ElementName = "ActiveIntervalEnd")]
    private int activeIntervalEnd;

    /// <summary> The reference sequence time. </summary>
    [ContentSerializer(ElementName = "ReferenceSequenceTime")]
    private float referenceSequenceTime;

    /// <summary> The reference world time. </summary>
    [ContentSerializer(ElementName = "ReferenceWorldTime")]
    private int referenceWorldTime;

    /// <summary>
    /// Reads the specified stream.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal override void ReadContent(ContentReader reader)
    {
      // The base fields are read first, so this field order must match the order in which the
      // content was written; reordering any read shifts every later value.
      base.ReadContent(reader);
      this.playbackSpeed = reader.ReadSingle();
      this.blendWeight = reader.ReadSingle();
      this.activeIntervalStart = reader.ReadInt32();
      this.activeIntervalEnd = reader.ReadInt32();
      this.referenceSequenceTime = reader.ReadSingle();
      this.referenceWorldTime = reader.ReadInt32();
    }

    /// <summary>
    /// Initializes a new instance of the AnimationController class.
    /// </summary>
    public AnimationController() : base()
    {
      // A zero-length interval (start equal to end) means the controller is active at every
      // sequence time; see IsActiveAt.
      this.activeIntervalStart = 0;
      this.activeIntervalEnd = 0;
      // Weight and speed default to one, so a fresh controller plays at world rate with full
      // influence.
      this.blendWeight = 1.0f;
      this.playbackSpeed = 1.0f;
      this.referenceSequenceTime = 0.0f;
      this.referenceWorldTime = 0;
    }

    /// <summary>
    /// Initializes a new instance of the AnimationController class.
    /// </summary>
    /// <param name="source">The animation controller.</param>
    internal AnimationController(AnimationController source) : base(source)
    {
      this.activeIntervalStart = source.activeIntervalStart;
      this.activeIntervalEnd = source.activeIntervalEnd;
      this.referenceSequenceTime = source.referenceSequenceTime;
      this.referenceWorldTime = source.referenceWorldTime;
      this.playbackSpeed = source.playbackSpeed;
      this.blendWeight = source.blendWeight;
    }

    /// <summary>
    /// Sets the active interval.
    /// </summary>
    /// <param name="start">The start.</param>
    /// <param name="end">The end.</param>
    public void setActiveInterval(int start, int end)
    {
      // Equal bounds are accepted and make the controller always active.
      if (start > end)
      {
        throw new ArgumentException("start > end");
      }

      this.activeIntervalStart = start;
      this.activeIntervalEnd = end;
    }

    /// <summary>
    /// Gets the active interval start.
    /// </summary>
    /// <returns>Int32</returns>
    public int getActiveIntervalStart()
    {
      return this.activeIntervalStart;
    }

    /// <summary>
    /// Gets the active interval end.
    /// </summary>
    /// <returns>Int32</returns>
    public int getActiveIntervalEnd()
    {
      return this.activeIntervalEnd;
    }

    /// <summary>
    /// Sets the speed.
    /// </summary>
    /// <param name="speed">The speed.</param>
    /// <param name="worldTime">The world time.</param>
    public void setSpeed(float speed, int worldTime)
    {
      // Folds the time elapsed at the old speed into the reference point before switching, so the
      // position stays continuous. Example: speed 1, reference (0, 0), setSpeed(2, 100) gives
      // reference sequence time 100 at world time 100, and world time 150 then maps to 200.
      this.referenceSequenceTime += this.playbackSpeed * (worldTime - this.referenceWorldTime);
      this.playbackSpeed = speed;
      this.referenceWorldTime = worldTime;
    }

    /// <summary>
    /// Gets the speed.
    /// </summary>
    /// <returns>Single</returns>
    public float getSpeed()
    {
      return this.playbackSpeed;
    }

    /// <summary>
    /// Sets the position.
    /// </summary>
    /// <param name="sequenceTime">The sequence time.</param>
    /// <param name="worldTime">The world time.</param>
    public void setPosition(float sequenceTime, int worldTime)
    {
      // Re-anchors the mapping so that the given world time corresponds exactly to the given
      // sequence time; the speed is kept.
      this.referenceSequenceTime = sequenceTime;
      this.referenceWorldTime = worldTime;
    }

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <param name="worldTime">The world time.</param>
    /// <returns>Single</returns>
    public float getPosition(int worldTime)
    {
      float speed = this.getSpeed();
      float time = worldTime - this.referenceWorldTime;
      // Sequence position is the reference sequence time plus speed times the world time elapsed
      // since the reference. The multiply is skipped at speed one.
      return this.referenceSequenceTime + ((speed == 1) ? time : speed * time);
    }

    /// <summary>
    /// Gets the position looped.
    /// </summary>
    /// <param name="worldTime">The world time.</param>
    /// <param name="duration">The duration.</param>
    /// <returns>Single</returns>
    public float getPositionLooped(int worldTime, int duration)
    {
      float speed = this.getSpeed();

      // Elapsed world time since the reference; it can be negative when the world time is earlier
      // than the reference.
      int deltaSequenceTime = worldTime - this.referenceWorldTime;

      if (speed == 1)
      {
        // Only when the offset exceeds ten million are whole loops of the duration removed,
        // keeping the value small enough for float precision. Example: duration 1000 and offset
        // 10,000,500 removes 10,000 loops and leaves 500.
        if (deltaSequenceTime > +10000000 || deltaSequenceTime < -10000000)
        {
          // A zero duration would divide by zero, so no loop reduction is made.
          if (duration != 0)
          {
            int numLoops = deltaSequenceTime / duration;
            worldTime -= (int)(numLoops * duration / speed);
            deltaSequenceTime = worldTime - this.referenceWorldTime;
          }
        }

        return this.referenceSequenceTime + deltaSequenceTime;
      }

      // Offset scaled into sequence time; the same ten-million threshold applies to this scaled
      // value.
      float deltaSequenceTime2 = deltaSequenceTime * speed;

      if (deltaSequenceTime2 > +10000000 || deltaSequenceTime2 < -10000000)
      {
        if (duration != 0)
        {
          // Dividing by a zero speed is avoided; at speed zero the scaled offset is already zero.
          if (speed != 0)
          {
            int numLoops = (int)(deltaSequenceTime2 / duration);

            if (speed > 1)
            {
              // For speeds above one the loop count is divided by the speed first, so the product
              // with the duration stays within int range.
              worldTime -= duration * (int)(numLoops / speed);
            }
            else
            {
              worldTime -= (int)(numLoops * duration / speed);
            }

            // Recomputed from the reduced world time so the returned value lies within a few loops
            // of the reference.
            deltaSequenceTime = worldTime - this.referenceWorldTime;
            deltaSequenceTime2 = deltaSequenceTime * speed;
          }
        }
      }

      return this.referenceSequenceTime + deltaSequenceTime2;
    }

    /// <summary>
    /// Gets the ref world time.
    /// </summary>
    /// <returns>Int32</returns>
    public int getRefWorldTime()
    {
      return this.referenceWorldTime;
    }

    /// <summary>
    /// Sets the weight.
    /// </summary>
    /// <param name="weight">The weight.</param>
    public void setWeight(float weight)
    {
      if (weight < 0.0f)
      {
        throw new ArgumentOutOfRangeException("weight");
      }

      this.blendWeight = weight;
    }

    /// <summary>
    /// Gets the weight.
    /// </summary>
    /// <returns>Single</returns>
    public float getWeight()
    {
      return this.blendWeight;
    }

    /// <summary>
    /// Determines whether the controller is active at the given time.
    /// </summary>
    /// <param name="sequenceTime">The sequence time.</param>
    /// <returns>Boolean</returns>
    internal bool IsActiveAt(int sequenceTime)
    {
      // Start equal to end means no interval is set; the controller counts as active everywhere.
      if (this.activeIntervalStart != this.activeIntervalEnd)
      {
        // The interval is half-open: start is included and end is excluded.
        if (sequenceTime < this.activeIntervalStart || sequenceTime >= this.activeIntervalEnd)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Nothing on this class is animated, so track values are ignored.
    /// </summary>
    internal override void ApplyTrackValues(int property, float[] values)
    { }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Object3D</returns>
    internal override Object3D CreateCopy()
    {
      return new AnimationController(this);
    }

    /// <summary>
    /// Appends the fields to the builder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    internal override void AppendFields(StringBuilder builder)
    {
      builder.Append("Speed:");
      builder.Append(this.playbackSpeed);

      builder.Append(" Weight:");
      builder.Append(this.blendWeight);

      builder.Append(" ActiveIntervalStart:");
      builder.Append(this.activeIntervalStart);

      builder.Append(" ActiveIntervalEnd:");
      builder.Append(this.activeIntervalEnd);

      builder.Append(" ReferenceSequenceTime:");
      builder.Append(this.referenceSequenceTime);

      builder.Append(" ReferenceWorldTime:");
      builder.Append(this.referenceWorldTime);

      // Separator before the base class fields are appended.
      builder.Append(' ');

      base.AppendFields(builder);
    }
  }
}
