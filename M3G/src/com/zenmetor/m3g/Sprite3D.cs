/*
 * Represents a sprite node holding an image, an appearance, a scaled flag and a crop rectangle
 * kept as floats in image pixels. The crop is set to the full image by setImage, set directly by
 * setCrop, or set by an animation track through ApplyTrackValues. Negative crop sizes are allowed
 * and swap texture edges in computeTextureCoords. Render handles picking only for scaled sprites.
 * When the pick ray hits inside the sprite's projected rectangle, the hit texel lies within the
 * image, and the hit passes any alpha threshold, Render fills the context's RayIntersection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using System;
using System.Text;
using Support;

namespace com.zenmetor.m3g
{
  public class Sprite3D : Node
  {
    [ContentSerializer(ElementName = "Image", SharedResource = true)]
    private Image2D image = null;

    [ContentSerializer(ElementName = "Appearance", SharedResource = true)]
    private Appearance appearance = null;

    [ContentSerializer(ElementName = "Scaled")]
    private bool scaled = false;

    [ContentSerializer(ElementName = "CropX")]
    private float cropX;
    [ContentSerializer(ElementName = "CropY")]
    private float cropY;
    [ContentSerializer(ElementName = "CropWidth")]
    private float cropWidth;
    [ContentSerializer(ElementName = "CropHeight")]
    private float cropHeight;

    /// <summary>
    /// The read order must match the stored order: base fields, then the image and appearance as
    /// shared resources, the scaled flag and four crop floats. The image callback goes through
    /// assignImage rather than setImage, so the crop read here is not reset to the image size.
    /// </summary>
    internal override void ReadContent(ContentReader input)
    {
      // load super class fields
      base.ReadContent(input);

      // now load subclass fields

      input.ReadSharedResource<Image2D>(delegate(Image2D obj) { assignImage(obj); });
      input.ReadSharedResource<Appearance>(delegate(Appearance obj) { setAppearance(obj); });
      this.scaled = input.ReadBoolean();

      cropX = input.ReadSingle();
      cropY = input.ReadSingle();
      cropWidth = input.ReadSingle();
      cropHeight = input.ReadSingle();
    }

    /// <summary>
    /// Leaves the image and appearance null and the crop at zero; ReadContent fills them in.
    /// </summary>
    internal Sprite3D()
    {
      image = null;
      appearance = null;
      scaled = false;
      cropX = cropY = cropWidth = cropHeight = 0.0f;
    }

    /// <summary>
    /// setImage reads the image's size, so image must be non-null, and the crop starts as the full
    /// image.
    /// </summary>
    public Sprite3D(bool scaled, Image2D image, Appearance appearance)
    {
      this.scaled = scaled;
      this.appearance = appearance;
      this.setImage(image);
    }

    /// <summary>
    /// The image and appearance are shared with the source object, not duplicated.
    /// </summary>
    internal Sprite3D(Sprite3D other)
      : base(other)
    {
      cropHeight = other.cropHeight;
      cropWidth = other.cropWidth;
      cropX = other.cropX;
      cropY = other.cropY;

      image = other.image;
      appearance = other.appearance;
      scaled = other.scaled;
    }

    public bool isScaled()
    {
      return this.scaled;
    }

    public void setAppearance(Appearance appearance)
    {
      this.appearance = appearance;
    }

    public Appearance getAppearance()
    {
      return appearance;
    }

    /// <summary>
    /// Resets the crop to cover the whole image; a 64×32 image gives a crop of 0, 0, 64, 32.
    /// </summary>
    public void setImage(Image2D image)
    {
      this.image = image;
      // Defaults according to the docs:
      cropX = 0;
      cropY = 0;
      cropWidth = image.getWidth();
      cropHeight = image.getHeight();
    }

    public Image2D getImage()
    {
      return this.image;
    }

    /// <summary>
    /// No checks are made, so negative widths and heights pass through and mirror the crop.
    /// </summary>
    public void setCrop(int cropX, int cropY, int width, int height)
    {
      this.cropX = cropX;
      this.cropY = cropY;
      this.cropWidth = width;
      this.cropHeight = height;
    }

    public int getCropX()
    {
      // The crop getters truncate toward zero: 12.7 gives 12 and -3.5 gives -3.
      return (int)cropX;
    }

    public int getCropY()
    {
      return (int)cropY;
    }

    public int getCropWidth()
    {
      return (int)cropWidth;
    }

    public int getCropHeight()
    {
      return (int)cropHeight;
    }

    override internal int GetLocalUpdateTime(int worldTime, int counter)
    {
      int ret = base.GetLocalUpdateTime(worldTime, counter);
      // The result is the minimum of the node's own update time and the appearance's.
      ret = Object3D.MinUpdateTime(appearance, worldTime, counter, ret);
      return ret;
    }

    internal override void ApplyTrackValues(int property, float[] value)
    {
      const int crop = 259;

      // Only this property is handled here; every other property goes to the base class.
      if (property == crop)
      {
        cropX = value[0];
        cropY = value[1];
        float w = value[2];
        float h = value[3];

        // crop size is clamped to +- 1024
        int limit = 1024;
        // Only width and height are clamped: 2000 becomes 1024 and -1500 becomes -1024. X and Y
        // are taken as they are.
        w = MathHelper.Clamp(w, -limit, limit);
        h = MathHelper.Clamp(h, -limit, limit);

        cropWidth = w;
        cropHeight = h;
      }
      else
      {
        base.ApplyTrackValues(property, value);
      }
    }

    internal override Object3D CreateCopy()
    {
      return new Sprite3D(this);
    }

    internal override void Render(PickingContext param)
    {
      // --------------------------------------------------------
      // Find the intersection point between the rectangle of the
      // sprite and the pick ray.
      if (param.ViewCamera == null)
      {
        return;
      }

      // Unscaled sprites are never hit by picking.
      if (!isScaled())
      {
        return;
      }

      Appearance app = getAppearance();
      if (app == null || getImage() == null)
      {
        return;
      }

      if (getCropWidth() == 0 || getCropHeight() == 0)
      {
        return;
      }

      Transform2 worldTransform; // sprite->camera transform

      // worldTransform maps sprite coordinates into camera space, so transforming the origin gives
      // the sprite's centre as seen by the camera.
      Node root = Node.GetTransformBetween(this, param.ViewCamera, out worldTransform);
      if (root == null)
      {
        throw new InvalidOperationException();
      }

      Vector wControlPoint3 = Vector.Zero;

      wControlPoint3 = worldTransform.TransformPoint(ref wControlPoint3, 1.0f);

      // -------------------------------------------
      // Position of the sprite center along the ray
      Vector start = param.BoundsStack[1].Min;
      Vector end = param.BoundsStack[1].Max;

      // t is the fraction of the ray at which the ray's z reaches the centre's z. For example,
      // start z 0, end z -10 and centre z -4 give t = 0.4.
      float t = (wControlPoint3.Z - start.Z) / (end.Z - start.Z);

      // The intersection distance must not be negative and
      // must be closer than the current intersection.
      if ((t < 0.0f) || (t >= param.Intersection.getDistance()))
      {
        return;
      }

      Camera cam = param.ViewCamera;
      cam.Detach();

      Vector clipControl = cam.projectionMatrix.TransformPoint(ref wControlPoint3, 1.0f);

      // The hit point takes x and y from BoundsStack[0].Min and z from the projected centre.
      Vector originalPosition = param.BoundsStack[0].Min;
      Vector wPosition = new Vector(
          originalPosition.X,
          originalPosition.Y,
          clipControl.Z);

      Vector yAxis = Vector.UnitY;
      Vector xAxis = Vector.UnitX;
      // The transformed unit axes, measured from the centre, carry the node's scale, so half their
      // lengths give the sprite's half extents.
      xAxis = worldTransform * xAxis - wControlPoint3;
      yAxis = worldTransform * yAxis - wControlPoint3;

      float halfWidth = xAxis.Length() * 0.5f;
      float halfHeight = yAxis.Length() * 0.5f;

      // --------------------------------------------------------
      Vector clipTopLeft = wControlPoint3 + new Vector(-halfWidth, halfHeight, 0.0f);
      Vector clipBottomRight = wControlPoint3 + new Vector(halfWidth, -halfHeight, 0.0f);

      // Transform into clip space which is easier
      clipTopLeft = cam.projectionMatrix.TransformPoint(ref clipTopLeft, 1.0f);
      clipBottomRight = cam.projectionMatrix.TransformPoint(ref clipBottomRight, 1.0f);

      float clipX1 = clipTopLeft.X;
      float clipY1 = clipTopLeft.Y;
      float clipX2 = clipBottomRight.X;
      float clipY2 = clipBottomRight.Y;

      // A hit needs x in [x1, x2) and y in [y2, y1), since the top-left corner has the larger y.
      if (!((clipX1 <= wPosition.X) && (clipX2 > wPosition.X)
              && (clipY1 > wPosition.Y) && (clipY2 <= wPosition.Y)))
      {
        return;
      }

      // --------------------------------------------------------
      float texLeft, texTop, texRight, texBottom;

      // tex coords are mapped between 0..1 on the image
      this.computeTextureCoords(out texLeft, out texTop, out texRight, out texBottom);

      // --------------------------------------------------------
      float ratioX = (wPosition.X - clipX1) / (clipX2 - clipX1);
      float ratioY = (wPosition.Y - clipY1) / (clipY2 - clipY1);

      float texHitX = texLeft + ratioX * (texRight - texLeft);
      float texHitY = texTop + ratioY * (texBottom - texTop);

      // Hits on parts of the crop that lie outside the image are rejected.
      if ((texHitX < 0.0f) || (texHitX >= 1.0f)
              || (texHitY < 0.0f) || (texHitY >= 1.0f))
      {
        return;
      }

      // test transparency threshold
      CompositingMode compMode = app.getCompositingMode();
      // This test applies only when the alpha threshold is positive and the image has alpha. The
      // value returned for the hit pixel must reach 255 × threshold, so a threshold of 0.5 rejects
      // values below 127.5.
      if (compMode != null && compMode.getAlphaThreshold() > 0.0f)
      {
        Image2D img = getImage();

        if (!img.HasNoAlpha())
        {
          int imgWidth = img.getWidth();
          int imgHeight = img.getHeight();

          int imgHitX = (int)(texHitX * imgWidth);
          int imgHitY = (int)(texHitY * imgHeight);

          int alpha = img.UpdateAnimation(imgHitX, imgHitY);
          if (alpha < (255.0f * compMode.getAlphaThreshold()))
          {
            return;
          }
        }
      }

      // fill in the result for sprites
      RayIntersection intersection = param.Intersection;
      intersection.SetIntersected(this);
      intersection.SetSubmeshIndex(0);
      // The stored distance is the ray fraction t, the same measure the check above compares
      // against.
      intersection.SetDistance(t);

      intersection.SetTextureS(0, texHitX);
      intersection.SetTextureT(0, texHitY);
      // Texture unit 1 gets zero coordinates, since only unit 0 maps the sprite image.
      for (int i = 1; i < 2; ++i)
      {
        intersection.SetTextureS(i, 0.0f);
        intersection.SetTextureT(i, 0.0f);
      }

      // orientation of the sprite is always <0,0,1>
      Vector tmp = Vector.UnitZ;
      intersection.SetNormal(ref tmp);
    }

    /// <summary>
    /// Converts the crop to 0..1 texture coordinates. For an image 100 wide with crop x 10 and
    /// width 50, left is 0.1 and right is 0.6. A width of -50 swaps them to 0.6 and 0.1, mirroring
    /// the image.
    /// </summary>
    private void computeTextureCoords(out float texLeft, out float texTop, out float texRight, out float texBottom)
    {
      // Get texture coords
      Image2D img = getImage();

      int imgHeight = img.getHeight();
      int imgWidth = img.getWidth();

      float cropX = this.cropX;
      float cropY = this.cropY;
      float cropW = this.cropWidth;
      float cropH = this.cropHeight;

      float cropWidth2 = cropX + Math.Abs(cropW);
      float cropHeight2 = cropY + Math.Abs(cropH);

      float imageWidthFactor = 1.0f / imgWidth;
      float imageHeightFactor = 1.0f / imgHeight;

      if (cropW > 0.0f)
      {
        texLeft = imageWidthFactor * cropX;
        texRight = imageWidthFactor * cropWidth2;
      }
      else
      {
        texLeft = imageWidthFactor * cropWidth2;
        texRight = imageWidthFactor * cropX;
      }

      if (cropH > 0.0f)
      {
        texTop = imageHeightFactor * cropY;
        texBottom = imageHeightFactor * cropHeight2;
      }
      else
      {
        texTop = imageHeightFactor * cropHeight2;
        texBottom = imageHeightFactor * cropY;
      }
    }

    internal override void AdvanceTracks()
    {
      base.AdvanceTracks();

      // Advances the image's tracks after the node's own.
      image.AdvanceTracks();
    }

    internal override void AppendFields(StringBuilder sb)
    {
      sb.Append("Image:");
      Object3D.AppendObjectHeader(sb, image);

      sb.Append(" Appearance:");
      Object3D.AppendObjectHeader(sb, appearance);

      sb.Append(" Scaled:");
      sb.Append(scaled);

      sb.Append(" CropX:");
      sb.Append(cropX);

      sb.Append(" CropY:");
      sb.Append(cropY);

      sb.Append(" CropWidth:");
      sb.Append(cropWidth);

      sb.Append(" CropHeight:");
      sb.Append(cropHeight);

      sb.Append(' ');
      base.AppendFields(sb);
    }

    internal override bool VisitReferences(Object3D.IObject3DVisitor visitor)
    {
      // The && chain stops at the first visit that returns false.
      return
              visitor.Visit(image)
                      && visitor.Visit(appearance)
                      && base.VisitReferences(visitor);
    }

    /// <summary>
    /// Returns the crop origin as a vector; the new modifier hides the inherited member of the same
    /// name.
    /// </summary>
    internal new Vector2 UpdateComposite()
    {
      return new Vector2(
          cropX, cropY);
    }

    /// <summary>
    /// Returns the crop width and height as they are stored, signs included.
    /// </summary>
    internal new Vector2 ClearModified()
    {
      return new Vector2(
          cropWidth, cropHeight);
    }

    /// <summary>
    /// Builds the rectangle from truncated crop values, with sizes made positive; a width of -40
    /// becomes 40.
    /// </summary>
    internal new ClipRect IsModified()
    {
      return new ClipRect(
          this.getCropX(),
          this.getCropY(),
          Math.Abs(this.getCropWidth()),
          Math.Abs(this.getCropHeight()));
    }

    /// <summary>
    /// Sets the image without touching the crop, unlike setImage, which resets it.
    /// </summary>
    private void assignImage(Image2D image)
    {
      this.image = image;
    }
  }
}
