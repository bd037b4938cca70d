/*
 * An Image2D subtype with only an empty parameterless constructor and no members of its own.
 */
namespace Support
{
  internal sealed class EmptyImage2D : com.zenmetor.m3g.Image2D
  {
    public EmptyImage2D()
    {
    }
  }
}
