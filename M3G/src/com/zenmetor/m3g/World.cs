/*
 * A root scene group that adds an active camera, a background and a cached list of lights.
 * UpdateComposite fills the light list lazily by walking the enabled subtree.
 * RefreshLightsFromRoot, which can be called with any node of the tree, empties the list so the
 * next UpdateComposite rebuilds it. The camera and background also take part in copying, visiting,
 * printing, track advancing and update-time queries.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g
{
    public class World : Group
    {
        [ContentSerializer(ElementName = "ActiveCamera", SharedResource = true, Optional = true)]
        private Camera activeCamera;
        [ContentSerializer(ElementName = "Background", SharedResource=true, Optional = true)]
        private Background background = null;
        /// <summary>
        /// Cache of enabled lights; an empty list means the lights have not yet been collected.
        /// </summary>
        private ResizableList<Light> lights = new ResizableList<Light>();

        /// <summary>
        /// The camera and background arrive through the setter callbacks once the shared resources
        /// resolve.
        /// </summary>
        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);
            reader.ReadSharedResource<Camera>(setActiveCamera);
            reader.ReadSharedResource<Background>(setBackground);
        }

        public World()
            : base()
        {
        }

        /// <summary>
        /// The camera is mapped to its counterpart in the copied tree with FindCounterpart, while
        /// the background is shared by reference with the source.
        /// </summary>
        internal World(World source)
            : base(source)
        {
            if (source.activeCamera != null)
            {
                setActiveCamera((Camera)FindCounterpart(source.activeCamera, source, this));
            }
            background = source.background;
        }

        public void setBackground(Background background)
        {
            this.background = background;
        }

        public Background getBackground()
        {
            return background;
        }

        public void setActiveCamera(Camera camera)
        {
            this.activeCamera = camera;
        }

        public Camera getActiveCamera()
        {
            return activeCamera;
        }

        internal override Object3D CreateCopy()
        {
            return new World(this);
        }

        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();
            if (background != null)
            {
                background.AdvanceTracks();
            }
        }

        internal override void AppendFields(StringBuilder builder)
        {
            builder.Append("ActiveCamera:");
            AppendObjectHeader(builder, activeCamera);
            builder.Append(" Background:");
            AppendObjectHeader(builder, background);
            builder.Append(' ');
            base.AppendFields(builder);
        }

        internal override bool VisitReferences(IObject3DVisitor visitor)
        {
            return visitor.Visit(activeCamera) && visitor.Visit(background) && base.VisitReferences(visitor);
        }

        /// <summary>
        /// Climbs Parent() to the top of the tree; only a World root has a cache to clear, so any
        /// other root is left alone.
        /// </summary>
        internal static void RefreshLightsFromRoot(Node node)
        {
            Node root = node;
            while (root.Parent() != null)
            {
                root = root.Parent();
            }
            if (root is World)
            {
                ((World)root).lights.SetCount(0);
            }
        }

        /// <summary>
        /// A world with no enabled lights keeps an empty list, so each call walks the tree again.
        /// </summary>
        internal ResizableList<Light> UpdateComposite()
        {
            if (lights.Count == 0)
            {
                CollectLights(this);
            }
            return lights;
        }

        /// <summary>
        /// A node with rendering disabled is skipped together with its whole subtree.
        /// </summary>
        private void CollectLights(Node node)
        {
            if (node == null || !node.isRenderingEnabled())
            {
                return;
            }
            if (node is Light)
            {
                lights.Add((Light)node);
            }
            for (Node child = node.FirstChild(); child != null; child = child.NextSibling())
            {
                CollectLights(child);
            }
        }

        /// <summary>
        /// Folds the camera and the background into the base result with MinUpdateTime.
        /// </summary>
        internal override int GetLocalUpdateTime(int time, int elapsed)
        {
            int result = base.GetLocalUpdateTime(time, elapsed);
            result = Object3D.MinUpdateTime(activeCamera, time, elapsed, result);
            return Object3D.MinUpdateTime(background, time, elapsed, result);
        }
    }
}
