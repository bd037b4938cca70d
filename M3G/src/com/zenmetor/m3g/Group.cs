/*
 * Group keeps its children in a singly linked sibling list reached through FirstChild and
 * NextSibling, so adding, removing, counting, indexing, dumping and visiting all walk that list
 * from the front. Both pick overloads prepare the PickingContext singleton with a ray segment and
 * the scope mask, reset the RayIntersection to no hit at float.MaxValue, then call Render. Render
 * recursively carries the bounds into each child's space, pushing before and popping after every
 * child. When no RayIntersection is passed, the shared one is used and its hit is cleared again,
 * so only the returned bool tells whether something was hit.
 */
using System;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Support;

namespace com.zenmetor.m3g
{
    public class Group : Node
    {
        /*
         * Public Methods
         */

        public Group()
        {
        }

        public void addChild(Node child)
        {
            // Adding a node that already has this group as parent returns without error or
            // reordering.
            if (this == child.getParent())
            {
                return;
            }
            
            // Rejects self, a World, a node whose Parent() is non-null, and any ancestor of this
            // group, which would close a cycle in the tree.
            if (child == this || child is World || child.Parent() != null || child.IsAncestorOf(this))
            {
                throw new ArgumentException("child");
            }

            // Walks to the last sibling so the new child is appended at the end, which costs one
            // step per existing child.
            Node children = FirstChild();
            
            if (children != null)
            {
                while (children.NextSibling() != null)
                {
                    children = children.NextSibling();
                }
                
                child.InsertAfter(children, true);
            }
            else
            {
                child.AddChild(this, true);
            }
        }

        public void removeChild(Node child)
        {
            if (child == null)
            {
                return;
            }
            
            // A marked node is rejected before the search, even if it is among this group's
            // children.
            if (child.IsMarked())
            {
                throw new ArgumentException ("child");
            }
            
            // Only a node found in this group's own child list is detached; any other node is left
            // untouched and nothing is thrown.
            for (Node c = FirstChild(); c != null; c = c.NextSibling())
            {
                if (c == child)
                {
                    c.Detach();
                    return;
                }
            }
        }

        public int getChildCount()
        {
            // There is no stored count, so every call walks the whole list.
            int i = 0;
            
            for (Node c = FirstChild(); c != null; c = c.NextSibling())
            {
                ++i;
            }
            
            return i;
        }

        public Node getChild(int index)
        {
            // A negative index is rejected up front; the countdown below would only stop at the
            // end of the list.
            if (index < 0)
            {
                throw new IndexOutOfRangeException("index");
            }

            Node child = FirstChild();
            
            // The index counts down once per step; for index 2 it moves past the first and second
            // child and stops on the third, while running out of siblings leaves child null.
            while (child != null && index-- != 0)
            {
                child = child.NextSibling();
            }

            if (child == null)
            {
                throw new IndexOutOfRangeException("index");
            }
            
            return child;
        }

        public bool pick(int scope,
                         float ox, float oy, float oz,
                         float dx, float dy, float dz,
                         RayIntersection ri)
        {
            Vector direction = new Vector(dx, dy, dz);

            if (direction.IsZero)
            {
                throw new ArgumentException("dx = dy = dz = 0");
            }

            if (ri == null)
            {
                // The shared instance stands in for a missing argument, and its hit is cleared
                // again below.
                ri = RayIntersection.Shared;
            }

            PickingContext stack = PickingContext.Instance;

            stack.Reset();
            stack.ViewCamera = null;
            // Depth holds the scope mask, which is ANDed with each node's getScope to decide
            // whether it is traversed.
            stack.Depth = scope;
            // The ray is stored as bounds: Min is the origin and the extent is the unnormalized
            // direction.
            stack.CurrentBounds.Min = new Vector(ox, oy, oz);
            stack.CurrentBounds.SetExtent(direction);
            stack.Intersection = ri;
            ri.SetIntersected(null);
            // Starting at float.MaxValue lets the first hit found during Render count as the
            // nearest.
            ri.SetDistance(float.MaxValue);

            ri.SetRay(ref stack.CurrentBounds.Min, ref direction);

            bool hit = false;
            
            // If this group itself is not pickable or not in scope, no traversal happens and false
            // is returned.
            if (isPickingEnabled() && (stack.Depth & getScope()) != 0)
            {
                Render(stack);

                Node intersected = ri.getIntersected();
                
                if (intersected != null)
                {
                    hit = true;
                    
                    if (ri != RayIntersection.Shared)
                    {
                        intersected.Pick(ri, stack);
                    }
                    else
                    {
                        ri.SetIntersected(null);
                    }
                }
            }
            
            return hit;
        }

        public bool pick(int scope, float x, float y, Camera camera, RayIntersection ri)
        {
            if (camera == null)
            {
                throw new ArgumentNullException("camera");
            }
            
            // The camera must share this group's root so that the camera-to-group transform below
            // exists.
            if (!Node.SameRoot(this, camera))
            {
                throw new ArgumentException("camera");
            }

            if (ri == null)
            {
                ri = RayIntersection.Shared;
            }

            PickingContext stack = PickingContext.Instance;

            stack.Reset();
            stack.Depth = scope;
            stack.ViewCamera = camera;

            Transform2 projection;

            camera.GetCheckedProjectionMatrix(out projection);

            // The projection is inverted in place so that it maps clip space back to camera space.
            if (!projection.Invert())
            {
                throw new ArithmeticException("uninvertible");
            }

            // Transform 2D screen coordinate points from viewport screen space
            //     into clip space.

            Vector p = new Vector(x * 2 - 1,
                                  1 - y * 2,
                                  -1);
    
            // Screen x 0..1 becomes -1..1, and y is flipped so 0 is the top; x=0.5, y=0.25 gives
            // (0, 0.5). The near point has z=-1 and the far point z=1.
            stack.CurrentBounds.Min = p;
            
            p.Z = 1.0f;

            stack.CurrentBounds.Max = p;
            // The clip-space segment is pushed before it is transformed.
            stack.PushBounds();

            // Transform ray position and vector from clip space into viewport
            //     screen space.

            stack.TransformBounds(ref projection);

            stack.PushBounds();

            Transform2 cameraToWorldTransform;

            Node.GetTransformBetween(camera, this, out cameraToWorldTransform);
            
            cameraToWorldTransform.UpdateFlags();
            
            stack.TransformBounds(ref cameraToWorldTransform);

            stack.Intersection = ri;
            ri.SetIntersected(null);
            ri.SetDistance(float.MaxValue);

            // The direction runs from the near point to the far point in group space, so its
            // length is the segment length, not 1.
            Vector direction = stack.CurrentBounds.Extent;

            ri.SetRay(ref stack.CurrentBounds.Min, ref direction);

            bool hit = false;
    
            if (isPickingEnabled() &&
                (stack.Depth & getScope()) != 0)
            {
                Render(stack);
                
                // The camera is cleared after traversal, before Pick is called on the hit node.
                stack.ViewCamera = null;
                
                Node intersected = ri.getIntersected();
                
                if (intersected != null)
                {
                    hit = true;
                    
                    if (ri != RayIntersection.Shared)
                    {
                        intersected.Pick(ri, stack);
                    }
                    else
                    {
                        ri.SetIntersected(null);
                    }
                }
            }
            
            return hit;
        }

        /*
         * friends and internal
         */

        internal Group(Group obj)
            : base(obj)
        {
        }

        internal override int GetLocalUpdateTime(int level, int view)
        {
            // Starts from this node's own time and lowers it with each child's, giving the minimum
            // over the group and its direct children.
            int result = base.GetLocalUpdateTime(level, view);

            for (Node child = FirstChild(); child != null; child = child.NextSibling())
            {
                result = Object3D.MinUpdateTime(child, level, view, result);
            }

            return result;
        }

        internal override Object3D CreateCopy()
        {
            return new Group(this);
        }

        internal override void Render(PickingContext pickStack)
        {
            // Each child starts from the same bounds, because they are pushed before the child's
            // transform is applied and popped afterwards.
            for (Node c = FirstChild(); c != null; c = c.NextSibling())
            {
                Transform2 objectToWorldTransform;
                
                c.GetWorldTransformInto(out objectToWorldTransform);
                
                // The bounds are carried by the inverse of the child's world transform; a singular
                // transform aborts the whole pick with an exception.
                bool invertible = objectToWorldTransform.Invert();
                
                if (!invertible)
                {
                    throw new ArithmeticException("uninvertible");
                }
                
                pickStack.PushBounds();
                
                pickStack.TransformBounds(ref objectToWorldTransform);
                
                // Children that are not pickable or out of scope are skipped, but their push and
                // pop still happen.
                if (c.isPickingEnabled() && (pickStack.Depth & c.getScope()) != 0)
                {
                    c.Render(pickStack);
                }
                
                // Restore the previous transform from the stack.
                pickStack.PopBounds();
            }
        }

        internal override void AppendFields(StringBuilder sb)
        {
            // With no children this writes "Children:{ } " before the base fields.
            sb.Append("Children:{");
            
            for (Node c = FirstChild(); c != null; c = c.NextSibling())
            {
                sb.Append(' ');
                Object3D.AppendObjectHeader(sb, c);
            }
            
            sb.Append(" }");
            sb.Append(' ');

            base.AppendFields(sb);
        }

        internal override bool VisitReferences(Object3D.IObject3DVisitor cb)
        {
            for (Node c = FirstChild(); c != null; c = c.NextSibling())
            {
                // Visiting stops at the first child the visitor rejects, and base references are
                // then not visited.
                if (!cb.Visit(c))
                {
                    return false;
                }
            }

            return base.VisitReferences(cb);
        }
    }
}
