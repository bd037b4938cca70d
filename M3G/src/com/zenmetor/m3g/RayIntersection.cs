using Microsoft.Xna.Framework;
using System;
using Support;

namespace com.zenmetor.m3g
{
  /// <summary>
  /// Result of a pick query. Only two texture units, 0 and 1, are stored.
  /// </summary>
  public class RayIntersection
  {

    public RayIntersection()
    {
      intersected = null;
      submeshIndex = 0;
      distance = 0;
      textureS0 = 0;
      textureT0 = 0;
      textureS1 = 0;
      textureT1 = 0;

      normal = Vector.Zero;
      rayStart = Vector.Zero;
      rayEnd = Vector.Zero;
    }

    /*
     * Returns the node that was intersected.
     * @return the node that was intersected.
     */
    public Node getIntersected()
    {
      return this.intersected;
    }

    /*
     * Retrieves the pick ray as start and end points.
     *
     * @param ray pick ray array with minimum size six.
     * @exception ArgumentException is thrown if the ray array is smaller than six.
     */
    public void getRay(float[] ray)
    {
      if (ray.Length < 6)
      {
        throw new ArgumentException();
      }
      ray[0] = rayStart.X;
      ray[1] = rayStart.Y;
      ray[2] = rayStart.Z;
      ray[3] = rayEnd.X;
      ray[4] = rayEnd.Y;
      ray[5] = rayEnd.Z;
    }

    /*
     * Returns the distance along the ray from its origin to the intersection point.
     *
     * @return Returns the distance along the ray from its origin to the intersection point.
     */
    public float getDistance()
    {
      return distance;

    }

    /*
     *    Returns the submesh index of the submesh that was intersected. 
     *    @return an int representing the submesh index of the submesh that was intersected.
     */
    public int getSubmeshIndex()
    {
      return submeshIndex;
    }

    /*
     *  Returns the texture coordinate S at the point of intersection.
     *  @param index index of the texture unit for which the texture coordinate is requested.
     *  @return S texture coordinate corresponding to the point of intersection.
     */
    public float getTextureS(int index)
    {
      switch (index)
      {
        case 0:
          return textureS0;
        case 1:
          return textureS1;
        default:
          // Only units 0 and 1 exist; any other index throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    /*
     * Returns the texture coordinate T at the point of intersection.
     * @param index index of the texture unit for which the texture coordinate is requested.
     * @return T texture coordinate corresponding to the point of intersection.
     */
    public float getTextureT(int index)
    {
      switch (index)
      {
        case 0:
          return textureT0;
        case 1:
          return textureT1;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    /*
     * Returns the normal vector of the primitive at the point of intersection.
     * @return a float representing the normal vector of the primitive at the point of intersection.
     */
    public float getNormalX()
    {
      return normal.X;
    }

    /*
     * Returns the normal vector of the primitive at the point of intersection.
     * @return a float representing the normal vector of the primitive at the point of intersection.
     */
    public float getNormalY()
    {
      return normal.Y;
    }

    /*
     * Returns the normal vector of the primitive at the point of intersection.
     * @return a float representing the normal vector of the primitive at the point of intersection.
     */
    public float getNormalZ()
    {
      return normal.Z;
    }

    internal void SetIntersected(Node node)
    {
      intersected = node;
    }

    internal void SetSubmeshIndex(int n)
    {
      submeshIndex = n;
    }

    internal void SetDistance(float f)
    {
      distance = f;
    }

    internal void SetTextureS(int index, float value_0)
    {
      // Other indexes are ignored here, unlike the getters, which throw.
      switch (index)
      {
        case 0:
          textureS0 = value_0;
          break;
        case 1:
          textureS1 = value_0;
          break;
      }
    }

    internal void SetTextureT(int index, float value_0)
    {
      switch (index)
      {
        case 0:
          textureT0 = value_0;
          break;
        case 1:
          textureT1 = value_0;
          break;
      }
    }

    internal void SetNormal(ref Vector n)
    {
      normal = n;
    }

    internal void SetRay(ref Vector start, ref Vector end)
    {
      rayStart = start;
      rayEnd = end;
    }

    private Node intersected = null;

    private int submeshIndex;
    private float distance;

    private float textureS0;
    private float textureT0;
    private float textureS1;
    private float textureT1;

    private Vector normal;
    private Vector rayStart;
    private Vector rayEnd;

    /// <summary>
    /// Single instance reused across callers; its contents change with each use.
    /// </summary>
    internal static RayIntersection Shared = new RayIntersection();
  }
}
