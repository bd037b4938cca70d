/*
 * Reads an Object3D-derived object from a content stream. A leading boolean says whether the
 * object is in an external file, which is loaded by path, or is stored inline, in which case it is
 * constructed and then filled in by its own ReadContent.
 */
namespace Support
{
    using com.zenmetor.m3g;
    using System.IO;
    using Microsoft.Xna.Framework.Content;

    internal static class ReaderHelpers
    {
        private static T readExternalResource<T>(ContentReader input) where T : Object3D
        {
            string path = input.ReadString();
            if (!Path.IsPathRooted(path))
            {
                // Relative paths are resolved against the folder of the asset being read, so an
                // external file can sit beside the file that refers to it.
                path = Path.Combine(Path.GetDirectoryName(input.AssetName), path);
            }
            Object3D[] objs = Loader.load(path);
            // Only the first loaded object is used, and the cast throws if that object is not a T.
            Object3D o = objs[0];
            return (T)o;
        }

        public delegate T ObjectFactory<T>();
        public static T ReadWithFactory<T>(ContentReader input, ObjectFactory<T> constructor) where T : Object3D
        {
            bool shared = input.ReadBoolean();
            T result = null;
            if (shared)
            {
                result = readExternalResource<T>(input);
            }
            else
            {
                result = constructor();
                result.ReadContent(input);
            }
            return result;
        }

        public static T ReadWithActivator<T>(ContentReader input) where T : Object3D, new()
        {
            bool shared = input.ReadBoolean();
            T result = null;
            if (shared)
            {
                result = readExternalResource<T>(input);
            }
            else
            {
                result = new T();
                result.ReadContent(input);
            }
            return result;
        }
    }
}
