/*
 * Holds a scene-graph node: its place in the tree, its rendering and picking switches, alpha
 * factor, scope and optional alignment targets, plus a cached world transform built on the
 * composite transform from Transformable. The tree is stored as first-child and next-sibling links
 * with a back link to the parent. Moving a node goes through Detach, then AddChild or InsertAfter,
 * which recompute depth levels and mark the subtree's bounds dirty. Transforms between any two
 * nodes are found by GetTransformBetween, which walks both nodes up to their common ancestor.
 * Alignment (align, AlignTree, AlignSelf) uses that transform to reorient nodes toward their
 * reference nodes.
 */
using System;
using System.Linq;
using System.Text;
using Support;
using Microsoft.Xna.Framework.Content;


namespace com.zenmetor.m3g
{
public abstract class Node : Transformable
{
	[ContentSerializer(ElementName = "NextSibling", SharedResource = true,
					   Optional = true)]
	private Node nextSibling;

	[ContentSerializer(ElementName = "FirstChild", SharedResource = true,
					  Optional = true)]
	private Node firstChild;

    /// <summary>
    /// Multiplier set to 1 by the constructor; ApplyTrackValues clamps animated values into 0..1.
    /// </summary>
    [ContentSerializer(ElementName = "AlphaFactor")]
	private float alphaFactor;

	/// <summary>
	/// Stored unsigned; setScope and getScope convert to and from int without changing the bits.
	/// </summary>
	[ContentSerializer(ElementName = "Scope")]
	private UInt32 scope;

	/// <summary>
	/// Stays null while no alignment is set, and the getters then report NONE targets and null
	/// references.
	/// </summary>
	[ContentSerializer(ElementName = "Alignment", Optional = true)]
	private Alignment alignment;

	/// <summary>
	/// Depth below the root, capped at 255; UpdateComposite counts parents instead once the cap is
	/// reached.
	/// </summary>
	[ContentSerializer(ElementName = "Level")]
	private byte level;

	private Node parent;
	
	internal Transform2 worldTransform;
	
	/// <summary>
	/// Infinity norm of worldTransform, cached whenever the world transform is recomputed or set.
	/// </summary>
	private float worldNorm;
	
	/// <summary>
	/// These bits share the ushort flags field with Transformable's TransformFlags, which use the
	/// values 1 through 16.
	/// </summary>
	[Flags]
	private enum NodeFlags
	{
		RenderingEnabled = 32,
		PickingEnabled = 64,
		Marked = 128,
		BoundsDirty = 256,
		AlignmentCache = 9,
		Default = BoundsDirty | RenderingEnabled | PickingEnabled
	}

	
	internal abstract void Render(PickingContext context);
	
	private sealed class Alignment
	{
        [ContentSerializer(ElementName = "ZTarget")]
		public int ZTarget;

        [ContentSerializer(ElementName = "YTarget")]
		public int YTarget;

        [ContentSerializer(ElementName = "ZReference", SharedResource = true)]
		public Node ZReference;

        [ContentSerializer(ElementName = "YReference", SharedResource = true)]
		public Node YReference;
	}

	/// <summary>
	/// NONE through Z_AXIS are consecutive (144..148); setAlignment range-checks against them and
	/// AppendFields indexes targetNames with value minus NONE.
	/// </summary>
	public const int NONE = 144;

	public const int ORIGIN = 145;

	public const int X_AXIS = 146;

	public const int Y_AXIS = 147;

	public const int Z_AXIS = 148;

	/// <summary>
	/// Fields are read in the order they were written. Each child is resolved as a shared resource
	/// and prepended through AddLoadedChild. The alignment references are set by callbacks once
	/// their shared resources are resolved, so they stay null until then.
	/// </summary>
	internal override void ReadContent(ContentReader input)
	{
		int count, index;
		bool hasAlignment;
		base.ReadContent(input);
		for (count = input.ReadInt32(), index = 0;
			index < count; index++)
		{
			input.ReadSharedResource<Node>(delegate(Node child)
										{
											AddLoadedChild(child);
										} );
		}
		alphaFactor = input.ReadSingle();
		scope = (UInt32) input.ReadUInt32();
		hasAlignment = input.ReadBoolean();
		if (hasAlignment)
		{
			alignment = new Alignment();
			alignment.ZTarget = input.ReadInt32();
			alignment.YTarget = input.ReadInt32();
			input.ReadSharedResource<Node>(new Action<Node>(SetZReference));
			input.ReadSharedResource<Node>(new Action<Node>(SetYReference));
		}
		level = (byte) input.ReadByte();
	}

	/// <summary>
	/// Defaults: rendering and picking on, bounds dirty, alpha 1, a scope with every bit set, no
	/// alignment, and an identity world transform.
	/// </summary>
	internal Node()
	{
		flags = (UInt16) (flags | (UInt16) NodeFlags.Default);
		parent = null;
		nextSibling = null;
		firstChild = null;
		alphaFactor = 1f;
		scope = (UInt32) UInt32.MaxValue;
		alignment = null;
		level = (byte) 0;
		worldTransform = Transform2.Identity;
		worldNorm = 0f;
	}

	/// <summary>
	/// Deep copy. Each child is duplicated, and the first copy is attached with AddChild. Every
	/// later copy is inserted after the previous one, so the children keep their original order.
	/// Alignment is first copied as-is, then RemapAlignment redirects references that point inside
	/// the source subtree to the matching nodes of the copy.
	/// </summary>
	internal Node(Node source) : base(source)
	{
		flags = (UInt16) (flags | (UInt16) NodeFlags.BoundsDirty);
		alignment = null;
		level = (byte) 0;
		worldTransform = Transform2.Identity;
		worldNorm = 0f;
		alphaFactor = source.alphaFactor;
		scope = (UInt32) source.scope;
		setAlignment(source.getAlignmentReference(Node.Z_AXIS), source.getAlignmentTarget(Node.Z_AXIS), source.getAlignmentReference(Node.Y_AXIS), source.getAlignmentTarget(Node.Y_AXIS));
		parent = null;
		nextSibling = null;
		Node node = source.FirstChild();
		if (node != null)
		{
			Node node2 = (Node) node.duplicate();
			
			node2.AddChild(this, false);
			node = node.NextSibling();
			for (; node != null; node = node.NextSibling())
			{
				Node node3 = (Node) node.duplicate();
				node3.InsertAfter(node2, false);
				node2 = node3;
			}
		}
		// Needs to run after every child copy exists, because FindCounterpart walks the copied
		// tree in step with the original.
		this.RemapAlignment(source, source, this);
	}

	/// <summary>
	/// Walks original and copy in parallel, assuming the same shape. A reference whose node lies
	/// under originalRoot is replaced by its counterpart under copyRoot. A reference outside that
	/// subtree keeps the value already stored on this node.
	/// </summary>
	private void RemapAlignment(Node original, Node originalRoot, Node copyRoot)
	{
		Node node = original.getAlignmentReference(Node.Z_AXIS);
		Node node2 = original.getAlignmentReference(Node.Y_AXIS);
		Node node3;
		Node yReference;
		if (node != null || node2 != null)
		{
			node3 = getAlignmentReference(Node.Z_AXIS);
			yReference = getAlignmentReference(Node.Y_AXIS);
			if (node != null && node.HasAncestor(originalRoot))
			{
				node3 = FindCounterpart(node, originalRoot, copyRoot);
			}
			if (node2 != null && node2.HasAncestor(originalRoot))
			{
				yReference = FindCounterpart(node2, originalRoot, copyRoot);
			}
			setAlignment(node3, original.getAlignmentTarget(Node.Z_AXIS), yReference, original.getAlignmentTarget(Node.Y_AXIS));
		}
		original = original.FirstChild();
		Node node4 = FirstChild();
		for (; original != null; original = original.NextSibling())
		{
			node4.RemapAlignment(original, originalRoot, copyRoot);
			node4 = node4.NextSibling();
		}
	}

	/// <summary>
	/// Only an actual change marks the node dirty and refreshes lights from the root; setting the
	/// current value again does nothing.
	/// </summary>
	public void setRenderingEnable(bool enable)
	{
		bool node = isRenderingEnabled();
		if ((enable && !node) || (!enable && node != false))
		{
			if (enable)
			{
				flags = (UInt16) (flags | (UInt16) NodeFlags.RenderingEnabled);
			}
			else
			{
				flags = (UInt16) (flags & ~(int) NodeFlags.RenderingEnabled);
			}
			MarkDirty();
			World.RefreshLightsFromRoot(this);
		}
	}

	public void setPickingEnable(bool enable)
	{
		bool node = isPickingEnabled();
		if ((enable && !node) || (!enable && node != false))
		{
			if (enable)
			{
				flags = (UInt16) (flags | (UInt16) NodeFlags.PickingEnabled);
			}
			else
			{
				flags = (UInt16) (flags & ~(int) NodeFlags.PickingEnabled);
			}
			MarkDirty();
		}
	}

	/// <summary>
	/// Stored bit-for-bit as unsigned, so setScope(-1) gives all bits set, the same as the
	/// constructor default.
	/// </summary>
	public void setScope(int scope)
	{
		this.scope = (UInt32) scope;
	}

	public void setAlphaFactor(float alphaFactor)
	{
		this.alphaFactor = alphaFactor;
	}

	public bool isRenderingEnabled()
	{
		return ((flags & (UInt16) NodeFlags.RenderingEnabled) != 0);
	}

	public bool isPickingEnabled()
	{
		return ((this.flags & (UInt16) NodeFlags.PickingEnabled) != 0);
	}

	public int getScope()
	{
		return (int) scope;
	}

	public float getAlphaFactor()
	{
		return (float) alphaFactor;
	}

	public Node getParent()
	{
		return Parent();
	}
	
	/// <summary>
	/// Returns false when the two nodes share no common ancestor. transform.Matrix is written on
	/// every path; with a World target it holds the cached world transform even when false is
	/// returned.
	/// </summary>
	public bool getTransformTo(Node target, Transform transform)
	{
		Node node = GetTransformBetween(this, target, out transform.Matrix);
		return (node != null);
	}

	/// <summary>
	/// A null reference means this node itself acts as the default reference. A non-null reference
	/// must be in the same tree, or ArgumentException is thrown.
	/// </summary>
	public void align(Node reference)
	{
		if (reference == null) {
			reference = this;
		}
		else if (!SameRoot(reference, this))
		{
			throw new System.ArgumentException("reference");
		}
		AlignTree(reference);
	}

	/// <summary>
	/// Pre-order walk: this node aligns before its children, and nodes with both targets NONE are
	/// skipped.
	/// </summary>
	private void AlignTree(Node reference)
	{
		if ((getAlignmentTarget(Node.Z_AXIS) != Node.NONE || getAlignmentTarget(Node.Y_AXIS) != Node.NONE))
		{
			AlignSelf(reference);
		}
		for (Node node = FirstChild(); node != null; node = node.NextSibling())
		{
			node.AlignTree(reference);
		}
	}

	/// <summary>
	/// The reference transforms are measured in the parent's space and then multiplied by a
	/// translation by minus this node's own translation. An exception follows if the reference is
	/// unreachable, is this node, or is one of its descendants. With both targets set, two
	/// directions are normalized and combined with % into three basis vectors, which are stored as
	/// rows with Z last. With one target, an orientation is built from that direction's length plus
	/// its Z (or Y) component and a perpendicular axis, then normalized.
	/// </summary>
	private void AlignSelf(Node reference)
	{
		int node = getAlignmentTarget(Node.Z_AXIS);
		int node2 = getAlignmentTarget(Node.Y_AXIS);
		Orientation node3;
		if (node != Node.NONE && node2 != Node.NONE)
		{
			Vector node4;
			CopyTranslation(out node4);
			node4.Negate();
			Transform2 node5 = new Transform2(ref node4);
			Node node6 = getAlignmentReference(Node.Z_AXIS);
			Node node7 = getAlignmentReference(Node.Y_AXIS);
			if (node6 == null) {
				node6 = reference;
			}
			if (node7 == null) {
				node7 = reference;
			}
			Transform2 node8;
			Node node9 = GetTransformBetween(node6, this.Parent(), out node8);
			// A result equal to the parent while this node is an ancestor of the reference means
			// the reference sits inside this node's own subtree.
			if (node9 == null || node6 == this || (node9 == this.Parent() && IsAncestorOf(node6)))
			{
				throw new InvalidOperationException();
			}
			node8.Multiply(ref node5);
			Transform2 node10 = Transform2.Identity;
			Node node11;
			// Same reference on both axes: the transform already computed is reused instead of
			// walking the tree again.
			if (node7 == node6)
			{
				node10 = node8;
			}
			else
			{
				node11 = GetTransformBetween(node7, this.Parent(), out node10);
				if (node11 == null || node7 == this || (node11 == this.Parent() && IsAncestorOf(node7))) {
					throw new InvalidOperationException();
				}
				node10.Multiply(ref node5);
			}
			Vector out_aAxis;
			GetAxis(ref node8, node, out out_aAxis);
			out_aAxis.Normalize();
			Vector out_bAxis;
			GetAxis(ref node10, node2, out out_bAxis);
			out_bAxis.Normalize();
			Vector v = out_bAxis % out_aAxis;
			v.Normalize();
			out_bAxis = out_aAxis % v;
			Transform2 node12 = new Transform2(v.X, v.Y, v.Z, 0f, out_bAxis.X, out_bAxis.Y, out_bAxis.Z, 0f, out_aAxis.X, out_aAxis.Y, out_aAxis.Z, 0f, 0f, 0f, 0f, 1f);
			node3 = new Orientation(ref node12);
		}
		else {
			Vector node13;
			CopyTranslation(out node13);
			node13.Negate();
			Transform2 node14 = new Transform2(ref node13);
			bool node15 = (node != Node.NONE ? true : false);
			int node16 = (node15 ? node : node2);
			Node node17 = getAlignmentReference ((node15 ? Node.Z_AXIS : Node.Y_AXIS));
			node17 = ((node17 != null) ? node17 : reference);
			Transform2 node18 = Transform2.Identity;
			Node node19 = GetTransformBetween (node17, this.Parent(), out node18);
			if (node19 == null || node17 == this || (node19 == this.Parent() && IsAncestorOf(node17)))
			{
				throw new InvalidOperationException();
			}
			node18.Multiply(ref node14);
			Vector out_cAxis;
			GetAxis(ref node18, node16, out out_cAxis);
			float rad = out_cAxis.Length();
			float sign = (node != Node.NONE ? out_cAxis.Z : out_cAxis.Y);
			Vector axis = (node15 ? new Vector (-out_cAxis.Y, out_cAxis.X, 0f) : new Vector (out_cAxis.Z, 0f, -out_cAxis.X));
			node3 = new Orientation(rad + sign, axis.X, axis.Y, axis.Z);
		}
		node3.Normalize();
		ApplyOrientation(ref node3);
	}
	
	/// <summary>
	/// Maps an alignment target constant to a matrix vector; NONE and any unknown value give the
	/// zero vector.
	/// </summary>
	private void GetAxis(ref Transform2 matrix, int axis, out Vector result)
	{
		switch (axis)
		{
		case Node.X_AXIS:
			result = matrix.Right;
			break;
		case Node.Y_AXIS:
			result = matrix.Up;
			break;
		case Node.Z_AXIS:
			result = matrix.Backward;
			break;
		case Node.ORIGIN:
			result = matrix.Translation;
			break;
		case Node.NONE:
		default:
			result = Vector.Zero;
			break;
		}
	}	
	
	private static string[] targetNames = new string[] { "NONE", "ORIGIN", "X_AXIS", "Y_AXIS", "Z_AXIS" };
	
	/// <summary>
	/// Throws for targets outside NONE..Z_AXIS, for identical non-NONE reference/target pairs on
	/// both axes, and for a self-reference. When both references are null and both targets are
	/// NONE, alignment stays null.
	/// </summary>
	public void setAlignment(Node zRef, int zTarget, Node yRef, int yTarget)
	{
		if (zTarget < Node.NONE || zTarget > Node.Z_AXIS)
		{
			throw new System.ArgumentOutOfRangeException("zTarget");
		}
		if (yTarget < Node.NONE || yTarget > Node.Z_AXIS) {
			throw new System.ArgumentOutOfRangeException("yTarget");
		}
		if ((zRef == yRef && zTarget == yTarget && zTarget != Node.NONE))
		{
			throw new System.ArgumentException();
		}
		if ((zRef == this || yRef == this)) {
			throw new System.ArgumentException();
		}
		if (alignment != null) {
			alignment = null;
		}
		if ((zRef != null || zTarget != Node.NONE || yRef != null || yTarget != Node.NONE)) {
			alignment = new Alignment();
			alignment.ZReference = zRef;
			alignment.ZTarget = zTarget;
			alignment.YReference = yRef;
			alignment.YTarget = yTarget;
		}
	}

	/// <summary>
	/// Only Y_AXIS and Z_AXIS are valid axes; X_AXIS, ORIGIN and NONE throw
	/// ArgumentOutOfRangeException.
	/// </summary>
	public int getAlignmentTarget (int axis)
	{
		switch (axis)
		{
			case Node.Y_AXIS: return ((alignment != null) ? alignment.YTarget : Node.NONE);
			case Node.Z_AXIS: return ((alignment != null) ? alignment.ZTarget : Node.NONE);
		}
		throw new ArgumentOutOfRangeException("axis");
	}
		
	public Node getAlignmentReference (int axis)
	{
		switch (axis)
		{
			case Node.Y_AXIS: return ((alignment != null) ? alignment.YReference : null);
			case Node.Z_AXIS: return ((alignment != null) ? alignment.ZReference : null);
		}
		throw new ArgumentOutOfRangeException("axis");
	}
	
	/// <summary>
	/// Saturates at 255. Detach passes -1, so a detached root gets level 0 and its children 1, 2
	/// and so on.
	/// </summary>
	internal void UpdateLevel(int parentLevel)
	{
		level = (byte) ((parentLevel < 255) ? (parentLevel + 1) : 255);
		for (Node node = FirstChild(); node != null; node = node.NextSibling())
		{
			node.UpdateLevel((int) level);
		}
	}
	
	/// <summary>
	/// Returns the depth. When the stored level is saturated, it counts the parents, so a node 300
	/// levels deep has level 255 but returns 300.
	/// </summary>
	internal int UpdateComposite ()
	{
		if (this.level == (byte) 255)
		{
			int node = 0;
			for (Node node2 = Parent(); node2 != null; node2 = node2.Parent()) {
				node++;
			}
			return node;
		}
		return (int) this.level;
	}
	
	/// <summary>
	/// Recomputes the world transform only while BoundsDirty is set. The parent is brought up to
	/// date first, so the composite can be multiplied by a current parent world transform, which is
	/// the root's identity at the top.
	/// </summary>
	internal void ClearModified()
	{
		if ((this.flags & (UInt16) NodeFlags.BoundsDirty) == 0)
		{
			return;
		}
		if (Parent() == null)
		{
			this.worldTransform = Transform2.Identity;
		}
		else {
			base.UpdateComposite();
			this.worldTransform = this.compositeTransform;
			this.Parent().ClearModified();
			this.worldTransform.Multiply(ref Parent().worldTransform);
		}
		this.flags = (ushort) (this.flags & ~(int) NodeFlags.BoundsDirty);
		this.worldNorm = this.worldTransform.GetInfinityNorm();
	}
	
	internal float IsModified()
	{
		return this.worldNorm;
	}
	
	internal void GetWorldTransformInto(out Transform2 result)
	{
		base.UpdateComposite();
		result = this.compositeTransform;
	}
	
	/// <summary>
	/// Returns the common ancestor, or null. First the deeper node climbs until both are at the
	/// same depth, then both climb in step until they meet. Each step multiplies in that node's
	/// composite transform. The target's chain is inverted and combined with the source's chain.
	/// Example: source at depth 3 and target at depth 1 give two solo steps, then one shared step
	/// to reach depth 0.
	/// </summary>
	internal static Node GetTransformBetween(Node source, Node target, out Transform2 result)
	{
		if (source == null || target == null) {
			result = Transform2.Identity;
			return null;
		}
		if (source == target) {
			result = Transform2.Identity;
			return source;
		}
		// With a World target, the source's cached world transform is used directly, and ancestry
		// is checked only for the return value.
		if (target is World) {
			source.ClearModified();
			result = source.worldTransform;
			if (!target.IsAncestorOf(source))
			{
				return null;
			}
			return target;
		}
		Node node = null;
		int node2 = source.UpdateComposite();
		int node3 = target.UpdateComposite();
		Transform2 bBuffer = Transform2.Identity;
		Node sourceNode = source;
		for (; node2 > node3 && (sourceNode != target); sourceNode = sourceNode.Parent(), node2--) {
			((Transformable) sourceNode).UpdateComposite();
			bBuffer.Multiply(ref sourceNode.compositeTransform);
		}
		result = Transform2.Identity;
		Node targetNode = target;
		for (; node3 > node2 && (targetNode != source); targetNode = targetNode.Parent(), node3--) {
			((Transformable) targetNode).UpdateComposite();
			result.Multiply(ref targetNode.compositeTransform);
		}
		for (int remaining = node2; remaining > 0 && (sourceNode != targetNode); targetNode = targetNode.Parent(), remaining--) {
			((Transformable) sourceNode).UpdateComposite();
			bBuffer.Multiply(ref sourceNode.compositeTransform);
			sourceNode = sourceNode.Parent();
			((Transformable) targetNode).UpdateComposite();
			result.Multiply(ref targetNode.compositeTransform);
		}
		node = ((sourceNode == targetNode) ? sourceNode : null);
		if (!result.Invert())
		{
			// Thrown when the target's path to the common ancestor cannot be inverted.
			throw new System.ArithmeticException("uninvertible");
		}
		result = result * bBuffer;
		return node;
	}

	/// <summary>
	/// sibling must have a parent, since its parent's depth is read. This node is spliced in right
	/// after sibling and joins its parent.
	/// </summary>
	internal void InsertAfter(Node sibling, bool refresh)
	{
		Detach();
		if (sibling.NextSibling() != null) {
			nextSibling = sibling.NextSibling();
		}
		sibling.nextSibling = this;
		parent = sibling.Parent();
		UpdateLevel(Parent().UpdateComposite());
		MarkBoundsDirty();
		if (refresh) {
			World.RefreshLightsFromRoot(this);
		}
	}

	/// <summary>
	/// Called on the child: this node is prepended to newParent's child list. refresh controls
	/// whether lights are refreshed from the root.
	/// </summary>
	internal void AddChild(Node newParent, bool refresh)
	{
		Detach();
		if (newParent.FirstChild() != null) {
			nextSibling = newParent.FirstChild();
		}
		newParent.firstChild = this;
		parent = newParent;
		UpdateLevel(Parent().UpdateComposite());
		MarkBoundsDirty();
		if (refresh) {
			World.RefreshLightsFromRoot(this);
		}
	}

	/// <summary>
	/// Lights are refreshed before unlinking, while the node is still under its old root. A
	/// non-first child needs its predecessor found by a linear scan of the sibling list.
	/// </summary>
	internal void Detach()
	{
		if (Parent() == null) {
			return;
		}
		World.RefreshLightsFromRoot(this);
		if (Parent().FirstChild() == this) {
			Parent().firstChild = NextSibling();
		} else {
			Node node = Parent().FirstChild();
			for (; node.NextSibling () != this && node.NextSibling() != null; node = node.NextSibling()) {
			}
			node.nextSibling = NextSibling ();
		}
		nextSibling = null;
		parent = null;
		UpdateLevel(-1);
		MarkBoundsDirty();
	}

	/// <summary>
	/// Excludes the node itself: a node is never its own ancestor.
	/// </summary>
	internal bool HasAncestor(Node ancestor)
	{
		if (Parent() == null) {
			return false;
		}
		for (Node node = Parent(); node != null; node = node.Parent()) {
			if (node == ancestor) {
				return true;
			}
		}
		return false;
	}

	internal bool IsAncestorOf(Node descendant)
	{
		if (descendant == null) {
			return false;
		}
		return descendant.HasAncestor(this);
	}

	/// <summary>
	/// The subtree walk is skipped when this node's bounds are already dirty.
	/// </summary>
	internal override void MarkDirty()
	{
		base.MarkDirty();
		if ((flags & (UInt16) NodeFlags.BoundsDirty) == 0) {
			MarkBoundsDirty();
		}
	}

	internal void MarkBoundsDirty()
	{
		flags = (UInt16) (flags | (UInt16) NodeFlags.BoundsDirty);
		for (Node node = FirstChild(); node != null; node = node.NextSibling()) {
			node.MarkBoundsDirty();
		}
	}

	/// <summary>
	/// The subtree is marked dirty so descendants recompute from the new value, then this node's
	/// own bit is cleared because its world transform is now current.
	/// </summary>
	internal void SetWorldTransform(ref Transform2 value)
	{
		MarkBoundsDirty();
		worldTransform = value;
		worldNorm = worldTransform.GetInfinityNorm();
		flags = (UInt16) (flags & ~(int) NodeFlags.BoundsDirty);
	}
	
	internal void SetIdentityWorld()
	{
		MarkBoundsDirty();
		worldTransform.ResetToIdentity();
		worldNorm = 1f;
		flags = (UInt16) (flags & ~(int) NodeFlags.BoundsDirty);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Node Parent ()
	{
		return parent;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Node FirstChild()
	{
		return this.firstChild;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Node NextSibling()
	{
		return this.nextSibling;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsMarked ()
	{
		return ((flags & (UInt16) NodeFlags.Marked) != 0);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetMarked (bool marked)
	{
		if (marked) {
			flags = (UInt16) (flags | (UInt16) NodeFlags.Marked);
		} else {
			flags = (UInt16) (flags & ~(int) NodeFlags.Marked);
		}
	}

	/// <summary>
	/// Property 256 sets alpha clamped to 0..1, and 276 and 269 toggle rendering and picking at a
	/// 0.5 threshold. Any other property goes to Transformable.
	/// </summary>
	internal override void ApplyTrackValues(int property, float[] values)
	{
		switch (property)
		{
		case 256:
			alphaFactor = Microsoft.Xna.Framework.MathHelper.Clamp(values[0], 0f, 1f);
			break;
		case 276:
			setRenderingEnable(values[0] >= 0.5f);
			break;
		case 269:
			setPickingEnable(values[0] >= 0.5f);
			break;
		default:
			base.ApplyTrackValues(property, values);
			break;
		}
	}
	
	/// <summary>
	/// Recurses through original and copy in lockstep and stops at the first match. Returns null
	/// when target is not within original.
	/// </summary>
	internal Node FindCounterpart(Node target, Node original, Node copy)
	{
		if (target == original) {
			return copy;
		}
		Node node = original.FirstChild();
		Node node2 = copy.FirstChild();
		Node result = null;
		while (node != null && result == null) {
			result = this.FindCounterpart(target, node, node2);
			node = node.NextSibling();
			node2 = node2.NextSibling();
		}
		return result;
	}

	/// <summary>
	/// Climbs each node to its topmost ancestor and compares the two; false if either is null.
	/// </summary>
	internal static bool SameRoot(Node first, Node second)
	{
		if (first == null || second == null) {
			return false;
		}
		Node node = first;
		Node node2;
		for (node2 = first; node2 != null; node2 = node2.Parent()) {
			node = node2;
		}
		Node node3 = second;
		for (Node node4 = second; node4 != null; node4 = node4.Parent()) {
			node3 = node4;
		}
		return node == node3;
	}

	internal virtual void Pick(RayIntersection intersection, PickingContext context)
	{
	}

	/// <summary>
	/// Marks only this node's bounds dirty, not its descendants.
	/// </summary>
	internal override void AdvanceTracks()
	{
		base.AdvanceTracks();
		flags = (ushort) (flags | (UInt16) NodeFlags.BoundsDirty);
	}
	
	internal override void AppendFields(StringBuilder builder)
	{
		builder.Append("EnableRendering:");
		builder.Append(isRenderingEnabled());
		builder.Append(" EnablePicking:");
		builder.Append(isPickingEnabled());
		builder.Append(" AlphaFactor:");
		builder.Append (alphaFactor);
		builder.Append(" Scope:");
		builder.Append((uint) scope);
		builder.Append(" ZReference:");
		AppendObjectHeader(builder, getAlignmentReference(Node.Z_AXIS));
		builder.Append(" ZTarget:");
		builder.Append(targetNames[getAlignmentTarget(Node.Z_AXIS) - Node.NONE]);
		builder.Append(" YReference:");
		AppendObjectHeader(builder, getAlignmentReference(Node.Y_AXIS));
		builder.Append(" YTarget:");
		builder.Append(targetNames[getAlignmentTarget(Node.Y_AXIS) - Node.NONE]);
		builder.Append(' ');
		base.AppendFields(builder);
	}

	/// <summary>
	/// Used as the shared-resource callback in ReadContent; AddChild prepends, and refresh is off
	/// while loading.
	/// </summary>
	private void AddLoadedChild(Node child)
	{
		child.AddChild(this, false);
	}

	private void SetZReference(Node reference)
	{
		alignment.ZReference = reference;
	}
	
	private void SetYReference (Node reference) {
		alignment.YReference = reference;
	}

}
}
