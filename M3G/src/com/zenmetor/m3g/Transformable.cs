/*
 * Holds a node's local transform parts: translation, scale, orientation and a general matrix. It
 * combines them lazily into compositeTransform. Every setter records whether its component is the
 * identity in a flag bit and marks the composite dirty. UpdateComposite rebuilds the matrix only
 * when that dirty bit is set and skips any component flagged as identity. The flags field is
 * shared with derived classes, which store their own bits above these.
 */
using System;
using System.Linq;
using System.Text;
using Support;
using Microsoft.Xna.Framework.Content;

namespace com.zenmetor.m3g
{
public abstract class Transformable : Object3D
{
	[ContentSerializer(ElementName = "Translation")]
	private Vector translation;

	[ContentSerializer(ElementName = "Scale")]
	private Vector scaling;

	[ContentSerializer(ElementName = "Orientation")]
	private Orientation orientation;

	[ContentSerializer(ElementName = "Transform")]
	private Transform2 localTransform;

	[ContentSerializer(ElementName = "Flags")]
	internal UInt16 flags;
	
	internal Transform2 compositeTransform;

	/// <summary>
	/// Read order must match the written order: base fields, translation, scale, orientation,
	/// matrix, then flags.
	/// </summary>
	internal override void ReadContent(ContentReader input)
	{
		base.ReadContent(input);
		translation.ReadContent(input);
		scaling.ReadContent(input);
		orientation.Read(input);
		localTransform.Read(input);
		this.flags = input.ReadUInt16();
	}

	/// <summary>
	/// All includes the HasTranslation, HasScale and HasRotation bits, which this code sets when
	/// translation is zero, scale is one and orientation is identity, matching these defaults.
	/// </summary>
	internal Transformable()
	{
		translation = Vector.Zero;
		scaling = Vector.One;
		orientation = Orientation.Identity;
		localTransform = Transform2.Identity;
		this.flags = (UInt16)TransformFlags.All;
	}

	/// <summary>
	/// The copy starts with its composite marked dirty and modified, so its composite is rebuilt on
	/// first use.
	/// </summary>
	internal Transformable(Transformable source) : base(source)
	{
		translation = source.translation;
		scaling = source.scaling;
		orientation = source.orientation;
		localTransform = source.localTransform;
		this.flags = (UInt16)(source.flags | (UInt16)TransformFlags.CompositeDirty | (UInt16)TransformFlags.Modified);
	}


	/// <summary>
	/// angle is in degrees and converted to radians.
	/// </summary>
	public void setOrientation(float angle, float ax, float ay, float az)
	{
		Vector bBuffer = new Vector(ax, ay, az);
		Orientation bBuffer13 = new Orientation(Microsoft.Xna.Framework.MathHelper.ToRadians(angle), bBuffer);
		ApplyOrientation(ref bBuffer13);
	}

	
	/// <summary>
	/// Exact comparison: an identical orientation leaves the flags and dirty state untouched.
	/// </summary>
	internal void ApplyOrientation(ref Orientation value)
	{
		if (!orientation.EqualsExact(ref value))
		{
			orientation = value;
			UpdateOrientationFlag();
			MarkDirty();
		}
	}
	
	public void preRotate(float angle, float ax, float ay, float az)
	{
		Vector w2 = new Vector(ax, ay, az);
		Orientation bBuffer13 = new Orientation(Microsoft.Xna.Framework.MathHelper.ToRadians(angle), w2);
		this.orientation.MultiplyBy(ref bBuffer13);
		this.UpdateOrientationFlag();
		this.MarkDirty();
	}

	public void postRotate(float angle, float ax, float ay, float az)
	{
		Vector w2 = new Vector(ax, ay, az);
		Orientation bBuffer13 = new Orientation(Microsoft.Xna.Framework.MathHelper.ToRadians(angle), w2);
		orientation = orientation * bBuffer13;
		UpdateOrientationFlag();
		MarkDirty();
	}

	/// <summary>
	/// angleAxis needs at least four elements and receives the angle in degrees, then the axis X, Y
	/// and Z.
	/// </summary>
	public void getOrientation(float[] angleAxis)
	{
		Vector axis;
		float angle;
		this.orientation.ToAxisAngle(out axis, out angle);
		angleAxis[0] = Microsoft.Xna.Framework.MathHelper.ToDegrees(angle);
		angleAxis[1] = axis.X;
		angleAxis[2] = axis.Y;
		angleAxis[3] = axis.Z;
	}

	/// <summary>
	/// An approximately equal scale is ignored and does not dirty the transform.
	/// </summary>
	public void setScale(float sx, float sy, float sz)
	{
		Vector w2 = new Vector(sx, sy, sz);
		if (!scaling.ApproxEquals(ref w2))
		{
			scaling = w2;
			this.UpdateScaleFlag();
			MarkDirty();
		}
	}

	/// <summary>
	/// Multiplies component-wise; a call where all three factors count as one does nothing.
	/// </summary>
	public void scale(float sx, float sy, float sz)
	{
		if (!(FloatMath.IsOne(sx) && FloatMath.IsOne(sy) && FloatMath.IsOne(sz)))
		{
			Vector bBuffer = new Vector(sx, sy, sz);
			scaling.Multiply(ref bBuffer);
			this.UpdateScaleFlag();
			this.MarkDirty();
		}
	}

	public void getScale(float[] xyz)
	{
		xyz[0] = (float) scaling.X;
		xyz[1] = (float) scaling.Y;
		xyz[2] = (float) scaling.Z;
	}
	
	
	public void setTranslation(float tx, float ty, float tz)
	{
		Vector w2 = new Vector(tx, ty, tz);
		if (!this.translation.ApproxEquals(ref w2))
		{
			this.translation = w2;
			this.UpdateTranslationFlag();
			this.MarkDirty();
		}
	}

	/// <summary>
	/// Adds to the current translation; a call where all three values count as zero does nothing.
	/// </summary>
	public void translate(float tx, float ty, float tz)
	{
		if (!(FloatMath.IsZero(tx) && FloatMath.IsZero(ty) && FloatMath.IsZero(tz)))
		{
			Vector bBuffer = new Vector(tx, ty, tz);
			translation.Add(ref bBuffer);
			this.UpdateTranslationFlag();
			this.MarkDirty();
		}
	}

	public void getTranslation(float[] xyz)
	{
		xyz[0] = (float) translation.X;
		xyz[1] = (float) translation.Y;
		xyz[2] = (float) translation.Z;
	}

	internal void CopyTranslation(out Vector out_w)
	{
		out_w = translation;
	}
	
	/// <summary>
	/// A null transform resets the general matrix to identity.
	/// </summary>
	public void setTransform(Transform transform)
	{
		if (transform != null)
		{
			localTransform = transform.Matrix;
		}
		else
		{
			localTransform = Transform2.Identity;
		}
		MarkDirty();
	}

	public void getTransform(Transform transform)
	{
		transform.Matrix = localTransform;
	}
	
	public void getCompositeTransform(Transform transform)
	{
		UpdateComposite();
		transform.Matrix = compositeTransform;
	}

	
	/// <summary>
	/// Starts from the general matrix, then applies scale, rotation and translation in that order.
	/// Each is applied only when its bit is clear, meaning the component is not the identity. For
	/// example, a scale of (2,1,1) clears HasScale, so the scale is applied.
	/// </summary>
	internal void UpdateComposite()
	{
		if ((this.flags & (UInt16)TransformFlags.CompositeDirty) == 0)
		{
			return;
		}
		this.compositeTransform = localTransform;
		if ((this.flags & (UInt16)TransformFlags.HasScale) == 0)
		{
			compositeTransform.Scale(scaling.vector.X, scaling.vector.Y, scaling.vector.Z);
		}
		if ((this.flags & (UInt16)TransformFlags.HasRotation) == 0)
		{
			Transform2 out_F;
			orientation.ToMatrix(out out_F);
			compositeTransform.Multiply(ref out_F);
		}
		if ((this.flags & (UInt16)TransformFlags.HasTranslation) == 0)
		{
			compositeTransform.Translate(translation.vector.X, translation.vector.Y, translation.vector.Z);
		}
		
		this.flags = (UInt16)(this.flags & ~(int)TransformFlags.CompositeDirty);
		return;
	}
	
	[Flags]
	internal enum TransformFlags
	{
		CompositeDirty = 1,
		Modified = 2,
		HasTranslation = 4,
		HasScale = 8,
		HasRotation = 16,
		TranslationUpdate = CompositeDirty | HasTranslation,
		All = CompositeDirty | Modified | HasTranslation | HasScale | HasRotation
	}
	
	/// <summary>
	/// Virtual so Node can also propagate dirty bounds through its subtree.
	/// </summary>
	internal virtual void MarkDirty()
	{
		flags |= (UInt16)(TransformFlags.CompositeDirty | TransformFlags.Modified);
	}

	internal void ClearModified()
	{
		flags = (UInt16)(flags & ~(int)TransformFlags.Modified);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsModified()
	{
		return ((this.flags & (UInt16)TransformFlags.Modified) != 0);
	}

	private void UpdateTranslationFlag()
	{
		if (translation.IsZero)
		{
			flags |= (UInt16)TransformFlags.HasTranslation;
		} else {
			flags = (UInt16)(flags & ~(int)TransformFlags.HasTranslation);
		}
	}
	
	private void UpdateScaleFlag()
	{
		if(scaling.IsOne)
		{
			flags |= (UInt16)TransformFlags.HasScale;
		} else {
			this.flags = (UInt16)(this.flags & ~(int)TransformFlags.HasScale);
		}
	}
	
	/// <summary>
	/// Only a W of exactly 1 or -1 counts as no rotation, so any other W keeps the rotation in the
	/// composite.
	/// </summary>
	private void UpdateOrientationFlag()
	{
		if (orientation.Value.W == 1f || orientation.Value.W == -1f) {
			flags |= (UInt16)TransformFlags.HasRotation;
	    } else {
			flags = (UInt16)(flags & ~(int)TransformFlags.HasRotation);
		}
	}

	/// <summary>
	/// 268 sets orientation from the values and normalizes it, 270 sets scale and 275 sets
	/// translation. 269 and any other property are ignored here.
	/// </summary>
	internal override void ApplyTrackValues(int property, float[] values)
	{
		Orientation bBuffer;
		switch (property)
		{
		case 268:
			bBuffer = new Orientation(values);
			bBuffer.Normalize();
			ApplyOrientation(ref bBuffer);
			break;
		case 270:
			setScale(values[0], values[1], values[2]);
			break;
		case 275:
			setTranslation(values[0], values[1], values[2]);
			break;
		case 269:
			break;
		}
	}

	internal override void AdvanceTracks()
	{
		base.AdvanceTracks();
		flags = (UInt16)(flags | (UInt16)TransformFlags.CompositeDirty | (UInt16)TransformFlags.Modified);
	}
	
	internal override void AppendFields(StringBuilder builder)
	{
		builder.Append("Translation:");
		builder.Append((Object) translation);
		builder.Append(" Scale:");
		builder.Append((Object) scaling);
		builder.Append(" Orientation:");
		builder.Append((Object) orientation);
		builder.Append(" Transform:");
		// When bit 32 of the matrix flags is set, the text "Identity" is written instead of the
		// matrix values.
		if ((((int) localTransform.GetFlags() & 32) != 0))
		{
			builder.Append("Identity");
		}
		else
		{
			builder.Append(localTransform.ToString());
		}
		builder.Append(' ');
		base.AppendFields(builder);
	}
}
}
