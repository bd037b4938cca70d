namespace com.zenmetor.m3g
{
  using System.Text;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Graphics;

  /// <summary> Class Fog. </summary>
  public class Fog : Object3D
  {
    /// <summary> The EXPONENTIAL. </summary>
    public const int EXPONENTIAL = 80;

    /// <summary> The LINEAR. </summary>
    public const int LINEAR = 81;

    /// <summary> The mode names. </summary>
    private static string[] ModeNames = new string[] { "EXPONENTIAL", "LINEAR" };

    /// <summary> The default fog. </summary>
    internal static readonly Fog DefaultFog = new Fog();

    /// <summary> The empty fog. </summary>
    internal static readonly Fog EmptyFog = new Fog();

    /// <summary> The fog color. </summary>
    [ContentSerializer(ElementName = "Color")]
    private Color fogColor;

    /// <summary> The fog mode. </summary>
    [ContentSerializer(ElementName = "Mode")]
    private int fogMode;

    /// <summary> The fog density. </summary>
    [ContentSerializer(ElementName = "Density")]
    private float fogDensity;

    /// <summary> The near distance. </summary>
    [ContentSerializer(ElementName = "Near")]
    private float nearDistance;

    /// <summary> The far distance. </summary>
    [ContentSerializer(ElementName = "Far")]
    private float farDistance;

    /// <summary> Whether the color vector must be rebuilt. </summary>
    private bool colorDirty;

    /// <summary> The color vector. </summary>
    private Vector3 colorVector;

    /// <summary>
    /// Reads the specified stream.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal override void ReadContent(ContentReader reader)
    {
      // Field order must match the serialized order after the base fields.
      base.ReadContent(reader);

      this.fogColor = reader.ReadColor();
      this.fogMode = reader.ReadInt32();
      this.fogDensity = reader.ReadSingle();
      this.nearDistance = reader.ReadSingle();
      this.farDistance = reader.ReadSingle();
    }

    /// <summary>
    /// Initializes a new instance of the Fog class.
    /// </summary>
    public Fog() : base()
    {
      // Defaults: linear fog from 0 to 1, density 1, with the color's default value.
      this.fogMode = LINEAR;
      this.fogDensity = 1.0f;
      this.nearDistance = 0.0f;
      this.farDistance = 1.0f;
      this.fogColor = new Color();
      this.colorDirty = true;
    }

    /// <summary>
    /// Initializes a new instance of the Fog class.
    /// </summary>
    /// <param name="source">The fog.</param>
    internal Fog(Fog source) : base(source)
    {
      this.fogColor = source.fogColor;
      // The cached color vector is not copied; marking it dirty rebuilds it from the color on
      // first use.
      this.colorDirty = true;
      this.fogDensity = source.fogDensity;
      this.nearDistance = source.nearDistance;
      this.farDistance = source.farDistance;
      this.fogMode = source.fogMode;
    }

    /// <summary>
    /// Sets the mode.
    /// </summary>
    /// <param name="mode">The mode.</param>
    public void setMode(int mode)
    {
      this.fogMode = mode;
      // Switching to exponential resets the linear range to 0..1. Switching to linear keeps the
      // existing distances.
      if (mode == EXPONENTIAL)
      {
        this.nearDistance = 0.0f;
        this.farDistance = 1.0f;
      }
    }

    /// <summary>
    /// Gets the mode.
    /// </summary>
    /// <returns>Int32</returns>
    public int getMode()
    {
      return this.fogMode;
    }

    /// <summary>
    /// Sets the linear.
    /// </summary>
    /// <param name="near">The near.</param>
    /// <param name="far">The far.</param>
    public void setLinear(float near, float far)
    {
      this.nearDistance = near;
      this.farDistance = far;
    }

    /// <summary>
    /// Gets the near distance.
    /// </summary>
    /// <returns>Single</returns>
    public float getNearDistance()
    {
      return this.nearDistance;
    }

    /// <summary>
    /// Gets the far distance.
    /// </summary>
    /// <returns>Single</returns>
    public float getFarDistance()
    {
      return this.farDistance;
    }

    /// <summary>
    /// Sets the density.
    /// </summary>
    /// <param name="density">The density.</param>
    public void setDensity(float density)
    {
      this.fogDensity = density;
    }

    /// <summary>
    /// Gets the density.
    /// </summary>
    /// <returns>Single</returns>
    public float getDensity()
    {
      return this.fogDensity;
    }

    /// <summary>
    /// Sets the color.
    /// </summary>
    /// <param name="RGB">The RGB.</param>
    public void setColor(int RGB)
    {
      byte red = (byte)((RGB >> 16) & (0xFF));
      byte green = (byte)((RGB >> 8) & (0xFF));
      byte blue = (byte)((RGB) & (0xFF));

      this.fogColor = new Color(red, green, blue);
      // Invalidates the cached vector so ApplyFog and GetColorVector rebuild it.
      this.colorDirty = true;
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <returns>Int32</returns>
    public int getColor()
    {
      return (this.fogColor.R << 16) | (this.fogColor.G << 8) | this.fogColor.B;
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Object3D</returns>
    internal override Object3D CreateCopy()
    {
      return new Fog(this);
    }

    internal override void AppendFields(StringBuilder builder)
    {
      builder.Append("Color:");
      builder.AppendFormat("0x{0:X8}", this.fogColor.PackedValue);

      builder.Append(" Mode:");
      // The index depends on EXPONENTIAL and LINEAR being consecutive from 80. Other mode values
      // fall outside the name table.
      builder.Append(Fog.ModeNames[this.fogMode - EXPONENTIAL]);

      if (this.fogMode == EXPONENTIAL)
      {
        builder.Append(" Density:");
        builder.Append(this.fogDensity);
      }
      else
      {
        builder.Append(" Near:");
        builder.Append(this.nearDistance);

        builder.Append(" Far:");
        builder.Append(this.farDistance);
      }

      builder.Append(' ');

      base.AppendFields(builder);
    }

    internal override void ApplyTrackValues(int property, float[] values)
    {
      switch (property)
      {
        case 258:
          this.fogColor = new Color(values[0], values[1], values[2]);
          // Track floats are stored as the vector directly, so no rebuild from the byte color is
          // needed and the dirty flag is cleared.
          this.colorVector.X = values[0];
          this.colorVector.Y = values[1];
          this.colorVector.Z = values[2];
          this.colorDirty = false;
          break;

        case 263:
          this.farDistance = values[0];
          break;

        case 260:
          this.fogDensity = values[0];
          // Negative density is clamped to zero; the distances are not clamped.
          if (this.fogDensity < 0.0f)
          {
            this.fogDensity = 0.0f;
          }

          break;

        case 267:
          this.nearDistance = values[0];
          break;
      }
    }

    /// <summary>
    /// Applies the fog to the specified effect.
    /// </summary>
    /// <param name="effect">The effect.</param>
    internal void ApplyFog(IEffectFog effect)
    {
      // The shared default fog turns fog off on the effect.
      if (this != Fog.DefaultFog)
      {
        if (this.fogMode == LINEAR)
        {
          effect.FogStart = this.nearDistance;
          effect.FogEnd = this.farDistance;
        }
        else
        {
          // Only linear fog can be expressed through IEffectFog; exponential mode throws.
          throw new System.NotSupportedException(Fog.ModeNames[this.fogMode - EXPONENTIAL] + " is not supported");
        }

        if (this.colorDirty)
        {
          // The cached vector is refreshed but the dirty flag is left set, so this conversion
          // repeats on each call until a color track clears it.
          this.colorVector = this.fogColor.ToVector3();
        }

        effect.FogColor = this.colorVector;
        effect.FogEnabled = true;
      }
      else
      {
        effect.FogEnabled = false;
      }
    }

    /// <summary>
    /// Gets the color as a vector.
    /// </summary>
    /// <returns>Vector3</returns>
    internal Vector3 GetColorVector()
    {
      if (this.colorDirty)
      {
        this.colorVector = this.fogColor.ToVector3();
      }

      return this.colorVector;
    }
  }
}
