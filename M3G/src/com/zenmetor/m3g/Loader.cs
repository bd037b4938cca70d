/*
 * Loads content by name through the engine's content manager and turns it into an array of scene
 * objects. When the result is an array, each entry is prepared: a node is walked recursively,
 * through a skinned mesh's skeleton or else a group's children, before its own tracks advance, and
 * any other object advances its tracks directly. A plain texture is wrapped in a single Image2D,
 * and any other result raises ContentLoadException.
 */
namespace com.zenmetor.m3g
{
  using Microsoft.Xna.Framework.Content;
  using Microsoft.Xna.Framework.Graphics;
  using impl.engine;

  /// <summary> Class Loader. </summary>
  public static class Loader
  {
    /// <summary>
    /// Loads the specified name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>Object3D[].</returns>
    public static Object3D[] load(string name)
    {
      ContentManager contentManager = Engine.GetContentManager();

      // Loading as object lets one call return either an object array or a texture, which the
      // casts below tell apart.
      object result = contentManager.Load<object>(name);

      Object3D[] objects = result as Object3D[];
      if (objects != null)
      {
        for (int i = 0; i < objects.Length; ++i)
        {
          Object3D object3D = objects[i];
          if (object3D is Node)
          {
            PrepareNode((Node)object3D);
          }
          else
          {
            object3D.AdvanceTracks();
          }
        }

        return objects;
      }

      Microsoft.Xna.Framework.Graphics.Texture2D texture = result as Microsoft.Xna.Framework.Graphics.Texture2D;
      if (texture != null)
      {
        Image2D image = new Image2D(100, texture, Image2D.Origin.Default);
        return new Object3D[] { image };
      }

      throw new ContentLoadException();
    }

    /// <summary>
    /// Prepares the node and its descendants.
    /// </summary>
    /// <param name="node">The node.</param>
    private static void PrepareNode(Node node)
    {
      if (node is SkinnedMesh)
      {
        SkinnedMesh skinnedMesh = (SkinnedMesh)node;
        Node skeleton = skinnedMesh.getSkeleton();
        PrepareNode(skeleton);
      }
      else if (node is Group)
      {
        Group group = (Group)node;
        for (Node child = group.FirstChild(); child != null; child = child.NextSibling())
        {
          PrepareNode(child);
        }
      }

      // This runs after the recursion, so descendants advance their tracks before their parent
      // does.
      node.AdvanceTracks();
    }
  }
}
