namespace com.zenmetor.m3g
{
  using System.Text;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Graphics;

  /// <summary> Class Material. </summary>
  public class Material : Object3D
  {
    /// <summary> The AMBIENT. </summary>
    public const int AMBIENT = 1024;

    /// <summary> The DIFFUSE. </summary>
    public const int DIFFUSE = 2048;

    /// <summary> The EMISSIVE. </summary>
    public const int EMISSIVE = 4096;

    /// <summary> The SPECULAR. </summary>
    public const int SPECULAR = 8192;

    /// <summary> The default material. </summary>
    internal static readonly Material DefaultMaterial = new Material();

    /// <summary> The empty material. </summary>
    internal static readonly Material EmptyMaterial = new Material();

    /// <summary> The ambient color. </summary>
    [ContentSerializer(ElementName = "AmbientColor")]
    internal Color ambientColor;

    /// <summary> The diffuse color. </summary>
    [ContentSerializer(ElementName = "DiffuseColor")]
    private Color diffuseColor;

    /// <summary> The emissive color. </summary>
    [ContentSerializer(ElementName = "EmissiveColor")]
    private Color emissiveColor;

    /// <summary> The specular color. </summary>
    [ContentSerializer(ElementName = "SpecularColor")]
    private Color specularColor;

    /// <summary> The shininess. </summary>
    [ContentSerializer(ElementName = "Shininess")]
    private float shininessValue;

    /// <summary> Whether vertex color tracking is enabled. </summary>
    [ContentSerializer(ElementName = "VertexColorTrackingEnabled")]
    private bool vertexColorTracking;

    /// <summary>
    /// Reads the specified stream.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal override void ReadContent(ContentReader reader)
    {
      // Field order must match the serialized order after the base fields.
      base.ReadContent(reader);

      this.ambientColor = reader.ReadColor();
      this.diffuseColor = reader.ReadColor();
      this.emissiveColor = reader.ReadColor();
      this.specularColor = reader.ReadColor();
      this.shininessValue = reader.ReadSingle();
      this.vertexColorTracking = reader.ReadBoolean();
    }

    /// <summary>
    /// Initializes a new instance of the Material class.
    /// </summary>
    public Material()
    {
      this.vertexColorTracking = false;
      // Ambient and diffuse defaults are 0.2 and 0.8 grey (51 and 204 of 255); diffuse has full
      // alpha.
      this.ambientColor = new Color(51, 51, 51);
      this.diffuseColor = new Color(204, 204, 204, 255);
    }

    /// <summary>
    /// Initializes a new instance of the Material class.
    /// </summary>
    /// <param name="source">The material.</param>
    internal Material(Material source) : base(source)
    {
      this.ambientColor = source.ambientColor;
      this.diffuseColor = source.diffuseColor;
      this.emissiveColor = source.emissiveColor;
      this.specularColor = source.specularColor;
      this.vertexColorTracking = source.vertexColorTracking;
      this.shininessValue = source.shininessValue;
    }

    /// <summary>
    /// Sets the color.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <param name="ARGB">The ARGB.</param>
    public void setColor(int target, int ARGB)
    {
      // Unpacks 0xAARRGGBB. Alpha is used only for the diffuse color; the other targets become
      // fully opaque.
      byte alpha = (byte)((ARGB >> 24) & (0xFF));
      byte red = (byte)((ARGB >> 16) & (0xFF));
      byte green = (byte)((ARGB >> 8) & (0xFF));
      byte blue = (byte)((ARGB) & (0xFF));

      switch (target)
      {
        case AMBIENT:
          this.ambientColor = new Color(red, green, blue);
          break;
        case DIFFUSE:
          this.diffuseColor = new Color(red, green, blue, alpha);
          break;
        case EMISSIVE:
          this.emissiveColor = new Color(red, green, blue);
          break;
        case SPECULAR:
          this.specularColor = new Color(red, green, blue);
          break;
        default:
          // Any target other than the four constants is rejected. Targets are single values, not
          // combined flags.
          throw new System.IndexOutOfRangeException("target");
      }
    }

    /// <summary>
    /// Gets the color.
    /// </summary>
    /// <param name="target">The target.</param>
    /// <returns>Int32</returns>
    public int getColor(int target)
    {
      switch (target)
      {
        case AMBIENT:
          return ToArgb(this.ambientColor);
        case DIFFUSE:
          return ToArgb(this.diffuseColor);
        case EMISSIVE:
          return ToArgb(this.emissiveColor);
        case SPECULAR:
          return ToArgb(this.specularColor);
        default:
          throw new System.IndexOutOfRangeException("target");
      }
    }

    /// <summary>
    /// Packs a color as ARGB.
    /// </summary>
    /// <param name="color">The color.</param>
    /// <returns>Int32</returns>
    private static int ToArgb(Color color)
    {
      // Inverse of setColor's unpacking. An alpha above 127 makes the result negative, since the
      // top bit is the int sign.
      return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
    }

    /// <summary>
    /// Sets the shininess.
    /// </summary>
    /// <param name="shininess">The shininess.</param>
    public void setShininess(float shininess)
    {
      this.shininessValue = shininess;
    }

    /// <summary>
    /// Gets the shininess.
    /// </summary>
    /// <returns>Single</returns>
    public float getShininess()
    {
      return this.shininessValue;
    }

    /// <summary>
    /// Sets the vertex color tracking enable.
    /// </summary>
    /// <param name="enable">if set to <c>true</c> [enable].</param>
    public void setVertexColorTrackingEnable(bool enable)
    {
      this.vertexColorTracking = enable;
    }

    /// <summary>
    /// Is vertex color tracking enabled.
    /// </summary>
    /// <returns>Boolean</returns>
    public bool isVertexColorTrackingEnabled()
    {
      return this.vertexColorTracking;
    }

    /// <summary>
    /// Property codes come from animation tracks. Color tracks take float components in the 0 to 1
    /// range and leave diffuse alpha unchanged. Unknown codes are ignored.
    /// </summary>
    internal override void ApplyTrackValues(int property, float[] values)
    {
      switch (property)
      {
        case 257:
          this.ambientColor = new Color(values[0], values[1], values[2]);
          break;
        case 261:
          this.diffuseColor = new Color(values[0], values[1], values[2]) { A = this.diffuseColor.A };
          break;
        case 256:
          // Alpha track values are clamped to 0..1 and scaled to a byte, so 0.5 becomes 127.
          this.diffuseColor.A = (byte)(255.0f * MathHelper.Clamp(values[0], 0.0f, 1.0f));
          break;
        case 262:
          this.emissiveColor = new Color(values[0], values[1], values[2]);
          break;
        case 271:
          // Shininess is clamped to 0..128 here, but setShininess does not clamp.
          this.shininessValue = MathHelper.Clamp(values[0], 0.0f, 128.0f);
          break;
        case 272:
          this.specularColor = new Color(values[0], values[1], values[2]);
          break;
      }
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Object3D</returns>
    internal override Object3D CreateCopy()
    {
      return new Material(this);
    }

    /// <summary>
    /// Appends the fields to the builder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    internal override void AppendFields(StringBuilder builder)
    {
      builder.Append("AmbientColor:");
      // PackedValue is XNA's packed form, not the ARGB layout that getColor returns.
      builder.AppendFormat("0x{0:X8}", this.ambientColor.PackedValue);

      builder.Append(" DiffuseColor:");
      builder.AppendFormat("0x{0:X8}", this.diffuseColor.PackedValue);

      builder.Append(" EmissiveColor:");
      builder.AppendFormat("0x{0:X8}", this.emissiveColor.PackedValue);

      builder.Append(" SpecularColor:");
      builder.AppendFormat("0x{0:X8}", this.specularColor.PackedValue);

      builder.Append(" Shininess:");
      builder.Append(this.shininessValue);

      builder.Append(" VertexColorTrackingEnabled:");
      builder.Append(this.vertexColorTracking);

      builder.Append(' ');
      base.AppendFields(builder);
    }

    /// <summary>
    /// Applies to AlphaTestEffect.
    /// </summary>
    /// <param name="graphicsDevice">The graphics device.</param>
    /// <param name="effect">The alpha test effect.</param>
    /// <param name="useMaterial">Whether the material colors are used.</param>
    /// <param name="overrideDiffuse">Whether the diffuse color is forced to white.</param>
    /// <param name="opaque">Whether the alpha is forced to one.</param>
    internal void ApplyAlphaTest(GraphicsDevice graphicsDevice, AlphaTestEffect effect, bool useMaterial, bool overrideDiffuse, bool opaque)
    {
      // The shared default material, or callers passing useMaterial false, give white, opaque,
      // vertex-colored output.
      if (this != Material.DefaultMaterial && useMaterial)
      {
        effect.VertexColorEnabled = this.vertexColorTracking;
        if (this.vertexColorTracking)
        {
          // With vertex color tracking, the per-vertex color replaces the diffuse color, so
          // diffuse is white and alpha is one.
          effect.DiffuseColor = Vector3.One;
          effect.Alpha = 1.0f;
        }
        else
        {
          effect.DiffuseColor = overrideDiffuse ? Vector3.One : this.diffuseColor.ToVector3();
          // Diffuse alpha is mapped from the byte range to 0..1: 255 becomes 1.0.
          effect.Alpha = opaque ? 1.0f : (this.diffuseColor.A / 255.0f);
        }
      }
      else
      {
        effect.DiffuseColor = Vector3.One;
        effect.Alpha = 1.0f;
        effect.VertexColorEnabled = true;
      }
    }

    /// <summary>
    /// Applies to BasicEffect.
    /// </summary>
    /// <param name="graphicsDevice">The graphics device.</param>
    /// <param name="effect">The basic effect.</param>
    /// <param name="useMaterial">Whether the material colors are used.</param>
    /// <param name="overrideDiffuse">Whether the diffuse color is forced to white.</param>
    /// <param name="opaque">Whether the alpha is forced to one.</param>
    internal void ApplyBasic(GraphicsDevice graphicsDevice, BasicEffect effect, bool useMaterial, bool overrideDiffuse, bool opaque)
    {
      if (this != Material.DefaultMaterial && useMaterial)
      {
        // Specular, emissive and power are set only on this path; the default branch leaves
        // whatever the effect held before.
        effect.SpecularColor = this.specularColor.ToVector3();
        effect.EmissiveColor = this.emissiveColor.ToVector3();
        effect.SpecularPower = this.shininessValue;
        effect.VertexColorEnabled = this.vertexColorTracking;

        if (this.vertexColorTracking)
        {
          effect.DiffuseColor = Vector3.One;
          effect.Alpha = 1.0f;
        }
        else
        {
          effect.DiffuseColor = overrideDiffuse ? Vector3.One : this.diffuseColor.ToVector3();
          effect.Alpha = opaque ? 1.0f : (this.diffuseColor.A / 255.0f);
        }
      }
      else
      {
        effect.DiffuseColor = Vector3.One;
        effect.Alpha = 1.0f;
        effect.VertexColorEnabled = true;
      }
    }

    /// <summary>
    /// Applies to DualTextureEffect.
    /// </summary>
    /// <param name="graphicsDevice">The graphics device.</param>
    /// <param name="effect">The dual texture effect.</param>
    /// <param name="useMaterial">Whether the material colors are used.</param>
    /// <param name="overrideDiffuse">Whether the diffuse color is forced to white.</param>
    /// <param name="opaque">Whether the alpha is forced to one.</param>
    internal void ApplyDualTexture(GraphicsDevice graphicsDevice, DualTextureEffect effect, bool useMaterial, bool overrideDiffuse, bool opaque)
    {
      if (this != Material.DefaultMaterial && useMaterial)
      {
        effect.VertexColorEnabled = this.vertexColorTracking;
        if (this.vertexColorTracking)
        {
          // The dual-texture diffuse is halved in every branch; white becomes 0.5.
          effect.DiffuseColor = Vector3.One * 0.5f;
          effect.Alpha = 1.0f;
        }
        else
        {
          effect.DiffuseColor = (overrideDiffuse ? Vector3.One : this.diffuseColor.ToVector3()) * 0.5f;
          effect.Alpha = opaque ? 1.0f : (this.diffuseColor.A / 255.0f);
        }
      }
      else
      {
        effect.DiffuseColor = Vector3.One * 0.5f;
        effect.Alpha = 1.0f;
        effect.VertexColorEnabled = true;
      }
    }
  }
}
