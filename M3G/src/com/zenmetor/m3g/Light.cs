namespace com.zenmetor.m3g
{
  using System.Text;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Content;

  /// <summary> Class Light. </summary>
  public class Light : Node
  {
    /// <summary> The AMBIENT. </summary>
    public const int AMBIENT = 128;

    /// <summary> The DIRECTIONAL. </summary>
    public const int DIRECTIONAL = 129;

    /// <summary> The OMNI. </summary>
    public const int OMNI = 130;

    /// <summary> The SPOT. </summary>
    public const int SPOT = 131;

    /// <summary> The mode names. </summary>
    private static string[] ModeNames = new string[] { "AMBIENT", "DIRECTIONAL", "OMNI", "SPOT" };

    /// <summary> The constant attenuation. </summary>
    [ContentSerializer(ElementName = "AttenuationConstant")]
    private float constantAttenuation;

    /// <summary> The linear attenuation. </summary>
    [ContentSerializer(ElementName = "AttenuationLinear")]
    private float linearAttenuation;

    /// <summary> The quadratic attenuation. </summary>
    [ContentSerializer(ElementName = "AttenuationQuadratic")]
    private float quadraticAttenuation;

    /// <summary> The light color. </summary>
    [ContentSerializer(ElementName = "Color")]
    private Color lightColor;

    /// <summary> The light mode. </summary>
    [ContentSerializer(ElementName = "Mode")]
    private int lightMode;

    /// <summary> The intensity. </summary>
    [ContentSerializer(ElementName = "Intensity")]
    private float lightIntensity;

    /// <summary> The spot angle. </summary>
    [ContentSerializer(ElementName = "SpotAngle")]
    private float spotAngle;

    /// <summary> The spot exponent. </summary>
    [ContentSerializer(ElementName = "SpotExponent")]
    private float spotExponent;

    /// <summary> Whether the light has changed. </summary>
    private bool lightChanged;

    /// <summary>
    /// Reads the specified stream.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal override void ReadContent(ContentReader reader)
    {
      // Field order must match the serialized order after the base fields.
      base.ReadContent(reader);

      this.constantAttenuation = reader.ReadSingle();
      this.linearAttenuation = reader.ReadSingle();
      this.quadraticAttenuation = reader.ReadSingle();
      this.lightColor = reader.ReadColor();
      this.lightMode = reader.ReadInt32();
      this.lightIntensity = reader.ReadSingle();
      this.spotAngle = reader.ReadSingle();
      this.spotExponent = reader.ReadSingle();
    }

    /// <summary>
    /// Initializes a new instance of the Light class.
    /// </summary>
    public Light() : base()
    {
      // Defaults: a white directional light with intensity 1, no distance attenuation, and a
      // 45-degree spot.
      this.lightMode = DIRECTIONAL;
      this.lightColor = new Color(255, 255, 255);
      this.lightIntensity = 1.0f;
      this.constantAttenuation = 1.0f;
      this.linearAttenuation = 0.0f;
      this.quadraticAttenuation = 0.0f;
      this.spotAngle = 45.0f;
      this.spotExponent = 0.0f;
      this.lightChanged = true;
    }

    /// <summary>
    /// Initializes a new instance of the Light class.
    /// </summary>
    /// <param name="source">The light.</param>
    internal Light(Light source) : base(source)
    {
      this.constantAttenuation = source.constantAttenuation;
      this.linearAttenuation = source.linearAttenuation;
      this.quadraticAttenuation = source.quadraticAttenuation;
      this.lightColor = source.lightColor;
      this.lightIntensity = source.lightIntensity;
      this.spotAngle = source.spotAngle;
      this.spotExponent = source.spotExponent;
      this.lightMode = source.lightMode;
      this.lightChanged = true;
    }

    /// <summary>
    /// Sets the mode.
    /// </summary>
    /// <param name="mode">The mode.</param>
    public void setMode(int mode)
    {
      this.lightMode = mode;
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the mode.
    /// </summary>
    /// <returns>Int32</returns>
    public int getMode()
    {
      return this.lightMode;
    }

    /// <summary>
    /// Sets the intensity.
    /// </summary>
    /// <param name="intensity">The intensity.</param>
    public void setIntensity(float intensity)
    {
      this.lightIntensity = intensity;
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the intensity.
    /// </summary>
    /// <returns>Single</returns>
    public float getIntensity()
    {
      return this.lightIntensity;
    }

    /// <summary>
    /// Sets the color.
    /// </summary>
    /// <param name="RGB">The RGB.</param>
    public void setColor(int RGB)
    {
      // Only the RGB bytes change; the existing alpha is kept.
      this.lightColor.R = (byte)((RGB >> 16) & (0xFF));
      this.lightColor.G = (byte)((RGB >> 8) & (0xFF));
      this.lightColor.B = (byte)((RGB) & (0xFF));
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <returns>Int32</returns>
    public int getColor()
    {
      return (this.lightColor.R << 16) | (this.lightColor.G << 8) | this.lightColor.B;
    }

    /// <summary>
    /// Sets the spot angle.
    /// </summary>
    /// <param name="angle">The angle.</param>
    public void setSpotAngle(float angle)
    {
      this.spotAngle = angle;
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the spot angle.
    /// </summary>
    /// <returns>Single</returns>
    public float getSpotAngle()
    {
      return this.spotAngle;
    }

    /// <summary>
    /// Sets the spot exponent.
    /// </summary>
    /// <param name="exponent">The exponent.</param>
    public void setSpotExponent(float exponent)
    {
      this.spotExponent = exponent;
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the spot exponent.
    /// </summary>
    /// <returns>Single</returns>
    public float getSpotExponent()
    {
      return this.spotExponent;
    }

    /// <summary>
    /// Sets the attenuation.
    /// </summary>
    /// <param name="constant">The constant.</param>
    /// <param name="linear">The linear.</param>
    /// <param name="quadratic">The quadratic.</param>
    public void setAttenuation(float constant, float linear, float quadratic)
    {
      this.constantAttenuation = constant;
      this.linearAttenuation = linear;
      this.quadraticAttenuation = quadratic;
      this.lightChanged = true;
    }

    /// <summary>
    /// Gets the constant attenuation.
    /// </summary>
    /// <returns>Single</returns>
    public float getConstantAttenuation()
    {
      return this.constantAttenuation;
    }

    /// <summary>
    /// Gets the linear attenuation.
    /// </summary>
    /// <returns>Single</returns>
    public float getLinearAttenuation()
    {
      return this.linearAttenuation;
    }

    /// <summary>
    /// Gets the quadratic attenuation.
    /// </summary>
    /// <returns>Single</returns>
    public float getQuadraticAttenuation()
    {
      return this.quadraticAttenuation;
    }

    /// <summary>
    /// Color tracks are float components in 0..1. The spot angle is clamped to 0..90 and the
    /// exponent to 0..128; intensity is not clamped.
    /// </summary>
    internal override void ApplyTrackValues(int property, float[] values)
    {
      switch (property)
      {
        case 258:
          this.lightColor = new Color(values[0], values[1], values[2]);
          break;
        case 265:
          this.lightIntensity = values[0];
          break;
        case 273:
          this.spotAngle = MathHelper.Clamp(values[0], 0.0f, 90.0f);
          break;
        case 274:
          this.spotExponent = MathHelper.Clamp(values[0], 0.0f, 128.0f);
          break;
        // Unhandled properties go to the base class and do not set the changed flag here.
        default:
          base.ApplyTrackValues(property, values);
          return;
      }

      this.lightChanged = true;
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Object3D</returns>
    internal override Object3D CreateCopy()
    {
      return new Light(this);
    }

    /// <summary>
    /// Renders this node.
    /// </summary>
    /// <param name="context">The context.</param>
    internal override void Render(Support.PickingContext context)
    {
      // do nothing
    }

    /// <summary>
    /// Appends the fields to the builder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    internal override void AppendFields(StringBuilder builder)
    {
      builder.Append("AttenuationConstant:");
      builder.Append(this.constantAttenuation);

      builder.Append(" AttenuationLinear:");
      builder.Append(this.linearAttenuation);

      builder.Append(" AttenuationQuadratic:");
      builder.Append(this.quadraticAttenuation);

      builder.Append(" Color:");
      builder.AppendFormat("0x{0:X8}", this.lightColor.PackedValue);

      builder.Append(" Mode:");
      // The index depends on AMBIENT through SPOT being consecutive from 128.
      builder.Append(Light.ModeNames[this.lightMode - AMBIENT]);

      builder.Append(" Intensity:");
      builder.Append(this.lightIntensity);

      builder.Append(" SpotAngle:");
      builder.Append(this.spotAngle);

      builder.Append(" SpotExponent:");
      builder.Append(this.spotExponent);

      builder.Append(' ');

      base.AppendFields(builder);
    }

    /// <summary>
    /// Marks this instance dirty.
    /// </summary>
    internal override void MarkDirty()
    {
      base.MarkDirty();
      lightChanged = true;
    }

    /// <summary>
    /// Gets whether the light has changed.
    /// </summary>
    /// <returns>Boolean</returns>
    internal bool UpdateComposite()
    {
      return lightChanged;
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <returns>Color</returns>
    internal Color ClearModified()
    {
      return this.lightColor;
    }
  }
}
