namespace Support
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Graphics;

  /// <summary> Struct LightTransform. </summary>
  internal struct LightTransform
  {
    /// <summary> The source light. </summary>
    internal com.zenmetor.m3g.Light SourceLight;

    /// <summary> The light direction. </summary>
    internal Vector transform;

    /// <summary>
    /// Initializes a new instance of the LightTransform struct.
    /// </summary>
    /// <param name="light">The light.</param>
    /// <param name="matrix">The transform.</param>
    public LightTransform(com.zenmetor.m3g.Light light, ref Transform2 matrix)
    {
      this.SourceLight = light;

      // Ambient lights have no direction, so they get a zero vector.
      switch (light.getMode())
      {
        case com.zenmetor.m3g.Light.DIRECTIONAL:
        case com.zenmetor.m3g.Light.OMNI:
        case com.zenmetor.m3g.Light.SPOT:
          // Transforms the origin and the point (0, 0, -1) and subtracts them. This gives the
          // direction of the light's local negative Z axis with translation cancelled; it is then
          // normalized.
          Vector p0 = matrix * Vector.Zero;
          Vector p1 = matrix * Vector.NegUnitZ;
          this.transform = p1 - p0;
          this.transform.Normalize();
          break;
        default:
          this.transform = Vector.Zero;
          break;
      }
    }
  }
}
