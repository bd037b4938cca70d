/*
 * Decides whether M3G groups are in a camera's view by testing one bounding sphere per group
 * against six planes kept in camera space. A CullSphere measures its group once, through
 * GetBoundingSphere, and can carry an offset that is added to its centre at test time. SetCamera
 * and UpdatePlanes build the planes from the camera's perspective parameters, and CheckVisibility
 * moves each sphere centre from world space into camera space before testing it.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

/// <summary>
/// Frustum Culling for M3G2
/// </summary>
public class FrustumCulling
{
	/// <summary>
	/// Container for frustum culling object
	/// </summary>
	public class CullSphere
	{
		#region Methods
		/// <summary>
		/// The sphere is measured once here, so later changes to the group's meshes are not seen,
		/// while scale is read fresh in GetRadius. coef enlarges or shrinks the measured radius, so
		/// 1.2 gives a 20% margin.
		/// </summary>
		public CullSphere(Group gr, float coef = 1.0f)
		{
			m_group = gr;
			m_radius = 0.0f;
			m_offset = new vec3(0.0f, 0.0f, 0.0f);

			// The centre is written into a local vector and then copied into m_origin.
			swvVector3D origin = new swvVector3D();
			GetBoundingSphere(gr, ref origin, ref m_radius);
			m_origin = new vec3(origin.x, origin.y, origin.z);
			m_radius *= coef;
		}

		public void SetOffset(ref vec3 offset)
		{
			m_offset = new vec3(offset);
		}

		public vec3 GetOrigin()
		{
			return m_origin;
		}

		public vec3 GetOriginWithOffset()
		{
      // This is the centre used by CheckVisibility; the offset shifts the test position without
      // measuring the group again.
      return (vec3) (m_origin + m_offset);
		}

		public float GetRadius()
		{
			swvVector3D scale = new swvVector3D();
			float[] scaleValues = (float[])scale;
			m_group.getScale (scaleValues);
			scale = (swvVector3D)scaleValues;
			// When x exceeds y, x is used; otherwise the larger of y and z is used. A group scaled
			// (2,1,1) turns a radius of 3 into 6.
			float scaleMax = scale.x > scale.y ? scale.x : (scale.y > scale.z ? scale.y : scale.z);
			return (m_radius * scaleMax);
		}

		public Group GetGroup()
		{
			return m_group;
		}
		#endregion

		#region Variables
		private float	m_radius; // radius of bounding sphere
		private Group	m_group = new Group();
		private Group m_origin_group = new Group();
		private vec3 m_origin = new vec3();
		private vec3	m_offset = new vec3();
		#endregion
	};

	/// <summary>
	/// A point p lies on the inner side of this plane when p·normal − displace is at least zero.
	/// </summary>
	private class SPlane 
	{
		public vec3 normal = new vec3();		
		public float displace = 0.0f;
	};
 
	private enum EPlateType
	{
		PLANE_TYPE_NEAR			= 0,
		PLANE_TYPE_FAR			= 1,
		PLANE_TYPE_LEFT			= 2,
		PLANE_TYPE_RIGHT		= 3,
		PLANE_TYPE_TOP			= 4,
		PLANE_TYPE_BOTTOM		= 5,
		PLANE_TYPE_COUNT		= 6
	};

	/// <summary>
	/// The array is indexed by EPlateType. The constructor fills every slot before SetCamera runs,
	/// because UpdatePlanes writes into the existing objects.
	/// </summary>
	private SPlane[] m_plane = new SPlane[(int)EPlateType.PLANE_TYPE_COUNT];

	private Camera m_camera = new Camera();

	public FrustumCulling(Camera camera)
	{
		for(int i = 0; i < m_plane.Length; ++i)
			m_plane[i] = new SPlane ();
		SetCamera (camera);
	}

	/// <summary>
	/// Returns bounding sphere of the parent group
	/// </summary>
  public static void GetBoundingSphere(Group parent, ref swvVector3D origin, ref float radius)
	{
		// -1 marks that no mesh or sprite has set a radius yet, so the first mesh adds no centre
		// shift.
		radius = -1.0f;

		// The box limits start at ±10000 and are kept across all meshes, so the final box spans
		// every mesh visited.
		vec3 min = new vec3 (10000.0f, 10000.0f, 10000.0f);
		vec3 max = new vec3 (-10000.0f, -10000.0f, -10000.0f);

		origin.x = origin.y = origin.z = 0.0f;

		if(parent != null)
		{
			// When no direct child is a Mesh, the search drops one level into the first child if
			// it is a Group.
			bool isAllMeshes = true;
			for(int i = 0; i < parent.getChildCount(); ++i)
			{
				Mesh mesh_ = parent.getChild(i) as Mesh;
				if(mesh_ != null)
				{
					isAllMeshes = false;
					break;
				}
			}

			if(isAllMeshes)
			{
				Group int_parent = parent.getChild(0) as Group;
				if(int_parent != null)
				{
					parent = int_parent;
				}
			}

			for(int i = 0; i < parent.getChildCount(); ++i)
			{
				Mesh mesh = parent.getChild(i) as Mesh;
				if(mesh != null)
				{
					VertexBuffer vb = mesh.getVertexBuffer();
					int vertCount = vb.getVertexCount();
					float[] scaleBias = new float[4];
					VertexArray posArray = vb.getPositions(scaleBias);

					com.zenmetor.m3g.Transform meshTransform = new Transform();
					float[] vertexPos_ = new float[vertCount * 4];
					// With the new identity transform, this only expands the positions to four
					// floats per vertex, which is why the buffer holds vertCount*4 floats.
					meshTransform.transform(posArray, vertexPos_, true);

					// The same transform object now holds the mesh-to-parent transform, so the
					// vertices end up in the parent group's space.
					mesh.getTransformTo(parent, meshTransform);
					for(int ii = 0; ii < vertCount; ++ii)
					{
						uint start = (uint)(ii*4);
						vertexPos_[start] = scaleBias[1] + scaleBias[0] * vertexPos_[start];
						vertexPos_[start + 1] = scaleBias[2] + scaleBias[0] * vertexPos_[start + 1];
						vertexPos_[start + 2] = scaleBias[3] + scaleBias[0] * vertexPos_[start + 2];
						vertexPos_[start + 3] = 1;

						float[] vertexPos = new float[4];
						Array.Copy(vertexPos_, start, vertexPos, 0, 4);

						meshTransform.transform(vertexPos);
						Array.Copy(vertexPos, 0, vertexPos_, start, 4);

						if (vertexPos_[start] < min.x)
							min.x = vertexPos_[start];
						if (vertexPos_[start] > max.x)
							max.x = vertexPos_[start];
						if (vertexPos_[start + 1] < min.y)
							min.y = vertexPos_[start + 1];
						if (vertexPos_[start + 1] > max.y)
							max.y = vertexPos_[start + 1];
						if (vertexPos_[start + 2] < min.z)
							min.z = vertexPos_[start + 2];
						if (vertexPos_[start + 2] > max.z)
							max.z = vertexPos_[start + 2];
					}
					// The centre moves as the box grows with each mesh, and growing the old radius
					// by that shift keeps the earlier sphere inside the new one. For example, a
					// box spanning x from -1 to 1 gives radius 1; if the next mesh reaches x=3,
					// the centre moves to 1 and the radius becomes 2 before this mesh's vertices
					// are checked.
					float prevX = origin.x, prevY = origin.y, prevZ = origin.z;
					origin.x = (max.x + min.x) / 2.0f;
					origin.y = (max.y + min.y) / 2.0f;
					origin.z = (max.z + min.z) / 2.0f;
					if (radius >= 0.0f)
					{
						float shiftX = origin.x - prevX, shiftY = origin.y - prevY, shiftZ = origin.z - prevZ;
						radius += DGHelper.sqrt(shiftX * shiftX + shiftY * shiftY + shiftZ * shiftZ);
					}

					int sphereRadCount = vertCount;

					vec3 curVert = new vec3 ();
					for(int ii = 0; ii < sphereRadCount; ++ii)
					{
						uint start = (uint)(ii*4);
						curVert.x = vertexPos_[start    ] - origin.x;
						curVert.y = vertexPos_[start + 1] - origin.y;
						curVert.z = vertexPos_[start + 2] - origin.z;
            // Radius grows to the farthest vertex from the box centre, so every vertex lies inside the
            // sphere.
            float dist = DGHelper.sqrt(curVert.x * curVert.x + curVert.y * curVert.y + curVert.z * curVert.z);
          	if (dist > radius)
            	radius = dist;
					}
					vertexPos_ = null;
				}
				else
				{
					Sprite3D spr = parent.getChild(i) as Sprite3D;
					if(spr != null)
					{
            swvVector3D scale = new swvVector3D ();
            float[] scaleValues = (float[])scale;
            spr.getScale (scaleValues);
            scale = (swvVector3D)scaleValues;
            // A sprite replaces any radius found so far with half the diagonal of its x/y scale,
            // so a 2 by 2 scale gives about 1.41. The centre is left unchanged.
            radius = 0.5f * DGHelper.sqrt(scale.x * scale.x + scale.y * scale.y);
					}
				}
			}
		}
	}
  
	/// <summary>
	/// This function check is sphere visible in the frustum.
	/// </summary>
	public bool CheckVisibility(CullSphere cs)
	{
		Transform to_frus_tr = new Transform ();

		// The sphere centre is moved from world space into camera space, where the planes are
		// defined.
		App.DGH().getCSwerveGame().m_swerveWorld.getTransformTo (m_camera, to_frus_tr);
		vec3 orig = cs.GetOriginWithOffset();
		float[] orig_ = new float[] {orig.x, orig.y, orig.z, 1.0f};
		to_frus_tr.transform (orig_);
		vec3 orig_pos = new vec3(orig_ [0], orig_ [1], orig_ [2]);
    
	    for (int i = 0; i < (int)EPlateType.PLANE_TYPE_COUNT; ++i)
	    {
	        // This is the signed distance, positive on the inner side. The sphere is rejected only
	        // when it lies wholly outside one plane, so a sphere crossing a plane counts as
	        // visible.
	        float dist = orig_pos.Dot(m_plane[i].normal) - m_plane[i].displace;
	        if (dist < -cs.GetRadius())
	        {
	            return false;
	        }
	    }
	    return true;
	}

	/// <summary>
	/// This function update Frustum planes
	/// </summary>
	public void UpdatePlanes()
	{
		float[] projParam = new float[4];
		m_camera.getProjection (projParam);
		PerspectiveParams frustParam = (PerspectiveParams)projParam;

		float sideHalf;
		float cosSin, sinSin, cosCos;
		float coef, tau;

		// The camera sits at the origin and looks down −z, so the four side planes pass through
		// the origin and have displace 0.
		sideHalf = frustParam.fovy / 2.0f;
		sinSin = MathLib.Sin(sideHalf);
		cosSin = MathLib.Cos(sideHalf);
		// The side planes use the horizontal half-angle whose tangent is aspect × tan(fovy/2), and
		// coef and tau are its cosine and sine. With aspect 1 they equal the cosine and sine of
		// fovy/2.
		cosCos = frustParam.aspectRatio * frustParam.aspectRatio * sinSin * sinSin + cosSin * cosSin;

		GlobalFunctions.ASSERT(cosCos > 0.0f, "Coefficient must be more than zero");
		coef = MathLib.Sqrt(cosSin * cosSin / cosCos);
		tau = MathLib.Sqrt(1.0f - coef * coef);

    for (int i = 0; i < (int)EPlateType.PLANE_TYPE_COUNT;++i)
    {
      switch (i)
      {
        // At z = −1 the left edge lies at x = −aspect·tan(fovy/2), where the distance is 0; points
        // to its right are positive.
        case (int)EPlateType.PLANE_TYPE_LEFT:
          m_plane[i].normal.x = coef;
          m_plane[i].normal.y = 0.0f;
          m_plane[i].normal.z = -tau;
          m_plane[i].displace = 0;
          break;
        case (int)EPlateType.PLANE_TYPE_RIGHT:
          m_plane[i].normal.x = -coef;
          m_plane[i].normal.y = 0.0f;
          m_plane[i].normal.z = -tau;
          m_plane[i].displace = 0;
          break;
        // The near distance is −z − near, so a point at z = −5 with near 1 is 4 inside; the far
        // plane works the same way with z + far.
        case(int)EPlateType.PLANE_TYPE_NEAR:
          m_plane[i].normal.x = 0.0f;
          m_plane[i].normal.y = 0.0f;
          m_plane[i].normal.z = -1.0f;
          m_plane[i].displace = frustParam.near1;
          break;
        case(int)EPlateType.PLANE_TYPE_FAR:
          m_plane[i].normal.x = 0.0f;
          m_plane[i].normal.y = 0.0f;
          m_plane[i].normal.z = 1.0f;
          m_plane[i].displace = -frustParam.far1;
          break;
        // At z = −1 the top edge sits at y = tan(fovy/2), and points below it are positive.
        case(int)EPlateType.PLANE_TYPE_TOP:
          m_plane[i].normal.x = 0.0f;
          m_plane[i].normal.y = -cosSin;
          m_plane[i].normal.z = -sinSin;
          m_plane[i].displace = 0;
          break;
        case(int)EPlateType.PLANE_TYPE_BOTTOM:
          m_plane[i].normal.x = 0.0f;
          m_plane[i].normal.y = cosSin;
          m_plane[i].normal.z = -sinSin;
          m_plane[i].displace = 0;
          break;
        default:
          GlobalFunctions.ASSERT(false, "Unknown type of Frustum plane");
          break;
      }
    }
	}

	public void SetCamera(Camera cam)
	{
		GlobalFunctions.ASSERT(cam != null, "Invalid camera for frustum");
		m_camera = cam;
		UpdatePlanes();
	}
};
