/*
 * Defines an empty attribute class with only a parameterless constructor.
 */
namespace System.Runtime.CompilerServices
{
  public class SuppressIldasmAttribute : System.Attribute
  {
    public SuppressIldasmAttribute()
    {
    }
  }
}
