namespace com.zenmetor.m3g
{
  using System;
  using System.Text;
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.Content;

  /// <summary> Class Camera. </summary>
  public class Camera : Node
  {
    /// <summary> The GENERIC. </summary>
    public const int GENERIC = 48;

    /// <summary> The PARALLEL. </summary>
    public const int PARALLEL = 49;

    /// <summary> The PERSPECTIVE. </summary>
    public const int PERSPECTIVE = 50;
    /// <summary> The projection type names. </summary>
    private static string[] ProjectionNames = new string[] { "GENERIC", "PARALLEL", "PERSPECTIVE" };

    /// <summary> The projection type. </summary>
    [ContentSerializer(ElementName = "ProjectionType")]
    private byte projectionType;

    /// <summary> The projection matrix. </summary>
    [ContentSerializer(ElementName = "ProjectionMatrix")]
    internal Support.Transform2 projectionMatrix;

    /// <summary> The vertical field of view. </summary>
    [ContentSerializer(ElementName = "FoVY")]
    private float fieldOfView;

    /// <summary> The aspect ratio. </summary>
    [ContentSerializer(ElementName = "AspectRatio")]
    private float aspect;

    /// <summary> The near distance. </summary>
    [ContentSerializer(ElementName = "Near")]
    private float nearDistance;

    /// <summary> The far distance. </summary>
    [ContentSerializer(ElementName = "Far")]
    private float farDistance;

    /// <summary> Whether the projection matrix needs to be recomputed. </summary>
    private bool projectionDirty;

    /// <summary> Whether the projection has changed. </summary>
    private bool projectionChanged = true;

    /// <summary>
    /// Reads the specified stream.
    /// </summary>
    /// <param name="reader">The reader.</param>
    internal override void ReadContent(ContentReader reader)
    {
      // Field order must match the serialized order after the base fields.
      base.ReadContent(reader);

      this.projectionType = reader.ReadByte();
      this.projectionMatrix.Read(reader);
      this.fieldOfView = reader.ReadSingle();
      this.aspect = reader.ReadSingle();
      this.nearDistance = reader.ReadSingle();
      this.farDistance = reader.ReadSingle();
    }

    /// <summary>
    /// Initializes a new instance of the Camera class.
    /// </summary>
    public Camera() : base()
    {
      this.projectionType = GENERIC;
      // A new camera starts as the generic type with an identity matrix.
      this.projectionMatrix = Support.Transform2.Identity;
      this.projectionDirty = true;
    }

    /// <summary>
    /// Initializes a new instance of the Camera class.
    /// </summary>
    /// <param name="source">A reference of <c>camera</c></param>
    internal Camera(Camera source) : base(source)
    {
      this.projectionType = source.projectionType;
      this.projectionDirty = source.projectionDirty;
      this.projectionMatrix = source.projectionMatrix;
      this.fieldOfView = source.fieldOfView;
      this.aspect = source.aspect;
      this.nearDistance = source.nearDistance;
      this.farDistance = source.farDistance;
      // Repeats the assignment on line 955. The projectionChanged flag is not copied and keeps its
      // initializer, true.
      this.projectionDirty = source.projectionDirty;
    }

    /// <summary>
    /// Sets the parallel.
    /// </summary>
    /// <param name="fovy">The fovy.</param>
    /// <param name="aspectRatio">The aspect ratio.</param>
    /// <param name="near">The near.</param>
    /// <param name="far">The far.</param>
    public void setParallel(float fovy, float aspectRatio, float near, float far)
    {
      this.projectionType = PARALLEL;
      this.fieldOfView = fovy;
      this.aspect = aspectRatio;
      this.nearDistance = near;
      this.farDistance = far;
      this.projectionDirty = true;
      this.projectionChanged = true;
    }

    /// <summary>
    /// Sets the perspective.
    /// </summary>
    /// <param name="fovy">The fovy.</param>
    /// <param name="aspectRatio">The aspect ratio.</param>
    /// <param name="near">The near.</param>
    /// <param name="far">The far.</param>
    public void setPerspective(float fovy, float aspectRatio, float near, float far)
    {
      this.projectionType = PERSPECTIVE;
      this.fieldOfView = fovy;
      this.aspect = aspectRatio;
      this.nearDistance = near;
      this.farDistance = far;
      this.projectionDirty = true;
      this.projectionChanged = true;
    }

    /// <summary>
    /// Sets the generic.
    /// </summary>
    /// <param name="transform">The transform.</param>
    public void setGeneric(Transform transform)
    {
      this.projectionType = GENERIC;
      this.projectionMatrix = transform.Matrix;
      // The matrix is given directly, so it must not be rebuilt from the field-of-view parameters.
      this.projectionDirty = false;
      this.projectionChanged = true;
    }

    /// <summary>
    /// Gets the projection.
    /// </summary>
    /// <param name="transform">The transform.</param>
    /// <returns>The result of the operation.</returns>
    public int getProjection(Transform transform)
    {
      // Equal clipping distances are rejected for parallel and perspective types, before any
      // matrix is produced.
      if (this.projectionType != GENERIC && this.nearDistance == this.farDistance)
      {
        throw new ArithmeticException("near == far");
      }

      if (transform != null)
      {
        this.GetProjectionMatrix(out transform.Matrix);
      }

      return this.projectionType;
    }

    /// <summary>
    /// Gets the projection.
    /// </summary>
    /// <param name="projectionParams">The projection params.</param>
    /// <returns>The result of the operation.</returns>
    public int getProjection(float[] projectionParams)
    {
      // The parameter array is filled only for parallel and perspective cameras, and needs at
      // least four elements.
      if (this.projectionType != GENERIC)
      {
        if (projectionParams != null)
        {
          projectionParams[0] = this.fieldOfView;
          projectionParams[1] = this.aspect;
          projectionParams[2] = this.nearDistance;
          projectionParams[3] = this.farDistance;
        }
      }

      return this.projectionType;
    }

    /// <summary>
    /// Gets the projection mode.
    /// </summary>
    /// <returns>Int32</returns>
    internal int UpdateComposite()
    {
      return this.projectionType;
    }

    /// <summary>
    /// Gets the near distance.
    /// </summary>
    /// <returns>Single</returns>
    internal float ClearModified()
    {
      return this.nearDistance;
    }

    /// <summary>
    /// Gets the far distance.
    /// </summary>
    /// <returns>Single</returns>
    internal float IsModified()
    {
      return this.farDistance;
    }

    /// <summary>
    /// Gets the projection.
    /// </summary>
    /// <param name="matrix">The proj.</param>
    internal void GetProjectionMatrix(out Support.Transform2 matrix)
    {
      // Rebuilds the cached matrix if it is marked dirty, before it is copied out.
      this.Detach();
      matrix = this.projectionMatrix;
    }

    /// <summary>
    /// Computes the projection.
    /// </summary>
    internal void Detach()
    {
      // Generic matrices are stored directly and are never rebuilt here.
      if (this.projectionType == GENERIC)
      {
        return;
      }

      if (!this.projectionDirty)
      {
        return;
      }

      if (this.projectionType == PARALLEL)
      {
        // For parallel projection the field-of-view value is the view height in units, and width
        // is height times aspect.
        Matrix.CreateOrthographic(
        this.fieldOfView * this.aspect,
        this.fieldOfView,
        this.nearDistance,
        this.farDistance,
        out this.projectionMatrix.Matrix);
        this.projectionMatrix.SetFlags((byte)3);
      }
      else
      {
        // For perspective projection the field of view is in degrees and is converted to radians
        // for XNA.
        Matrix.CreatePerspectiveFieldOfView(
         MathHelper.ToRadians(this.fieldOfView),
         this.aspect,
         this.nearDistance,
         this.farDistance,
         out this.projectionMatrix.Matrix);
        this.projectionMatrix.SetFlags((byte)1);
      }

      this.projectionDirty = false;
    }

    /// <summary>
    /// Gets the projection after checking the clipping distances.
    /// </summary>
    /// <param name="matrix">The proj.</param>
    internal void GetCheckedProjectionMatrix(out Support.Transform2 matrix)
    {
      if (Support.FloatMath.o(this.farDistance - this.nearDistance))
      {
        throw new ArithmeticException("near == far");
      }

      this.GetProjectionMatrix(out matrix);
    }

    internal override void ApplyTrackValues(int property, float[] values)
    {
      switch (property)
      {
        case 263:
          this.farDistance = values[0];
          // For perspective, far and near are kept above zero, since XNA's perspective builder
          // rejects non-positive distances.
          if (this.projectionType == PERSPECTIVE && this.farDistance <= 0)
          {
            this.farDistance = float.Epsilon;
          }

          break;
        case 264:
          this.fieldOfView = values[0];
          if (this.projectionType == PARALLEL)
          {
            // The field of view is kept above zero. Perspective is also capped just below 180
            // degrees, where the tangent would be unbounded.
            this.fieldOfView = (this.fieldOfView <= 0) ? 1.5e-05f : this.fieldOfView;
          }
          else
          {
            this.fieldOfView = (this.fieldOfView <= 0) ? 1.5e-05f : (this.fieldOfView >= 180.0f) ? 179.99998f : this.fieldOfView;
          }

          break;

        case 267:
          this.nearDistance = values[0];
          if (this.projectionType == PERSPECTIVE && this.nearDistance <= 0)
          {
            this.nearDistance = float.Epsilon;
          }

          break;

        // Properties this class does not handle go to the base class, and the projection flags
        // stay unchanged.
        default:
          base.ApplyTrackValues(property, values);
          return;
      }

      // Any handled track forces the matrix to be rebuilt on next use.
      this.projectionDirty = true;
      this.projectionChanged = true;
    }

    /// <summary>
    /// Clones this instance.
    /// </summary>
    /// <returns>Object3D</returns>
    internal override Object3D CreateCopy()
    {
      return new Camera(this);
    }

    /// <summary>
    /// Renders this node.
    /// </summary>
    /// <param name="context">The context.</param>
    internal override void Render(Support.PickingContext context)
    {
      // do nothing
    }

    /// <summary>
    /// Appends the fields to the builder.
    /// </summary>
    /// <param name="builder">The builder.</param>
    internal override void AppendFields(StringBuilder builder)
    {
      builder.Append("ProjectionType:");
      // The table index depends on GENERIC, PARALLEL and PERSPECTIVE being consecutive from 48.
      builder.Append(Camera.ProjectionNames[this.projectionType - GENERIC]);

      if (this.projectionType == GENERIC)
      {
        builder.Append(" ProjectionMatrix:");
        builder.Append(this.projectionMatrix);
      }
      else
      {
        builder.Append(" FoVY:");
        builder.Append(this.fieldOfView);

        builder.Append(" AspectRatio:");
        builder.Append(this.aspect);

        builder.Append(" Near:");
        builder.Append(this.nearDistance);

        builder.Append(" Far:");
        builder.Append(this.farDistance);
      }

      builder.Append(' ');

      base.AppendFields(builder);
    }

    /// <summary>
    /// Marks this instance dirty.
    /// </summary>
    internal override void MarkDirty()
    {
      base.MarkDirty();
      projectionChanged = true;
    }

    /// <summary>
    /// Gets whether the projection has changed.
    /// </summary>
    /// <returns>Boolean</returns>
    internal bool MarkBoundsDirty()
    {
      return this.projectionChanged;
    }
  }
}
