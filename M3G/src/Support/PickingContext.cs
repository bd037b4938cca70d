/*
 * Keeps the working state for ray intersection queries: an axis-aligned box that can be saved and
 * restored through a stack, a viewing camera, the current intersection record and a few numeric
 * settings, all cleared together by Reset. One lazily created instance is reachable through
 * Instance, so callers share that state. Two static helpers test a ray against a triangle and
 * against a box. GetPickBounds combines the current box with the intersection's distance to
 * produce an ordered min/max pair.
 */
using System;
using System.Collections.Generic;
using com.zenmetor.m3g;

namespace Support
{
    internal sealed class PickingContext
    {
        public BoundsBox CurrentBounds;
        public RayIntersection Intersection;
        public Camera ViewCamera;
        private List<BoundsBox> boundsStack;
        private int depth;
        private static PickingContext instance;
        private ushort mode;
        private ushort layer;
        private ushort flags;
        private float minDistance;
        private float maxDistance;

        public PickingContext()
        {
            boundsStack = new List<BoundsBox>();
        }

        /// <summary>
        /// Saves a copy of CurrentBounds (BoundsBox is a struct), so a later PopBounds restores the
        /// box as it was here even after nested changes.
        /// </summary>
        public void PushBounds()
        {
            boundsStack.Add(CurrentBounds);
        }

        /// <summary>
        /// Restores the most recently pushed box and drops it from the stack. Without a matching
        /// PushBounds the stack is empty, i is -1 and the list indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void PopBounds()
        {
            int i = boundsStack.Count - 1;
            CurrentBounds = boundsStack[i];
            boundsStack.RemoveAt(i);
        }

        public void Reset()
        {
            boundsStack.Clear();
            ViewCamera = null;
            Intersection = null;
            depth = 0;
            // Zeroes both corners so Extent becomes the zero vector; the scalar settings below are
            // cleared too, leaving nothing from an earlier query.
            CurrentBounds.Min = CurrentBounds.Max = Vector.Zero;
            this.Mode = 0;
            this.Layer = 0;
            this.Flags = 0;
            this.MinDistance = 0f;
            MaxDistance = 0f;
        }

        public int Depth
        {
            get { return depth; }
            set { depth = value; }
        }

        /// <summary>
        /// Maps both corners as points (w = 1) through transform. The corners move independently
        /// and are not reordered, so after a rotation or mirror Min may exceed Max on some axis;
        /// GetPickBounds sorts components when it builds its box.
        /// </summary>
        public void TransformBounds(ref Transform2 transform)
        {
            CurrentBounds.Min = transform.TransformPoint(ref CurrentBounds.Min, 1f);
            CurrentBounds.Max = transform.TransformPoint(ref CurrentBounds.Max, 1f);
        }

        public List<BoundsBox> BoundsStack
        {
            get { return boundsStack; }
        }

        public static bool IntersectTriangle(ref Vector direction, ref Vector origin, ref Vector vertex1, ref Vector vertex2, ref Vector vertex0, int culling, out float distance,
                      out float u, out float v)
        {
            // Outputs start at zero, so every early rejection leaves distance, u and v at 0.
            distance = 0;
            u = 0;
            v = 0;
            // Edges are taken from vertex0. With % used as the cross product and * as the dot
            // product, this follows the Möller–Trumbore test, keeping values scaled by det until
            // the single division at the end.
            Vector edge1 = vertex1 - vertex0;
            Vector edge2 = vertex2 - vertex0;
            Vector pvec = direction % edge2;
            float det = edge1 * pvec;
            // A det near zero means the ray runs parallel to the triangle's plane, so there is no
            // single hit point.
            if (FloatMath.IsZero(det))
            {
                return false;
            }
            // The sign of det tells which side of the triangle the ray meets. A culling value of
            // 0xa1 drops positive-det hits, 0xa0 drops negative-det hits, and any other value
            // keeps both.
            if (det > 0 && culling == 0xa1)
            {
                return false;
            }
            if (det < 0 && culling == 0xa0)
            {
                return false;
            }
            Vector tvec = origin;
            tvec.Subtract(ref vertex0);
            float p = tvec * pvec;
            // p is the first barycentric coordinate times det. It must lie between 0 and det, with
            // the bounds mirrored when det is negative.
            if (det > 0)
            {
                if (p < 0 || p > det)
                {
                    return false;
                }
            }
            if (det < 0)
            {
                if (p > 0 || p < det)
                {
                    return false;
                }
            }
            Vector qvec = tvec % edge1;
            float q = direction * qvec;
            // q is the second coordinate times det. p + q may exceed det by the factor 1.000015,
            // so hits just past the edge opposite vertex0 still count; for a negative det the same
            // factor widens the bound in the other direction.
            if (det > 0)
            {
                if (q < 0 || p + q > det * 1.000015f)
                {
                    return false;
                }
            }
            if (det < 0)
            {
                if (q > 0 || p + q < det * 1.000015f)
                {
                    return false;
                }
            }
            // Example: vertex0 (0,0,0), vertex1 (1,0,0), vertex2 (0,1,0), origin (0.25,0.25,1) and
            // direction (0,0,-1) give det 1, p 0.25, q 0.25 and qw 1, so distance 1, u 0.25 and v
            // 0.25. Distance is measured in multiples of direction, and a hit behind the origin
            // returns false.
            float idet = 1 / det;
            float qw = edge2 * qvec;
            distance = qw * idet;
            u = p * idet;
            v = q * idet;
            return distance >= 0;
        }

        /// <summary>
        /// The direction is normalized before the XNA Ray is built. Ray.Intersects returns a
        /// nullable distance that is null on a miss, so only a hit along the forward ray counts.
        /// </summary>
        public static bool IntersectBox(Vector origin, Vector direction, Vector min, Vector max)
        {
            direction.Normalize();
            Microsoft.Xna.Framework.Ray ray = new Microsoft.Xna.Framework.Ray(origin.vector, direction.vector);
            Microsoft.Xna.Framework.BoundingBox box = new Microsoft.Xna.Framework.BoundingBox(min.vector, max.vector);
            if (ray.Intersects(box).HasValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scales the box extent by the intersection distance, adds it to Min, then sorts each
        /// axis. Example: Min (0,0,0), Max (2,-4,0) and distance 0.5 give end (1,-2,0), min
        /// (0,-2,0) and max (1,0,0). Intersection must be set beforehand, because it is read
        /// without a null check.
        /// </summary>
        public void GetPickBounds(out Vector min, out Vector max)
        {
            Vector start = this.CurrentBounds.Min;
            Vector extent = this.CurrentBounds.Extent;
            float distance = Intersection.getDistance();
            extent.Scale(distance);
            Vector end = start + extent;
            min = new Vector(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Min(start.Z, end.Z));
            max = new Vector(Math.Max(start.X, end.X), Math.Max(start.Y, end.Y), Math.Max(start.Z, end.Z));
        }

        public ushort Mode
        {
            get { return mode; }
            set { mode = value; }
        }

        public ushort Layer
        {
            get { return layer; }
            set { layer = value; }
        }

        public ushort Flags
        {
            get { return flags; }
            set { flags = value; }
        }

        public float MinDistance
        {
            get { return minDistance; }
            set { minDistance = value; }
        }

        public float MaxDistance
        {
            get { return maxDistance; }
            set { maxDistance = value; }
        }

        /// <summary>
        /// Created on first access and reused after that; Reset, not a new instance, clears it
        /// between queries.
        /// </summary>
        internal static PickingContext Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PickingContext();
                }
                return instance;
            }
        }

        /// <summary>
        /// Axis-aligned box given by two corners. Extent is Max minus Min, and SetExtent keeps Min
        /// and moves Max to Min plus the given extent.
        /// </summary>
        public struct BoundsBox
        {
            public Vector Min;
            public Vector Max;

            public Vector Extent
            {
                get { return this.Max - this.Min; }
            }

            public void SetExtent(Vector value)
            {
                this.Max = this.Min + value;
            }
        }
    }
}
