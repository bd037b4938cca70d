namespace Support
{
  using System.Runtime.CompilerServices;

  /// <summary> Struct ClipRect. </summary>
  internal struct ClipRect
  {
    /// <summary> The bounds. </summary>
    internal Microsoft.Xna.Framework.Rectangle Bounds;

    /// <summary>
    /// Initializes a new instance of the ClipRect struct.
    /// </summary>
    /// <param name="x">The x.</param>
    /// <param name="y">The y.</param>
    /// <param name="width">The width.</param>
    /// <param name="height">The height.</param>
    public ClipRect(int x, int y, int width, int height)
    {
      // Wraps an XNA rectangle; equality and hashing go through it.
      this.Bounds = new Microsoft.Xna.Framework.Rectangle(x, y, width, height);
    }

    /// <summary>
    /// Intersects the specified bounds.
    /// </summary>
    /// <param name="other">The bounds.</param>
    /// <returns>Boolean</returns>
    public bool IntersectInPlace(ref ClipRect other)
    {
      // Replaces this rectangle with its overlap with the other. If they do not overlap, the
      // result is an empty rectangle.
      Microsoft.Xna.Framework.Rectangle.Intersect(ref this.Bounds, ref other.Bounds, out this.Bounds);
      // True only when some area remains; touching edges give zero width or height and count as no
      // overlap.
      return this.Bounds.Width > 0 && this.Bounds.Height > 0;
    }

    /// <summary>
    /// Implements the ==.
    /// </summary>
    /// <param name="first">The bounds1.</param>
    /// <param name="second">The bounds2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator ==(ClipRect first, ClipRect second)
    {
      return first.Bounds == second.Bounds;
    }

    /// <summary>
    /// Implements the !=.
    /// </summary>
    /// <param name="first">The bounds1.</param>
    /// <param name="second">The bounds2.</param>
    /// <returns>The result of the operator.</returns>
    public static bool operator !=(ClipRect first, ClipRect second)
    {
      return first.Bounds != second.Bounds;
    }

    /// <summary>
    /// Determines whether the specified object is equal to this instance.
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns>Boolean</returns>
    public override bool Equals(object obj)
    {
      // Boxed values of other types, and null, compare unequal.
      if (obj == null || !(obj is ClipRect))
      {
        return false;
      }

      return this == (ClipRect)obj;
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    /// <returns>Int32</returns>
    public override int GetHashCode()
    {
      // Consistent with ==, since both use only the rectangle.
      return this.Bounds.GetHashCode();
    }

    /// <summary>
    /// Gets the left edge.
    /// </summary>
    /// <value>X.</value>
    [SpecialName]
    public int GetLeft()
    {
      return this.Bounds.X;
    }

    /// <summary>
    /// Gets the top edge.
    /// </summary>
    /// <value>Y.</value>
    [SpecialName]
    public int GetTop()
    {
      return this.Bounds.Y;
    }

    /// <summary>
    /// Gets the width.
    /// </summary>
    /// <value>Width.</value>
    [SpecialName]
    public int GetWidth()
    {
      return this.Bounds.Width;
    }

    /// <summary>
    /// Gets the height.
    /// </summary>
    /// <value>Height.</value>
    [SpecialName]
    public int GetHeight()
    {
      return this.Bounds.Height;
    }

    /// <summary>
    /// Returns the string form.
    /// </summary>
    /// <returns>String</returns>
    public override string ToString()
    {
      return this.Bounds.ToString();
    }
  }
}
