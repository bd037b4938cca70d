/*
 * Builds a static triangle collision mesh from a scene-graph subtree and answers line, sphere and
 * ellipsoid queries against it. The constructor walks the tree twice: first it counts vertices,
 * triangles and submeshes, then it copies vertices into the root's space and precomputes each
 * triangle's edges, unit normal and dot products. It then indexes the triangle ids in an octree.
 * Each query descends only sectors whose boxes pass an overlap test, then runs an exact
 * per-triangle test that either reports to a CIntersectionHandler or returns a result.
 * GetPenetration and MoveTo push an ellipsoid out of the mesh, and they reuse a cache of candidate
 * triangle ids while the ellipsoid stays near the spot where the cache was filled.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

/// <summary>
/// Triangle data lives in parallel arrays indexed by triangle id, and triangle indices point into
/// one vertex array shared by all meshes. The ellipsoid queries overwrite m_Temp and m_InvTemp, and
/// the penetration methods share the list, cache and filter fields, so one such call must finish
/// before another starts on the same instance.
/// </summary>
public class CCollision {
    /// <summary>
    /// CollectMeshInfo sizes every array, and BuildMesh then fills them through running offsets.
    /// ocTreeSectorCapacity is the triangle count at or above which a sector tries to split into
    /// eight children.
    /// </summary>
    public CCollision(Node node, int ocTreeSectorCapacity = 16) {
        m_Penetrator = new Ellipsoid(new vec3(0f, 0f, 0f), new vec3(0f, 0f, 0f), new vec3(0f, 0f, 0f));
        m_CacheReference = new Ellipsoid(new vec3(0f, 0f, 0f), new vec3(0f, 0f, 0f), new vec3(0f, 0f, 0f));
        m_Temp = SwerveHelper.NewTransform();
        m_InvTemp = SwerveHelper.NewTransform();
        
        m_CacheLock = false;
        m_NumVertices = 0;
        m_NumTriangles = 0;
        m_NumAppearances = 0;
        // The triangle count gathered here is an upper bound, because BuildMesh later drops index
        // triples that repeat an index or give a zero normal.
        this.CollectMeshInfo(ref node);
        m_pVertices = new vec3[m_NumVertices];
        m_pTriangles = new Triangle[m_NumTriangles];
        m_pTN = new vec3[m_NumTriangles];
        m_pTU = new vec3[m_NumTriangles];
        m_pTV = new vec3[m_NumTriangles];
        m_pUVDot = new vec4[m_NumTriangles];
        m_pAppearances = new Appearance[m_NumAppearances];

        // Elements are created up front so that BuildMesh can write triangle indices through each
        // Triangle's own index array and assign components of the per-triangle vectors.
        for(int i = 0; i < m_NumVertices; i++) {
            m_pVertices[i] = new vec3();
        }
        for(int i = 0; i < m_NumTriangles; i++) {
            m_pTriangles[i] = new Triangle(3);
            m_pTN[i] = new vec3();
            m_pTU[i] = new vec3();
            m_pTV[i] = new vec3();
            m_pUVDot[i] = new vec4();
        }
        for(int i = 0; i < m_NumAppearances; i++) {
            m_pAppearances[i] = new Appearance();
        }
        // These are running offsets into the global arrays, advanced by reference in depth-first
        // visit order, so each mesh's indices are shifted by the number of vertices stored before
        // it.
        UInt32 numVertices = 0;
        UInt32 numTriangles = 0;
        UInt32 numAppearances = 0;
        this.BuildMesh(ref node, ref numVertices, ref numTriangles, ref numAppearances);
        // From here on only the kept triangles count; the octree root enumerates ids 0 to
        // GetNumTriangles() - 1, so slots beyond that are never visited.
        m_NumTriangles = numTriangles;
        // Vertex 0 seeds the box, so the mesh must supply at least one vertex. Padding the seed by
        // one unit on every side keeps the root box at least two units thick on each axis. A flat
        // mesh with every vertex at z = 0 gets a root that spans z from -1 to 1.
        AABB aabb = new AABB(m_pVertices[0]);
        aabb.inf = aabb.inf - new vec3(1.0f, 1.0f, 1.0f);
        aabb.sup = aabb.sup + new vec3(1.0f, 1.0f, 1.0f);
        for (UInt32 i = 0; i < m_NumVertices; i++) {
            aabb.AddPoint(m_pVertices[i]);
        }
        // The root is built last because it reads the final triangle count and the filled arrays,
        // and its constructor builds the whole tree recursively.
        m_pOcTree = new OcTreeSector(null, aabb, this, ocTreeSectorCapacity);
    }
    /// <summary>
    /// Only references are dropped; every query reads these arrays, so the instance must not be
    /// queried afterwards.
    /// </summary>
    public virtual void Dispose() {
        m_pVertices = null;
        m_pTriangles = null;
        m_pTN = null;
        m_pTU = null;
        m_pTV = null;
        m_pUVDot = null;
        m_pAppearances = null;
        m_pOcTree = null;
    }
    
    /// <summary>
    /// Used by OcTreeSector while it filters triangles. GetTriangle returns a struct copy that
    /// still shares the stored index array.
    /// </summary>
    public UInt32 GetNumVertices() { return m_NumVertices; }
    public UInt32 GetNumTriangles() { return m_NumTriangles; }
    public UInt32 GetNumAppearances() { return m_NumAppearances; }
    public vec3 GetVertex(UInt32 vertexId) { return m_pVertices[vertexId]; }
    public Triangle GetTriangle(UInt32 triangleId) { return m_pTriangles[triangleId]; }
    public Appearance GetAppearance(UInt32 appearanceId) { return m_pAppearances[appearanceId]; }
    
    /// <summary>
    /// Returns on the first hit found in octree visiting order, which need not be the one nearest
    /// line.begin. The sector box tests also write hit, so after a false result it can hold a
    /// box-entry point.
    /// </summary>
    public bool IntersectAny(Line line, ref vec3 hit, ref vec3 normal, ref Triangle surface) {
        if (m_NumTriangles == 0)
            return false;
        return this.IntersectAnyOcTree(m_pOcTree, line, ref hit, ref normal, ref surface);
    }
    /// <summary>
    /// Keeps the hit nearest line.begin across all overlapping leaves. The out values are written
    /// only when a triangle is accepted.
    /// </summary>
    public bool IntersectNearest(ref Line line, ref vec3 hit, ref vec3 normal, ref Triangle surface) {
        if (m_NumTriangles == 0)
            return false;
        // numHits counts accepted improvements, not distinct triangles, so only whether it is
        // above zero matters.
        int numHits = 0;
        this.IntersectNearestOcTree(m_pOcTree, line, ref hit, ref normal, ref numHits, ref surface);
        return numHits > 0;
    }
    /// <summary>
    /// A triangle id is stored in every leaf its box test touches, so one call can report the same
    /// triangle more than once.
    /// </summary>
    public void IntersectAll(Line line, CIntersectionHandler pHandler) {
        if (m_NumTriangles == 0)
            return;
        this.IntersectAllOcTree(m_pOcTree, line, pHandler);
    }
    public void IntersectAll(ref Sphere sphere, CIntersectionHandler pHandler) {
        if (m_NumTriangles == 0)
            return;
        this.IntersectAllOcTree(m_pOcTree, sphere, pHandler);
    }
    /// <summary>
    /// The ellipsoid is handled as a unit sphere under a translate-rotate-scale transform. Sectors
    /// are pruned with a world box around it, and each leaf triangle is mapped into unit-sphere
    /// space for the exact test.
    /// </summary>
    public void IntersectAll(ref Ellipsoid ellipsoid, CIntersectionHandler pHandler) {
        if (m_NumTriangles == 0)
            return;
        // Post-multiplying in this order means a unit-sphere point is scaled, then rotated about
        // z, y and x, then translated.
        m_Temp.setIdentity();
        m_Temp.postTranslate(ellipsoid.translate.x, ellipsoid.translate.y, ellipsoid.translate.z);
        if (ellipsoid.rotate.x != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.x, 1.0f, 0.0f, 0.0f);
        if (ellipsoid.rotate.y != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.y, 0.0f, 1.0f, 0.0f);
        if (ellipsoid.rotate.z != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.z, 0.0f, 0.0f, 1.0f);
        m_Temp.postScale(ellipsoid.scale.x, ellipsoid.scale.y, ellipsoid.scale.z);
        Single[] rawmat = new Single[16];
        m_Temp.get(rawmat);
        Mat4x4 transform = new Mat4x4(rawmat);
        Vectors vectors = new Vectors();
        transform.ToVectors(ref vectors);
        vec3 right = vectors.right;
        vec3 up = vectors.up;
        vec3 forward = vectors.forward;
        Single[] floatMatrix = transform.FloatArray;
        // Elements 3, 7 and 11 of the row-major array form the translation column, which equals
        // ellipsoid.translate.
        vec3 center = new vec3(floatMatrix[0 + 3], floatMatrix[4 + 3], floatMatrix[8 + 3]);
        AABB aabb = new AABB(center);
        // With any rotation, all eight combinations of ±right ±up ±forward around the center are
        // added. With no rotation, only the two opposite corners are added.
        if (ellipsoid.rotate.x != 0.0f || ellipsoid.rotate.y != 0.0f || ellipsoid.rotate.z != 0.0f) {
            aabb.AddPoint(center + right + up + forward);
            aabb.AddPoint(center + right + up - forward);
            aabb.AddPoint(center + right - up + forward);
            aabb.AddPoint(center + right - up - forward);
            aabb.AddPoint(center - right + up + forward);
            aabb.AddPoint(center - right + up - forward);
            aabb.AddPoint(center - right - up + forward);
            aabb.AddPoint(center - right - up - forward);
        } else {
            aabb.AddPoint(center + right + up + forward);
            aabb.AddPoint(center - right - up - forward);
        }        
        // The inverse maps world space into the ellipsoid's unit-sphere space, where each
        // triangle's vertices are tested.
        m_InvTemp.set(m_Temp);
        m_InvTemp.invert();
        m_InvTemp.get(rawmat);
        Mat4x4 inverse = new Mat4x4(rawmat);        
        this.IntersectAllOcTree(m_pOcTree, aabb, transform, inverse, pHandler);
    }
    /// <summary>
    /// Returns the vector to add to ellipsoid.translate to move it out of the mesh, or zero when
    /// nothing is hit. Candidates come from m_Cache while it is still valid; otherwise a full
    /// octree walk supplies them and refills the cache.
    /// </summary>
    public vec3 GetPenetration(ref Ellipsoid ellipsoid) {
        if (m_NumTriangles == 0)
            return new vec3(0.0f, 0.0f, 0.0f);
        // The same transform, center and bounding box are built as in IntersectAll(Ellipsoid).
        m_Temp.setIdentity();
        m_Temp.postTranslate(ellipsoid.translate.x, ellipsoid.translate.y, ellipsoid.translate.z);
        if (ellipsoid.rotate.x != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.x, 1.0f, 0.0f, 0.0f);
        if (ellipsoid.rotate.y != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.y, 0.0f, 1.0f, 0.0f);
        if (ellipsoid.rotate.z != 0.0f)
            m_Temp.postRotate(ellipsoid.rotate.z, 0.0f, 0.0f, 1.0f);
        m_Temp.postScale(ellipsoid.scale.x, ellipsoid.scale.y, ellipsoid.scale.z);
        Single[] rawmat = new Single[16];
        m_Temp.get(rawmat);
        Mat4x4 transform = new Mat4x4(rawmat);
        Vectors vectors = new Vectors();
        transform.ToVectors(ref vectors);
        vec3 right = new vec3(vectors.right);
        vec3 up = new vec3(vectors.up);
        vec3 forward = new vec3(vectors.forward);
        Single[] floatMatrix = transform.FloatArray;
        vec3 center = new vec3(floatMatrix[0 + 3], floatMatrix[4 + 3], floatMatrix[8 + 3]);
        AABB aabb = new AABB(center);
        if (ellipsoid.rotate.x != 0.0f || ellipsoid.rotate.y != 0.0f || ellipsoid.rotate.z != 0.0f) {
            aabb.AddPoint(center + right + up + forward);
            aabb.AddPoint(center + right + up - forward);
            aabb.AddPoint(center + right - up + forward);
            aabb.AddPoint(center + right - up - forward);
            aabb.AddPoint(center - right + up + forward);
            aabb.AddPoint(center - right + up - forward);
            aabb.AddPoint(center - right - up + forward);
            aabb.AddPoint(center - right - up - forward);
        } else {
            aabb.AddPoint(center + right + up + forward);
            aabb.AddPoint(center - right - up - forward);
        }
        m_InvTemp.set(m_Temp);
        m_InvTemp.invert();
        m_InvTemp.get(rawmat);
        Mat4x4 inverse = new Mat4x4(rawmat);
        // CalculatePenetrationTriangle reads the center from m_Penetrator, so it must be set
        // before either pass runs.
        m_Penetrator = ellipsoid;
        m_PenetrationList.Clear();
        // distance is compared with the squared offset, so the cache survives moves of up to 0.1
        // units. A move of 0.05 gives 0.0025 and keeps the cache; a move of 0.2 gives 0.04 and
        // clears it.
        const float distance = 0.01f;
        vec3 dt = m_CacheReference.translate - ellipsoid.translate;

        if (dt.SqrLen() > distance)
            m_Cache.RemoveAllElements();
        // A non-empty cache is used as the whole candidate set, so triangles outside the leaves
        // walked when it was filled are not seen until it is cleared. An empty cache always leads
        // to a fresh walk.
        if (m_Cache.Size() != 0)
            this.CalculatePenetrationCache(ref transform, ref inverse);
        else {
            // The reference is updated only on a rebuild, so the 0.1 limit is measured from that
            // rebuild, not from the previous call.
            m_CacheReference = ellipsoid;
            this.CalculatePenetrationOcTree(m_pOcTree, ref aabb, ref transform, ref inverse);
        }
        // Each contact adds a push along the direction from its hit to the center, sized by radius
        // minus distance. A contact with radius 1 and distance 0.8 pushes 0.2.
        vec3 penetration = new vec3(0.0f, 0.0f, 0.0f);
        for (int i = 0; i < m_PenetrationList.Size(); i++) {
            vec3 norm = (ellipsoid.translate - m_PenetrationList[i].hit).Norm();
            norm *= (m_PenetrationList[i].radius - m_PenetrationList[i].distance);
            if (i == 0) {
                penetration = norm;
            } else {
                // A later push loses its component along the current total before it is added. For
                // example, a total of (0, 0, 0.5) and a next push of (0.3, 0, 0.4) give pNorm (0,
                // 0, 1), lambda 0.4, remainder (0.3, 0, 0) and a new total of (0.3, 0, 0.5).
                vec3 pNorm = penetration.Norm();
                float lambda = pNorm.Dot(norm);
                norm -= pNorm * lambda;
                penetration += norm;
            }
        }
        return penetration;
    }
    /// <summary>
    /// Moves the ellipsoid in place toward position and adds GetPenetration's push after each step.
    /// </summary>
    public void MoveTo(ref Ellipsoid ellipsoid, ref vec3 position, bool solveLedges = false, int numIterations = -1) {
        // The filter is reset at the start of each call and stays set afterwards, so it also
        // affects later direct GetPenetration calls.
        m_NormFilter = new vec3(0.0f, 0.0f, 0.0f);
        vec3 dt = position - ellipsoid.translate;
        Single lendt = dt.Len();
        // For any positive lendt, stepsize exceeds lendt, so d equals lendt and the loop runs
        // once. For lendt 2, stepsize is 2.2, d is 2 and lendt drops to 0.
        Single stepsize = lendt * 1.1f;
        vec3 dir = dt.Norm();
        // A move with no x or y component sets a z filter, so only triangles whose normals point
        // mostly along z are considered.
        if (dir.x == 0.0f && dir.y == 0.0f)
            m_NormFilter = new vec3(0.0f, 0.0f, 1.0f);
        while (lendt > 0.0f) {
            Single d = (stepsize > lendt)?lendt:stepsize;
            vec3 translation = ellipsoid.translate;
            ellipsoid.translate += dir * d;
            vec3 penetration = this.GetPenetration(ref ellipsoid);
            // The step is redone from its start, raised by 1.001 times the z part of the first
            // penetration. Only the penetration measured at the new end is applied.
            if (solveLedges) {
                ellipsoid.translate = translation + new vec3(0.0f, 0.0f, penetration.z * 1.001f);
                ellipsoid.translate += dir * d;
                penetration = this.GetPenetration(ref ellipsoid);
            }
            ellipsoid.translate += penetration;
            lendt -= d;
        }
    }
    
    /// <summary>
    /// These values serve only as distinct case labels for the dominant normal axis in
    /// IsPointWithinTriangle.
    /// </summary>
    public const Int32 XDIM = 3840;
    public const Int32 YDIM = 240;
    public const Int32 ZDIM = 15;
    public const Boolean USE_OPTIMIZED_MATRIX_INVERSION = true;

    private UInt32 m_NumVertices;
    private UInt32 m_NumTriangles;
    private UInt32 m_NumAppearances;
    /// <summary>
    /// Vertex positions of every mesh, already in the root node's space, stored back to back in
    /// visit order.
    /// </summary>
    private vec3[] m_pVertices;
    /// <summary>
    /// Each index array holds three positions in m_pVertices; appearance indexes m_pAppearances.
    /// </summary>
    private Triangle[] m_pTriangles;
    /// <summary>
    /// The unit normal from tu × tv, so its side follows the winding v0, v1, v2. The ray tests cull
    /// against it.
    /// </summary>
    private vec3[] m_pTN;
    /// <summary>
    /// tu is v1 - v0 and tv is v2 - v0 for the same triangle id.
    /// </summary>
    private vec3[] m_pTU;
    private vec3[] m_pTV;
    /// <summary>
    /// x = tu·tu, y = tu·tv, z = tv·tv and w = y² - x·z. The barycentric and distance tests reuse
    /// these.
    /// </summary>
    private vec4[] m_pUVDot;
    /// <summary>
    /// One entry per submesh, in visit order.
    /// </summary>
    private Appearance[] m_pAppearances;
    private OcTreeSector m_pOcTree;
    /// <summary>
    /// A copy of the current GetPenetration ellipsoid; its translate is the center for contact
    /// distances.
    /// </summary>
    private Ellipsoid m_Penetrator;
    Transform m_Temp = new Transform();
    Transform m_InvTemp = new Transform();
    /// <summary>
    /// Zero means no filtering. A non-zero value keeps only triangles whose normal has absolute dot
    /// of at least 0.707 with it.
    /// </summary>
    private vec3 m_NormFilter = new vec3();

    /// <summary>
    /// Contacts of the current GetPenetration call, with at most one entry per triangle id.
    /// </summary>
    private CVector<Penetration> m_PenetrationList = new CVector<Penetration>();
    /// <summary>
    /// Triangle ids met by the last full walk; they are replayed instead of walking while the
    /// ellipsoid stays near m_CacheReference.
    /// </summary>
    private CVector<UInt32> m_Cache = new CVector<UInt32>();
    /// <summary>
    /// The ellipsoid state when m_Cache was filled; only its translate is compared.
    /// </summary>
    private Ellipsoid m_CacheReference;
    /// <summary>
    /// True while the cache is replayed, so the triangle pass does not append to the list being
    /// read.
    /// </summary>
    private Boolean m_CacheLock;

    /// <summary>
    /// index is an array reference, so copies share the three indices. Writing tri.index on a copy
    /// changes the stored triangle, but writing appearance on a copy does not.
    /// </summary>
    public struct Triangle {
        public UInt32[] index;
        public UInt32 appearance;

        public Triangle(Int32 numVertices) {
            this.index = new UInt32[3];
            this.appearance = 0;
        }
    }
    /// <summary>
    /// The triangle tests here accept any hit at or beyond begin in the direction of end, with no
    /// limit at end.
    /// </summary>
    public struct Line {
        public vec3 begin;
        public vec3 end;
        public Line(vec3 b, vec3 e) {
            begin = b;
            end = e;
        }
    }
    public struct Sphere {
        public vec3 center;
        public Single radius;
        public Sphere(vec3 c, Single r) {
            center = c;
            radius = r;
        }
    }
    /// <summary>
    /// A unit sphere that is scaled per axis, rotated about x, y and z, and moved to translate;
    /// every ellipsoid query builds its transform in that order.
    /// </summary>
    public struct Ellipsoid {
        public vec3 scale;
        public vec3 rotate;
        public vec3 translate;
        public Ellipsoid(vec3 s, vec3 r, vec3 t) {
            scale = s; rotate = r; translate = t;
        }
    }
    /// <summary>
    /// inf is the minimum corner and sup the maximum; the methods assume inf ≤ sup on each axis.
    /// </summary>
    public struct AABB {
        public vec3 inf;
        public vec3 sup;
        
        public AABB(vec3 point) : this(point, point) { }
        public AABB(AABB copyFrom) : this(copyFrom.inf, copyFrom.sup) { }
        public AABB(vec3 infinum, vec3 supremum) {
            inf = infinum;
            sup = supremum;
        }
        public void AddPoint(vec3 point) {
            if (point.x < inf.x) inf.x = point.x;
            if (point.x > sup.x) sup.x = point.x;
            if (point.y < inf.y) inf.y = point.y;
            if (point.y > sup.y) sup.y = point.y;
            if (point.z < inf.z) inf.z = point.z;
            if (point.z > sup.z) sup.z = point.z;
        }
        /// <summary>
        /// numPoints must be at least 1, since points[0] seeds the box; a value of 1 gives a
        /// zero-size box.
        /// </summary>
        public void Calculate(Int32 numPoints, vec3[] points) {
            inf = sup = points[0];
            for (Int32 i = 1; i < numPoints; i++) {
                if (points[i].x < inf.x) inf.x = points[i].x;
                if (points[i].x > sup.x) sup.x = points[i].x;
                if (points[i].y < inf.y) inf.y = points[i].y;
                if (points[i].y > sup.y) sup.y = points[i].y;
                if (points[i].z < inf.z) inf.z = points[i].z;
                if (points[i].z > sup.z) sup.z = points[i].z;
            }
        }
        /// <summary>
        /// Bounds are inclusive, so points on a face count as inside.
        /// </summary>
        public bool IsInside(ref vec3 point) {
            if (inf.x <= point.x && sup.x >= point.x
                && inf.y <= point.y && sup.y >= point.y
                && inf.z <= point.z && sup.z >= point.z)
                return true;
            return false;
        }
        /// <summary>
        /// Checks only the two axes other than plane, so it tests the point's projection onto that
        /// face. AAP_MAX always gives false.
        /// </summary>
        public bool IsInside(ref vec3 point, AxisAlignedPlane plane) {
            switch (plane) {
                case AxisAlignedPlane.AAP_X:
                    if (point.z >= inf.z && point.z <= sup.z)
                        if (point.y >= inf.y && point.y <= sup.y)
                            return true;
                    break;
                case AxisAlignedPlane.AAP_Y:
                    if (point.z >= inf.z && point.z <= sup.z)
                        if (point.x >= inf.x && point.x <= sup.x)
                            return true;
                    break;
                case AxisAlignedPlane.AAP_Z:
                    if (point.x >= inf.x && point.x <= sup.x)
                        if (point.y >= inf.y && point.y <= sup.y)
                            return true;
                    break;
            }
            return false;
        }
        public vec3 GetCenter() {
            return inf + (sup - inf) * 0.5f;
        }
        /// <summary>
        /// Corners 0 to 3 go around the inf.z face and 4 to 7 around the sup.z face. Corner 0 is
        /// inf and corner 7 is sup; any other id gives inf.
        /// </summary>
        public vec3 GetCorner(Int32 cornerId) {
            switch (cornerId) {
                case 0: return new vec3(inf);
                case 1: return new vec3(inf.x, sup.y, inf.z);
                case 2: return new vec3(sup.x, sup.y, inf.z);
                case 3: return new vec3(sup.x, inf.y, inf.z);
                case 4: return new vec3(sup.x, inf.y, sup.z);
                case 5: return new vec3(inf.x, inf.y, sup.z);
                case 6: return new vec3(inf.x, sup.y, sup.z);
                case 7: return new vec3(sup);
                default: return new vec3(inf);
            }
        }
        /// <summary>
        /// Returns one of the four space diagonals, each running between opposite corners; ids
        /// outside 0 to 3 give zero.
        /// </summary>
        public vec3 GetDiagonal(Int32 diagonalId) {
            switch (diagonalId) {
                case 0: return new vec3(sup - inf);
                case 1: return new vec3(sup.x, inf.y, sup.z) - new vec3(inf.x, sup.y, inf.z);
                case 2: return new vec3(inf.x, inf.y, sup.z) - new vec3(sup.x, sup.y, inf.z);
                case 3: return new vec3(inf.x, sup.y, sup.z) - new vec3(sup.x, inf.y, inf.z);
                default: return new vec3(0.0f, 0.0f, 0.0f);
            }
        }
        /// <summary>
        /// Halves the box at the midpoint of one axis. left gets the lower half and right the upper
        /// half, and the other axes are unchanged. For example, x from 0 to 8 gives 0 to 4 and 4 to
        /// 8.
        /// </summary>
        public void Divide(ref AABB left, ref AABB right, AxisAlignedPlane plane) {
            // Picks the longest axis. Strict comparisons send ties to x before y before z, so a
            // cube is cut along x.
            if (plane == AxisAlignedPlane.AAP_MAX) {
                Single dist = sup.x - inf.x;
                AxisAlignedPlane tempPlane = AxisAlignedPlane.AAP_X;
                if (sup.y - inf.y > dist) {
                    dist = sup.y - inf.y;
                    tempPlane = AxisAlignedPlane.AAP_Y;
                }if (sup.z - inf.z > dist) {
                    tempPlane = AxisAlignedPlane.AAP_Z;
                }
                plane = tempPlane;
            }
            left = new AABB(this);
            right = new AABB(this);
            switch (plane) {
                case AxisAlignedPlane.AAP_X: left.sup.x = right.inf.x = inf.x + (sup.x - inf.x) * 0.5f; break;
                case AxisAlignedPlane.AAP_Y: left.sup.y = right.inf.y = inf.y + (sup.y - inf.y) * 0.5f; break;
                case AxisAlignedPlane.AAP_Z: left.sup.z = right.inf.z = inf.z + (sup.z - inf.z) * 0.5f; break;
            }
        }

        public enum AxisAlignedPlane { AAP_X, AAP_Y, AAP_Z, AAP_MAX };
    }

    /// <summary>
    /// A node either holds triangle ids and no children, or has exactly eight children and a zero
    /// count. A zero count with no child 0 is an empty leaf.
    /// </summary>
    private class OcTreeSector {
        /// <summary>
        /// The root takes every id. A child keeps the parent ids whose triangles pass the box test,
        /// so a triangle crossing a cut is stored in each child it touches.
        /// </summary>
        public OcTreeSector(OcTreeSector parent, AABB aabb, CCollision pCollision, Int32 maxCapacity) {
            m_AABB = aabb;
            m_pParent = parent;
            for (int i = 0; i < 8; i++) m_pSubtree[i] = null;
            if (parent == null) {
                m_NumTriangles = (Int32)pCollision.GetNumTriangles();
                m_pTriangles = new Int32[m_NumTriangles];
                for (Int32 i = 0; i < m_NumTriangles; i++)
                    m_pTriangles[i] = i;
            } else {
                m_NumTriangles = 0;
                // Sized by the parent's count as an upper bound; m_NumTriangles tells how many
                // entries are filled.
                m_pTriangles = new Int32[parent.m_NumTriangles];
                for (Int32 i = 0; i < parent.m_NumTriangles; i++) {
                    Triangle tri = pCollision.GetTriangle((UInt32)parent.m_pTriangles[i]);
                    if (CCollision.Intersect(m_AABB, pCollision.GetVertex(tri.index[0]), pCollision.GetVertex(tri.index[1]), pCollision.GetVertex(tri.index[2]))) {
                        m_pTriangles[m_NumTriangles] = parent.m_pTriangles[i];
                        m_NumTriangles++;
                    }
                }
            } if (m_NumTriangles >= maxCapacity && (parent == null || m_NumTriangles < parent.m_NumTriangles)) {
                AABB twinLeft = new AABB();
                AABB twinRight = new AABB();
                // Three rounds of halving along the current longest axis give eight boxes, and the
                // cuts need not be one per axis. A box of 8 × 1 × 1 is cut at x = 4, then at 2 and
                // 6, then at 1, 3, 5 and 7, leaving eight unit cubes in a row.
                m_AABB.Divide(ref twinLeft, ref twinRight, AABB.AxisAlignedPlane.AAP_MAX);
                AABB quadrupletsLeft = new AABB();
                AABB quadrupletsRight = new AABB();
                AABB quadrupletsLeft2 = new AABB();
                AABB quadrupletsRight2 = new AABB();
                twinLeft.Divide(ref quadrupletsLeft, ref quadrupletsRight, AABB.AxisAlignedPlane.AAP_MAX);
                twinRight.Divide(ref quadrupletsLeft2, ref quadrupletsRight2, AABB.AxisAlignedPlane.AAP_MAX);
                AABB octupletsLeft = new AABB();
                AABB octupletsRight = new AABB();
                AABB octupletsLeft2 = new AABB();
                AABB octupletsRight2 = new AABB();
                AABB octupletsLeft3 = new AABB();
                AABB octupletsRight3 = new AABB();
                AABB octupletsLeft4 = new AABB();
                AABB octupletsRight4 = new AABB();
                quadrupletsLeft.Divide(ref octupletsLeft, ref octupletsRight, AABB.AxisAlignedPlane.AAP_MAX);
                quadrupletsRight.Divide(ref octupletsLeft2, ref octupletsRight2, AABB.AxisAlignedPlane.AAP_MAX);
                quadrupletsLeft2.Divide(ref octupletsLeft3, ref octupletsRight3, AABB.AxisAlignedPlane.AAP_MAX);
                quadrupletsRight2.Divide(ref octupletsLeft4, ref octupletsRight4, AABB.AxisAlignedPlane.AAP_MAX);
                m_pSubtree[0] = new OcTreeSector(this, octupletsLeft, pCollision, maxCapacity);
                m_pSubtree[1] = new OcTreeSector(this, octupletsRight, pCollision, maxCapacity);
                m_pSubtree[2] = new OcTreeSector(this, octupletsLeft2, pCollision, maxCapacity);
                m_pSubtree[3] = new OcTreeSector(this, octupletsRight2, pCollision, maxCapacity);
                m_pSubtree[4] = new OcTreeSector(this, octupletsLeft3, pCollision, maxCapacity);
                m_pSubtree[5] = new OcTreeSector(this, octupletsRight3, pCollision, maxCapacity);
                m_pSubtree[6] = new OcTreeSector(this, octupletsLeft4, pCollision, maxCapacity);
                m_pSubtree[7] = new OcTreeSector(this, octupletsRight4, pCollision, maxCapacity);
                // The list is dropped once the children exist; a zero count now marks an interior
                // node.
                m_NumTriangles = 0;
                m_pTriangles = null;
                m_pTriangles = null;
            }
        }
        public virtual void Dispose() {
            if (m_pTriangles != null) m_pTriangles = null;
            for (int i = 0; i < 8; i++) if (m_pSubtree[i] != null) m_pSubtree[i] = null;
        }
        public int GetMemoryUsage() {
            Int32 ret = 0;
            return ret;
        }
        /// <summary>
        /// A leaf has depth 1, and an interior node has one more than its deepest child.
        /// </summary>
        public Int32 GetDepth() {
            Int32 ret = 0;
            // Only child 0 is checked because children are always created as a full set of eight.
            if (m_pSubtree[0] != null) {
                for (Int32 i = 0; i < 8; i++) {
                    Int32 subDepth = m_pSubtree[i].GetDepth();
                    ret = ret < subDepth ? subDepth : ret;
                }
            }
            return ret + 1;
        }
        public AABB GetAABB() { return m_AABB; }
        public Int32 GetNumTriangles() { return m_NumTriangles; }
        public Int32[] GetTriangles() { return m_pTriangles; }
        public OcTreeSector GetSubTree(Int32 i) { return m_pSubtree[i]; }

        private OcTreeSector m_pParent;
        private AABB m_AABB;
        private Int32 m_NumTriangles;
        private Int32[] m_pTriangles;
        private OcTreeSector[] m_pSubtree = new OcTreeSector[8];
    }

    /// <summary>
    /// For each Mesh in the subtree, adds its vertex count, one appearance per submesh, and index
    /// count / 3 triangles per submesh.
    /// </summary>
    private void CollectMeshInfo(ref Node node) {
        Mesh mesh = node as Mesh;
        if (mesh != null) {
            m_NumVertices += (UInt32)mesh.getVertexBuffer().getVertexCount();
            m_NumAppearances += (UInt32)mesh.getSubmeshCount();
            for (Int32 i = 0; i < mesh.getSubmeshCount(); i++) {
                m_NumTriangles += (UInt32)(mesh.getIndexBuffer(i).getIndexCount() / 3);
            }
        }
        Group group = node as Group;
        if (group != null) {
            for (Int32 i = 0, numChilds = group.getChildCount(); i < numChilds; i++) {
                Node child = group.getChild(i);
                this.CollectMeshInfo(ref child);
            }
        }
    }
    /// <summary>
    /// Visits nodes in the same order as CollectMeshInfo. The ref counters are the next free slot
    /// in each array and are shared across the recursion.
    /// </summary>
    private void BuildMesh(ref Node node, ref UInt32 vertex, ref UInt32 triangle, ref UInt32 appearance) {
        // Climbs to a World ancestor or, if there is none, to the topmost ancestor; all vertices
        // are expressed in that node's space.
        Node root = node;
        while (!(root is World || root.getParent() == null))
            root = root.getParent();

        Mesh mesh = node as Mesh;
        if (mesh != null) {
            Transform transformMatrix = SwerveHelper.NewTransform();
            Mat4x4 transform = new Mat4x4(1.0f);
            mesh.getTransformTo(root, transformMatrix);
            SwerveHelper.SetMatrix(ref transform, ref transformMatrix);
            VertexBuffer vertexBuffer = mesh.getVertexBuffer();

            // getPositions fills the position scale into element 0 and the x, y, z bias into
            // elements 1 to 3.
            Single[] floatArr = new Single[4];
            VertexArray vertexArray = vertexBuffer.getPositions(floatArr);
            Int32 numvertices = vertexArray.getVertexCount();
            // Positions are read as three 16-bit components per vertex.
            Int16[] shortArr = new Int16[numvertices * 3];
            vertexArray.get(0, numvertices, shortArr);
            for (Int32 i = 0; i < numvertices; i++) {
                // Each component is decoded as value × scale + bias. A stored 100 with scale 0.01
                // and x bias 1 gives x = 2.
                m_pVertices[vertex + i] = new vec3(
                    shortArr[i * 3 + 0] * floatArr[0] + floatArr[1],
                    shortArr[i * 3 + 1] * floatArr[0] + floatArr[2],
                    shortArr[i * 3 + 2] * floatArr[0] + floatArr[3]);
                m_pVertices[vertex + i] = transform.TransformFast(m_pVertices[vertex + i]);
            }
            shortArr = null;
            for (Int32 i = 0; i < mesh.getSubmeshCount(); i++) {
                m_pAppearances[appearance + i] = mesh.getAppearance(i);
                IndexBuffer indexBuffer = mesh.getIndexBuffer(i);
                Int32[] indices = new Int32[indexBuffer.getIndexCount()];
                indexBuffer.getIndices(indices);
                Int32 numTriangles = indexBuffer.getIndexCount() / 3;
                for (Int32 j = 0; j < numTriangles; j++) {
                    // tri is a copy that shares the stored index array, so the index writes reach
                    // m_pTriangles; appearance has to go through the array.
                    Triangle tri = m_pTriangles[triangle];
                    m_pTriangles[triangle].appearance = appearance + (UInt32)i;
                    // Local indices are shifted by this mesh's first vertex slot so they point
                    // into the global array.
                    tri.index[0] = vertex + (UInt32)indices[j * 3 + 0];
                    tri.index[1] = vertex + (UInt32)indices[j * 3 + 1];
                    tri.index[2] = vertex + (UInt32)indices[j * 3 + 2];
                    // The slot is not advanced here, so the next triple overwrites it.
                    if (tri.index[0] == tri.index[1] || tri.index[0] == tri.index[2] || tri.index[1] == tri.index[2]) continue;
                    m_pTU[triangle] = m_pVertices[tri.index[1]] - m_pVertices[tri.index[0]];
                    m_pTV[triangle] = m_pVertices[tri.index[2]] - m_pVertices[tri.index[0]];
                    m_pTN[triangle] = m_pTU[triangle].Cross(m_pTV[triangle]).Norm();
                    m_pUVDot[triangle].x = m_pTU[triangle].Dot(m_pTU[triangle]);
                    m_pUVDot[triangle].y = m_pTU[triangle].Dot(m_pTV[triangle]);
                    m_pUVDot[triangle].z = m_pTV[triangle].Dot(m_pTV[triangle]);
                    // w is the negative Gram determinant of tu and tv and the divisor in the
                    // barycentric solves; it is zero only for parallel edges. For tu (1, 0, 0) and
                    // tv (0, 1, 0) the entry is (1, 0, 1, -1).
                    m_pUVDot[triangle].w = m_pUVDot[triangle].y * m_pUVDot[triangle].y - m_pUVDot[triangle].x * m_pUVDot[triangle].z;
                    // Only a non-zero normal keeps the slot; otherwise the next triple reuses it.
                    if (m_pTN[triangle].x != 0.0f || m_pTN[triangle].y != 0.0f || m_pTN[triangle].z != 0.0f)
                        triangle++;
                }
                indices = null;
            }
            // The bases advance past the whole mesh even when triangles were dropped, which keeps
            // the slots aligned with CollectMeshInfo's counts.
            vertex += (UInt32)numvertices;
            appearance += (UInt32)mesh.getSubmeshCount();
        }
        
        Group group = node as Group;
        if (group != null) {
            for (Int32 i = 0, numChilds = group.getChildCount(); i < numChilds; i++) {
                Node child = group.getChild(i);
                this.BuildMesh(ref child, ref vertex, ref triangle, ref appearance);
            }
        }
    }
    /// <summary>
    /// A depth-first search that stops at the first triangle the line hits.
    /// </summary>
    private bool IntersectAnyOcTree(OcTreeSector pOcTreeSector, Line line, ref vec3 hit, ref vec3 normal, ref Triangle surface) {
        const Single epsilon = 0.00000001f;
        // Sectors the segment does not reach are skipped whole.
        if (!Intersect(line, pOcTreeSector.GetAABB(), ref hit)) {
            return false;
        }
        Int32 numTriangles = pOcTreeSector.GetNumTriangles();
        // An interior node is searched through its children; an empty leaf has no child 0 and
        // returns false.
        if (numTriangles == 0) {
            if (pOcTreeSector.GetSubTree(0) == null) {
                return false;
            }
            for (UInt32 i = 0; i < 8; i++) {
                if (this.IntersectAnyOcTree(pOcTreeSector.GetSubTree((Int32)i), line, ref hit, ref normal, ref surface))
                    return true;
            }
            return false;
        }
        // dir is not normalized, so tt is measured in begin-to-end lengths, with tt 1 at end.
        vec3 dir = line.end - line.begin;
        vec3 w = new vec3();
        vec3 i2 = new vec3();
        Int32[] triangles = pOcTreeSector.GetTriangles();
        for (UInt32 i = 0; i < numTriangles; i++) {
            Int32 triangleId = triangles[i];
            Triangle tri = m_pTriangles[triangleId];
            vec3 tu = m_pTU[triangleId];
            vec3 tv = m_pTV[triangleId];
            vec3 tn = m_pTN[triangleId];
            vec3 vertex0 = m_pVertices[tri.index[0]];
            vec4 uvDot = m_pUVDot[triangleId];
            Single d;
            // A direction with positive dot against the normal meets the back face and is ignored.
            if (tn.Dot(dir) <= 0.0f) {
                w = line.begin - vertex0;
                // t / d locates where the line meets the plane. For normal (0, 0, 1), v0 at the
                // origin, begin (0, 0, 2) and end (0, 0, 0), t is -2 and d is -2, so tt is 1 and
                // the hit is the origin.
                Single t = -tn.Dot(w);
                d = tn.Dot(dir);
                // A near-zero d means the line runs parallel to the plane, so it is rejected
                // before the division.
                if (MathLib.Abs(d) >= epsilon) {
                    Single tt = t / d;
                    // Hits behind begin are rejected; hits past end are accepted.
                    if (tt >= 0.0f) {
                        hit = line.begin + dir * tt;
                        i2 = hit - vertex0;
                        Single uu = i2.Dot(tu);
                        Single uv = i2.Dot(tv);
                        // u and v2 solve hit - v0 = u·tu + v2·tv. For tu (1, 0, 0), tv (0, 1, 0)
                        // and hit (0.25, 0.5, 0), uu is 0.25 and uv is 0.5, so u is 0.25 and v2 is
                        // 0.5, which lies inside.
                        Single u = (uvDot.y * uv - uvDot.z * uu) / uvDot.w;
                        if (u >= 0.0f && u <= 1.0f) {
                            Single v2 = (uvDot.y * uu - uvDot.x * uv) / uvDot.w;
                            if (v2 >= 0.0f && u + v2 <= 1.0f) {
                                normal = tn;
                                surface = tri;
                                return true;
                            }
                        }
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Uses the same tests as IntersectAnyOcTree but visits every overlapping leaf; a hit replaces
    /// the best only when it is closer to line.begin.
    /// </summary>
    private void IntersectNearestOcTree(OcTreeSector pOcTreeSector, Line line, ref vec3 nearestHit, ref vec3 nearestNormal, ref Int32 numHits, ref Triangle surface) {
        const Single epsilon = 0.00000001f;
        vec3 hit = new vec3();
        if (!Intersect(line, pOcTreeSector.GetAABB(), ref hit))
            return;
        Int32 numTriangles = pOcTreeSector.GetNumTriangles();
        if (numTriangles == 0) {
            if (pOcTreeSector.GetSubTree(0) == null)
                return;
            for (UInt32 i = 0; i < 8; i++)
                this.IntersectNearestOcTree(pOcTreeSector.GetSubTree((Int32)i), line, ref nearestHit, ref nearestNormal, ref numHits, ref surface);
            return;
        }
        vec3 dir = line.end - line.begin;
        vec3 w, i2;
        Int32[] triangles = pOcTreeSector.GetTriangles();
        for (UInt32 i = 0; i < numTriangles; i++) {
            Int32 triangleId = triangles[i];
            Triangle tri = m_pTriangles[triangleId];
            vec3 tu = m_pTU[triangleId];
            vec3 tv = m_pTV[triangleId];
            vec3 tn = m_pTN[triangleId];
            vec3 vertex0 = m_pVertices[tri.index[0]];
            vec4 uvDot = m_pUVDot[triangleId];
            Single d = tn.Dot(dir);
            Single t, tt, uu, uv, u, v2;
            if (d <= 0.0f) {
                w = line.begin - vertex0;
                t = -tn.Dot(w);
                if (MathLib.Abs(d) >= epsilon) {
                    tt = t / d;
                    if (tt >= 0.0f) {
                        hit = line.begin + dir * tt;
                        i2 = hit - vertex0;
                        uu = i2.Dot(tu);
                        uv = i2.Dot(tv);
                        u = (uvDot.y * uv - uvDot.z * uu) / uvDot.w;
                        if (u >= 0.0f && u <= 1.0f) {
                            v2 = (uvDot.y * uu - uvDot.x * uv) / uvDot.w;
                            if (v2 >= 0.0f && u + v2 <= 1.0f) {
                                // An equally near hit does not replace the best, so the first one
                                // found is kept.
                                if (numHits > 0)
                                    if ((nearestHit - line.begin).Len() <= (hit - line.begin).Len())
                                        continue;
                                numHits++;
                                nearestHit = hit;
                                nearestNormal = tn;
                                surface = tri;
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Every accepted hit goes to the handler with the triangle's unit normal and id.
    /// </summary>
    private void IntersectAllOcTree(OcTreeSector pOcTreeSector, Line line, CIntersectionHandler pHandler) {
        const Single epsilon = 0.00000001f;
        vec3 hit = new vec3();
        if (!Intersect(line, pOcTreeSector.GetAABB(), ref hit))
            return;
        Int32 numTriangles = pOcTreeSector.GetNumTriangles();
        if (numTriangles == 0) {
            if (pOcTreeSector.GetSubTree(0) == null)
                return;
            for (UInt32 i = 0; i < 8; i++)
                this.IntersectAllOcTree(pOcTreeSector.GetSubTree((Int32)i), line, pHandler);
            return;
        }
        vec3 dir = line.end - line.begin;
        vec3 w, i2;
        Int32[] triangles = pOcTreeSector.GetTriangles();
        for (UInt32 i = 0; i < numTriangles; i++) {
            Int32 triangleId = triangles[i];
            Triangle tri = m_pTriangles[triangleId];
            vec3 tu = m_pTU[triangleId];
            vec3 tv = m_pTV[triangleId];
            vec3 tn = m_pTN[triangleId];
            vec3 vertex0 = m_pVertices[tri.index[0]];
            vec4 uvDot = m_pUVDot[triangleId];
            Single d = tn.Dot(dir);
            Single t, tt, uu, uv, u, v;
            if (d <= 0.0f) {
                w = line.begin - vertex0;
                t = -tn.Dot(w);
                if (MathLib.Abs(d) >= epsilon) {
                    tt = t / d;
                    if (tt >= 0.0f) {
                        hit = line.begin + dir * tt;
                        i2 = hit - vertex0;
                        uu = i2.Dot(tu);
                        uv = i2.Dot(tv);
                        u = (uvDot.y * uv - uvDot.z * uu) / uvDot.w;
                        if (u >= 0.0f && u <= 1.0f) {
                            v = (uvDot.y * uu - uvDot.x * uv) / uvDot.w;
                            if (v >= 0.0f && u + v <= 1.0f) {
                                pHandler.OnIntersection(ref line, ref hit, ref tn, triangleId);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Descends into sectors the sphere reaches and tests each leaf triangle against it.
    /// </summary>
    private void IntersectAllOcTree(OcTreeSector pOcTreeSector, Sphere sphere, CIntersectionHandler pHandler) {
        if (Intersect(sphere, pOcTreeSector.GetAABB())) {
            Int32 numTriangles = pOcTreeSector.GetNumTriangles();
            if (numTriangles == 0) {
                if (pOcTreeSector.GetSubTree(0) == null)
                    return;
                for (UInt32 i = 0; i < 8; i++)
                    this.IntersectAllOcTree(pOcTreeSector.GetSubTree((Int32)i), sphere, pHandler);
                return;
            }
            Int32[] triangles = pOcTreeSector.GetTriangles();
            for (UInt32 i = 0; i < numTriangles; i++)
                this.IntersectTriangle(ref sphere, triangles[i], pHandler);
        }
    }
    /// <summary>
    /// The triangle is reported when a vertex lies inside the sphere or its squared distance is
    /// below radius squared. GetDistance supplies the contact point.
    /// </summary>
    private void IntersectTriangle(ref Sphere sphere, Int32 triangleId, CIntersectionHandler pHandler) {
        Triangle tri = m_pTriangles[triangleId];
        vec3 tn = m_pTN[triangleId];
        vec3 v0 = m_pVertices[tri.index[0]];
        vec3 v1 = m_pVertices[tri.index[1]];
        vec3 v2 = m_pVertices[tri.index[2]];
        vec4 uvDot = m_pUVDot[triangleId];

        vec3 hit = new vec3();
        Single distance = 0.0f;
        // Vertices are tried first, in the order v2, v1, v0, before the full distance computation.
        vec3 posdt = v2 - sphere.center;
        Single lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            GetDistance(ref sphere, ref tn, ref v0, ref v1, ref v2, ref hit, ref distance);
            pHandler.OnIntersection(ref sphere, ref hit, ref tn, triangleId);
            return;
        }
        posdt = v1 - sphere.center;
        lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            GetDistance(ref sphere, ref tn, ref v0, ref v1, ref v2, ref hit, ref distance);
            pHandler.OnIntersection(ref sphere, ref hit, ref tn, triangleId);
            return;
        }
        posdt = v0 - sphere.center;
        lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            GetDistance(ref sphere, ref tn, ref v0, ref v1, ref v2, ref hit, ref distance);
            pHandler.OnIntersection(ref sphere, ref hit, ref tn, triangleId);
            return;
        }
            
        // Q3DistancePointToTriangle
        vec3 diff;
        Single a, b, c, d, e, f, det, s, t, sqrDistance;
        // The triangle is written as v0 + s·tu + t·tv with s, t ≥ 0 and s + t ≤ 1. The squared
        // distance is b·s² + 2c·s·t + d·t² + 2e·s + 2f·t + a, with b, c and d taken from m_pUVDot.
        diff = v0 - sphere.center;
        a = diff.Dot(diff);
        b = uvDot.x;
        c = uvDot.y;
        d = uvDot.z;
        e = diff.Dot(m_pTU[triangleId]);
        f = diff.Dot(m_pTV[triangleId]);
        // s and t are the unconstrained minimum scaled by det. Their signs and s + t against det
        // pick the region, and so whether the nearest point is a vertex, an edge point or an
        // interior point.
        det = MathLib.Abs(b * d - c * c);
        s = c * f - d * e;
        t = c * e - b * f;
        if (s + t <= det) {
            if (s < 0.0f) {
                if (t < 0.0f) {  // region 4
                    if (e < 0.0f) {
                        // min on edge domain D = 1
                        if (-e >= b) {
                            // The nearest point is clamped to v1 (s = 1, t = 0), which gives b +
                            // 2e + a.
                            sqrDistance = b + 2.0f * e + a;
                        } else {
                            t = -e / b;
                            sqrDistance = e * t + a;
                        }
                    } else {
                        // min on edge domain R = 0
                        if (f >= 0.0f) {
                            sqrDistance = a;
                        } else if (-f >= d) {
                            sqrDistance = d + 2.0f * f + a;
                        } else {
                            s = -f / d;
                            sqrDistance = f * s + a;
                        }
                    }
                } else {  // region 3
                    // min on edge domain R = 0
                    if (f >= 0.0f) {
                        sqrDistance = a;
                    } else if (-f >= d) {
                        sqrDistance = d + 2.0f * f + a;
                    } else {
                        s = -f / d;
                        sqrDistance = f * s + a;
                    }
                }
            } else if (t < 0.0f) {  // region 5
                // min on edge domain D = 1
                if (e >= 0.0f) {
                    sqrDistance = a;
                } else if (-e >= b) {
                    sqrDistance = b + 2.0f * e + a;
                } else {
                    t = -e / b;
                    sqrDistance = e * t + a;
                }
            } else {  // region 0
                // minimum at interior point of triangle
                if (det == 0.0f) {
                    sqrDistance = 3.4e+38f;
                } else {
                    Single invDet = 1.0f / det;
                    s *= invDet;
                    t *= invDet;
                    // For v0 (0, 0, 0), v1 (1, 0, 0), v2 (0, 1, 0) and center (0.25, 0.25, 1): a
                    // 1.125, b 1, c 0, d 1, e -0.25, f -0.25, det 1, and s = t = 0.25, so the
                    // result is 1.
                    sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                }
            }
        } else {
            Single ft1, ft2, ft3, ft4;
            // ft3 / ft4 gives the minimum along the s + t = 1 edge; when that edge's values fall
            // the other way, the tv edge (s = 0) is used instead.
            if (s < 0.0f) {  // region 2
                ft1 = c + e;
                ft2 = d + f;
                if (ft2 > ft1) {
                    ft3 = ft2 - ft1;
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = b + 2.0f * e + a;
                    } else {
                        s = ft3 / ft4;
                        t = 1.0f - s;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                } else {
                    if (ft2 <= 0.0f) {
                        sqrDistance = d + 2.0f * f + a;
                    } else if (f >= 0.0f) {
                        sqrDistance = a;
                    } else {
                        t = -f / d;
                        sqrDistance = f * t + a;
                    }
                }
            } else if (t < 0.0f) {  // region 6
                ft1 = c + f;
                ft2 = b + e;
                if (ft2 > ft1) {
                    ft3 = ft2 - ft1;
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = d + 2.0f * f + a;
                    } else {
                        t = ft3 / ft4;
                        s = 1.0f - t;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                } else {
                    if (ft2 <= 0.0f) {
                        sqrDistance = b + 2.0f * e + a;
                    } else if (e >= 0.0f) {
                        sqrDistance = a;
                    } else {
                        s = -e / b;
                        sqrDistance = e * s + a;
                    }
                }
            } else {  // region 1
                // The minimum lies on the s + t = 1 edge at s = ft3 / ft4, clamped to v2 when ft3
                // ≤ 0 and to v1 when ft3 ≥ ft4.
                ft3 = d + f - c - e;
                if (ft3 <= 0.0f) {
                    sqrDistance = d + 2.0f * f + a;
                } else {
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = b + 2.0f * e + a;
                    } else {
                        s = ft3 / ft4;
                        t = 1.0f - s;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                }
            }
        }
        // The comparison is strict: in the example above a radius of 1 misses and any larger
        // radius hits.
        if (MathLib.Abs(sqrDistance) < sphere.radius * sphere.radius) {
            GetDistance(ref sphere, ref tn, ref v0, ref v1, ref v2, ref hit, ref distance);
            pHandler.OnIntersection(ref sphere, ref hit, ref tn, triangleId);
        }
    }
    /// <summary>
    /// Sectors are pruned with the ellipsoid's world box, and each leaf triangle is tested in unit
    /// space.
    /// </summary>
    private void IntersectAllOcTree(OcTreeSector pOcTreeSector, AABB aabb, Mat4x4 transform, Mat4x4 inverse, CIntersectionHandler pHandler) {
        if (Intersect(aabb, pOcTreeSector.GetAABB())) {
            Int32 numTriangles = pOcTreeSector.GetNumTriangles();
            if (numTriangles == 0) {
                if (pOcTreeSector.GetSubTree(0) == null)
                    return;
                for (UInt32 i = 0; i < 8; i++)
                    this.IntersectAllOcTree(pOcTreeSector.GetSubTree((Int32)i), aabb, transform, inverse, pHandler);
                return;
            }
            Int32[] triangles = pOcTreeSector.GetTriangles();
            for (UInt32 i = 0; i < numTriangles; i++)
                this.IntersectTriangle(ref transform, ref inverse, triangles[i], pHandler);
        }
    }
    /// <summary>
    /// The vertices are mapped through inverse so the ellipsoid becomes the unit sphere, and the
    /// contact is mapped back with transform. The normal passed on is the stored world normal.
    /// </summary>
    private void IntersectTriangle(ref Mat4x4 transform, ref Mat4x4 inverse, Int32 triangleId, CIntersectionHandler pHandler) {
        Triangle tri = m_pTriangles[triangleId];
        vec3 tn = m_pTN[triangleId];
        vec3 v0 = m_pVertices[tri.index[0]];
        vec3 v1 = m_pVertices[tri.index[1]];
        vec3 v2 = m_pVertices[tri.index[2]];

        Sphere sphere = new Sphere(new vec3(0.0f, 0.0f, 0.0f), 1.0f);
        vec3 vertex1 = inverse.TransformFast(v0);
        vec3 vertex2 = inverse.TransformFast(v1);
        vec3 vertex3 = inverse.TransformFast(v2);
        vec3 hit = new vec3();
        Single distance = 0.0f;
        if (Intersect(sphere, vertex1, vertex2, vertex3, ref hit, ref distance)) {
            hit = transform.TransformFast(hit);
            pHandler.OnIntersection(ref transform, ref hit, ref tn, triangleId);
        }
    }
    /// <summary>
    /// Same traversal as the ellipsoid IntersectAllOcTree, but every leaf triangle also lands in
    /// m_Cache.
    /// </summary>
    private void CalculatePenetrationOcTree(OcTreeSector pOcTreeSector, ref AABB aabb, ref Mat4x4 transform, ref Mat4x4 inverse) {
        if (Intersect(aabb, pOcTreeSector.GetAABB())) {
            Int32 numTriangles = pOcTreeSector.GetNumTriangles();
            if (numTriangles == 0) {
                if (pOcTreeSector.GetSubTree(0) == null)
                    return;
                for (UInt32 i = 0; i < 8; i++)
                    this.CalculatePenetrationOcTree(pOcTreeSector.GetSubTree((Int32)i), ref aabb, ref transform, ref inverse);
                return;
            }
            Int32[] triangles = pOcTreeSector.GetTriangles();
            for (UInt32 i = 0; i < numTriangles; i++)
                this.CalculatePenetrationTriangle(ref transform, ref inverse, triangles[i]);
        }
    }
    /// <summary>
    /// The lock stops the triangle pass from appending to m_Cache while it is read by index.
    /// </summary>
    private void CalculatePenetrationCache(ref Mat4x4 transform, ref Mat4x4 inverse) {
        UInt32 numTriangles = (UInt32)m_Cache.Size();
        m_CacheLock = true;
        for (UInt32 i = 0; i < numTriangles; i++)
            this.CalculatePenetrationTriangle(ref transform, ref inverse, (Int32)m_Cache[i]);
        m_CacheLock = false;
    }
    /// <summary>
    /// Adds a contact for one triangle or updates an existing one. transform and inverse must
    /// belong to m_Penetrator.
    /// </summary>
    private void CalculatePenetrationTriangle(ref Mat4x4 transform, ref Mat4x4 inverse, Int32 triangleId) {
        // A repeated id is skipped, which includes the second visit of a triangle stored in
        // several leaves.
        for (int i = 0; i < m_PenetrationList.Size(); i++) {
            if (m_PenetrationList[i].triangleId == triangleId)
                return;
        }
        // The id is recorded before the filter and the hit test, so the cache keeps candidates
        // that miss now but may be hit after a small move.
        if (!m_CacheLock)
            m_Cache.AddElement((UInt32)triangleId);
        Triangle tri = m_pTriangles[triangleId];
        vec3 tn = m_pTN[triangleId];
        // With the z filter, a normal of (0, 0.8, 0.6) gives 0.6 and is ignored, while (0, 0.6,
        // 0.8) gives 0.8 and is kept.
        if (m_NormFilter.x != 0.0f || m_NormFilter.y != 0.0f || m_NormFilter.z != 0.0f) {
            if (MathLib.Abs(m_NormFilter.Dot(tn)) < 0.707f)
                return;
        }
        vec3 v0 = m_pVertices[tri.index[0]];
        vec3 v1 = m_pVertices[tri.index[1]];
        vec3 v2 = m_pVertices[tri.index[2]];

        // Q3IntersectTriangleWithEllipsoid
        Sphere sphere = new Sphere(new vec3(0.0f, 0.0f, 0.0f), 1.0f);
        // In unit space the ellipsoid is the sphere of radius 1 at the origin, so the generic
        // sphere-triangle test applies.
        vec3 vertex1 = inverse.TransformFast(v0);
        vec3 vertex2 = inverse.TransformFast(v1);
        vec3 vertex3 = inverse.TransformFast(v2);
        vec3 hit = new vec3();
        Single distance = 0.0f;
        if (Intersect(sphere, vertex1, vertex2, vertex3, ref hit, ref distance)) {
            hit = transform.TransformFast(hit);
            vec3 pen;
            int i;
            // A triangle parallel to one already listed replaces that entry rather than adding a
            // second push in the same direction.
            for (i = 0; i < m_PenetrationList.Size(); i++) {
                pen = new vec3();
                pen = m_pTN[m_PenetrationList[i].triangleId].Cross(tn);
                if (pen.Len() == 0.0f) {
                    vec3 dt = (m_Penetrator.translate - hit);
                    vec3 n = dt.Norm();
                    pen = n.Cross(tn);
                    // When the hit lies straight along the normal from the center, the new hit
                    // replaces the entry.
                    if (pen.SqrLen() == 0.0f) {
                        m_PenetrationList[i].triangleId = triangleId;
                        m_PenetrationList[i].distance = (hit - m_Penetrator.translate).Len();
                        m_PenetrationList[i].hit = hit;

                        // The offset goes through inverse.RotateFast, is normalized, and comes
                        // back through transform.RotateFast; its length becomes radius, which
                        // GetPenetration compares with distance.
                        vec3 p = hit - m_Penetrator.translate;
                        p = inverse.RotateFast(p);
                        p = p.Norm();
                        p = transform.RotateFast(p);

                        m_PenetrationList[i].radius = p.Len();
                        return;
                    }
                    // Otherwise the entry takes the foot point on this triangle's plane. d is the
                    // plane constant from v0, distance is the center's absolute distance to the
                    // plane, and hit lies that far from the center against the normal.
                    vec3 normal = tn;
                    vec3 vertex = m_pVertices[m_pTriangles[triangleId].index[0]];
                    Single d = -normal.x * vertex.x - normal.y * vertex.y - normal.z * vertex.z;

                    m_PenetrationList[i].triangleId = triangleId;
                    m_PenetrationList[i].distance = MathLib.Abs(normal.x * m_Penetrator.translate.x + normal.y * m_Penetrator.translate.y + normal.z * m_Penetrator.translate.z + d);
                    vec3 nd = normal * -m_PenetrationList[i].distance;
                    m_PenetrationList[i].hit = m_Penetrator.translate + nd;

                    vec3 p1 = m_PenetrationList[i].hit - m_Penetrator.translate;
                    p1 = inverse.RotateFast(p1);
                    p1 = p1.Norm();
                    p1 = transform.RotateFast(p1);

                    m_PenetrationList[i].radius = p1.Len();
                    return;
                }
            }
            // No listed contact is parallel, so a new entry is added.
            vec3 p2 = hit - m_Penetrator.translate;
            p2 = inverse.RotateFast(p2);
            p2 = p2.Norm();
            p2 = transform.RotateFast(p2);

            Penetration pen1 = new Penetration();
            pen1.triangleId = triangleId;
            pen1.distance = (hit - m_Penetrator.translate).Len();
            pen1.radius = p2.Len();
            pen1.hit = hit;
            m_PenetrationList.AddElement(pen1);
        }
    }
    /// <summary>
    /// One contact: the triangle, the contact point, its distance from the center and radius;
    /// GetPenetration pushes by radius minus distance.
    /// </summary>
    class Penetration {
        public int triangleId;
        public Single distance;
        public Single radius;
        public vec3 hit = new vec3();
        public Penetration() { }
    }
    /// <summary>
    /// Bit flags that record which faces of a box a point lies beyond; zero means inside or on the
    /// box.
    /// </summary>
    class Outcode {
        public enum Clipping { CLIP_RIGHT = 1, CLIP_LEFT = 2, CLIP_TOP = 4, CLIP_BOTTOM = 8, CLIP_FRONT = 16, CLIP_BACK = 32 }
        /// <summary>
        /// x sets 1 or 2, y sets 4 or 8, and z sets 32 above sup or 16 below inf, matching
        /// Clipping; at most one bit is set per axis.
        /// </summary>
        public static UInt32 Calculate(AABB aabb, vec3 pnt) {
            UInt32 outcode = 0;
            if (pnt.x > aabb.sup.x) outcode |= 1;
            else if (pnt.x < aabb.inf.x) outcode |= 2;
            if (pnt.y > aabb.sup.y) outcode |= 4;
            else if (pnt.y < aabb.inf.y) outcode |= 8;
            if (pnt.z > aabb.sup.z) outcode |= 32;
            else if (pnt.z < aabb.inf.z) outcode |= 16;
            return outcode;
        }
    }
    public static void FINDMINMAX(Single x0, Single x1, Single x2, out Single min, out Single max) {
        min = max = x0;
        if (x1 < min) {
            min = x1;
        }
        if (x1 > max) {
            max = x1;
        }
        if (x2 < min) {
            min = x2;
        }
        if (x2 > max) {
            max = x2;
        }
    }
    /// <summary>
    /// Each AXISTEST projects the box-centered triangle onto one edge crossed with one box axis and
    /// compares the result with the box's projected half-extent rad. Two vertices suffice because
    /// that edge's ends project equally. A result of 0 means the axis separates the two; -1 means
    /// they overlap on it.
    /// </summary>
    public static Int32 AXISTEST_X01(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, out Single p0, Single p1, out Single p2) {
        p0 = a * w0.y - b * w0.z;
        p2 = a * w2.y - b * w2.z;
        if (p0 < p2) {
            min = p0;
            max = p2;
        } else {
            min = p2;
            max = p0;
        }
        rad = fa * boxhalfsize.y + fb * boxhalfsize.z;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    public static Int32 AXISTEST_X2(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, out Single p0, out Single p1, Single p2) {
        p0 = a * w0.y - b * w0.z;
        p1 = a * w1.y - b * w1.z;
        if (p0 < p1) {
            min = p0;
            max = p1;
        } else {
            min = p1;
            max = p0;
        }
        rad = fa * boxhalfsize.y + fb * boxhalfsize.z;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    public static Int32 AXISTEST_Y02(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, out Single p0, Single p1, out Single p2) {
        p0 = -a * w0.x + b * w0.z;
        p2 = -a * w2.x + b * w2.z;
        if (p0 < p2) {
            min = p0;
            max = p2;
        } else {
            min = p2;
            max = p0;
        }
        rad = fa * boxhalfsize.x + fb * boxhalfsize.z;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    public static Int32 AXISTEST_Y1(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, out Single p0, out Single p1, Single p2) {
        p0 = -a * w0.x + b * w0.z;
        p1 = -a * w1.x + b * w1.z;
        if (p0 < p1) {
            min = p0;
            max = p1;
        } else {
            min = p1;
            max = p0;
        }
        rad = fa * boxhalfsize.x + fb * boxhalfsize.z;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    public static Int32 AXISTEST_Z12(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, Single p0, out Single p1, out Single p2) {
        p1 = a * w1.x - b * w1.y;
        p2 = a * w2.x - b * w2.y;
        if (p2 < p1) {
            min = p2;
            max = p1;
        } else {
            min = p1;
            max = p2;
        }
        rad = fa * boxhalfsize.x + fb * boxhalfsize.y;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    public static Int32 AXISTEST_Z0(Single a, Single b, Single fa, Single fb, vec3 w0, vec3 w1, vec3 w2, out Single min, out Single max, out Single rad, vec3 boxhalfsize, out Single p0, out Single p1, Single p2) {
        p0 = a * w0.x - b * w0.y;
        p1 = a * w1.x - b * w1.y;
        if (p0 < p1) {
            min = p0;
            max = p1;
        } else {
            min = p1;
            max = p0;
        }
        rad = fa * boxhalfsize.x + fb * boxhalfsize.y;
        if (min > rad || max < -rad)
            return 0;
        return -1;
    }
    /// <summary>
    /// An even-odd crossing test on the projection that drops the normal's largest component: a ray
    /// from pt flips inside at each edge it crosses.
    /// </summary>
    private static Boolean IsPointWithinTriangle(ref vec3 pt, ref vec3 normal, ref vec3 v0, ref vec3 v1, ref vec3 v2) {
        Boolean inside = false;
        Int32 axis;
        Single t1, t2, t3;
        t1 = MathLib.Abs(normal.x);
        t2 = MathLib.Abs(normal.y);
        t3 = MathLib.Abs(normal.z);
        // The largest |z| projects onto x and y, the largest |y| onto x and z, and otherwise onto
        // z and y, so the projected triangle does not collapse.
        axis = t3 > t2 ? t3 > t1 ? ZDIM : XDIM : t2 > t1 ? YDIM : XDIM;
        vec3[] vertices = new vec3[]{ v0, v1, v2 };
        Int32 i1, i2;
        switch (axis) {
            case YDIM:
                // i2 trails i1, so the loop visits the edges (v0, v2), (v1, v0) and (v2, v1).
                for (i1 = 0, i2 = 2; i1 < 3; i2 = i1++) {
                    // The half-open range counts a vertex on the ray line for only one edge and
                    // ensures the edge ends differ, so the division below never divides by zero.
                    if ((vertices[i1].z <= pt.z && pt.z < vertices[i2].z) || (vertices[i2].z <= pt.z && pt.z < vertices[i1].z)) {
                        // The edge counts when the ray from pt toward increasing coordinate
                        // crosses it.
                        if (pt.x < (vertices[i2].x - vertices[i1].x) * (pt.z - vertices[i1].z) / (vertices[i2].z - vertices[i1].z) + vertices[i1].x) {
                            inside = !inside;
                        }
                    }
                }
                break;
            case ZDIM:
                for (i1 = 0, i2 = 2; i1 < 3; i2 = i1++) {
                    if ((vertices[i1].y <= pt.y && pt.y < vertices[i2].y) || (vertices[i2].y <= pt.y && pt.y < vertices[i1].y)) {
                        if (pt.x < (vertices[i2].x - vertices[i1].x) * (pt.y - vertices[i1].y) / (vertices[i2].y - vertices[i1].y) + vertices[i1].x) {
                            inside = !inside;
                        }
                    }
                }
                break;
            case XDIM:
                for (i1 = 0, i2 = 2; i1 < 3; i2 = i1++) {
                    if ((vertices[i1].y <= pt.y && pt.y < vertices[i2].y) || (vertices[i2].y <= pt.y && pt.y < vertices[i1].y)) {
                        if (pt.z < (vertices[i2].z - vertices[i1].z) * (pt.y - vertices[i1].y) / (vertices[i2].y - vertices[i1].y) + vertices[i1].z) {
                            inside = !inside;
                        }
                    }
                }
                break;
        }
        return inside;
    }
    /// <summary>
    /// The projection (point - start)·direction is clamped to the segment, and a zero-length
    /// segment returns start. For start (0, 0, 0), end (2, 0, 0) and point (1, 5, 0), the
    /// projection is 2 against 4, which gives (1, 0, 0).
    /// </summary>
    private static void GetNearestPointOnLine(ref vec3 result, ref vec3 point, ref vec3 start, ref vec3 end) {
        Single nearestVertexPror;
        vec3 direction = end - start;
        nearestVertexPror = point.Dot(direction) - start.Dot(direction);
        if (nearestVertexPror <= 0.0f) {
            result = start;
            return;
        }
        Single nprojU1 = direction.Dot(direction);
        if (nearestVertexPror < nprojU1) {
            nearestVertexPror /= nprojU1;
            result = direction * nearestVertexPror + start;
            return;
        }
        result = end;
    }
    /// <summary>
    /// normal must be unit length. The contact is the projected center when that point lies inside
    /// the triangle; otherwise it is the nearest edge point.
    /// </summary>
    private static void GetDistance(ref Sphere sphere, ref vec3 normal, ref vec3 v0, ref vec3 v1, ref vec3 v2, ref vec3 collPoint, ref Single distance) {
        vec3 center = sphere.center;
        // pDist is the signed distance along normal, so normal × pDist + center lies on the plane.
        Single pDist = v0.Dot(normal) - center.Dot(normal);
        vec3 newCenter = normal * pDist + center;
        if (IsPointWithinTriangle(ref newCenter, ref normal, ref v0, ref v1, ref v2)) {
            distance = MathLib.Abs(pDist);
            collPoint = newCenter;
        } else {
            Single distance1;
            vec3 result = new vec3();
            vec3 diff = new vec3();

            // Edge points are found for the projected center but measured from the real center.
            // The squared distances differ by the same pDist² for every edge, so the nearest edge
            // is the same either way.
            GetNearestPointOnLine(ref result, ref newCenter, ref v0, ref v1);
            diff = center - result;
            distance = diff.Len();
            collPoint = result;
            GetNearestPointOnLine(ref result, ref newCenter, ref v1, ref v2);
            diff = center - result;
            distance1 = diff.Len();
            if (distance > distance1) {
                distance = distance1;
                collPoint = result;
            }
            GetNearestPointOnLine(ref result, ref newCenter, ref v0, ref v2);
            diff = center - result;
            distance1 = diff.Len();
            if (distance > distance1) {
                distance = distance1;
                collPoint = result;
            }
        }
    }
    /// <summary>
    /// Sets axis Q of vmin and vmax to the box coordinates that give the lowest and highest dot
    /// with normal; a zero component adds nothing to either.
    /// </summary>
    private static void FILLV(Int32 Q, vec3 normal, ref vec3 vmin, ref vec3 vmax, vec3 boxhalfsize) {
        if (normal[Q] > 0.0f) {
            vmin[Q] = -boxhalfsize[Q];
            vmax[Q] = boxhalfsize[Q];
        } else {
            vmin[Q] = boxhalfsize[Q];
            vmax[Q] = -boxhalfsize[Q];
        }
    }
    /// <summary>
    /// Boxes that only touch count as overlapping.
    /// </summary>
    public static Boolean Intersect(AABB aabb1, AABB aabb2) {
        if (aabb1.sup.x < aabb2.inf.x || aabb2.sup.x < aabb1.inf.x
            || aabb1.sup.y < aabb2.inf.y || aabb2.sup.y < aabb1.inf.y
            || aabb1.sup.z < aabb2.inf.z || aabb2.sup.z < aabb1.inf.z)
            return false;
        return true;
    }
    /// <summary>
    /// Sums the squared gaps on the axes where the center lies outside, which gives the squared
    /// distance to the box. Box [0,1]³ with center (2, 0.5, 0.5) gives 1, so a radius of 1
    /// intersects.
    /// </summary>
    public static Boolean Intersect(Sphere sphere, AABB aabb) {
        Single dmin = 0.0f;
        if (sphere.center.x < aabb.inf.x) dmin += MathLib.Sqr(sphere.center.x - aabb.inf.x);
        else if (sphere.center.x > aabb.sup.x) dmin += MathLib.Sqr(sphere.center.x - aabb.sup.x);
        if (sphere.center.y < aabb.inf.y) dmin += MathLib.Sqr(sphere.center.y - aabb.inf.y);
        else if (sphere.center.y > aabb.sup.y) dmin += MathLib.Sqr(sphere.center.y - aabb.sup.y);
        if (sphere.center.z < aabb.inf.z) dmin += MathLib.Sqr(sphere.center.z - aabb.inf.z);
        else if (sphere.center.z > aabb.sup.z) dmin += MathLib.Sqr(sphere.center.z - aabb.sup.z);
        return (dmin <= MathLib.Sqr(sphere.radius));
    }
    /// <summary>
    /// Takes the smaller root of the quadratic in t, which is the first surface point along the
    /// line. t is not limited to the range 0 to 1, so the hit can lie behind begin or past end.
    /// </summary>
    public static Boolean Intersect(Line line, Sphere sphere, ref vec3 hit) {
        vec3 eoMinusCo = new vec3();
        vec3 seMinusSb = new vec3();
        Single a, b, c, disc;
        Single t = 0.0f;

        eoMinusCo = line.begin - sphere.center;
        seMinusSb = line.end - line.begin;

        a = seMinusSb.Dot(seMinusSb);
        b = 2.0f * eoMinusCo.Dot(seMinusSb);
        c = eoMinusCo.Dot(eoMinusCo) - MathLib.Sqr(sphere.radius);

        disc = MathLib.Sqr(b) - 4.0f * a * c;

        if (disc < 0.0f) {
            return false;
        }

        Single distSqrt, q, t1;
        q = 2.0f * a;

        if (disc > 0.0f) {
            distSqrt = MathLib.Sqrt(disc);
            t = (-b + distSqrt) / q;
            t1 = (-b - distSqrt) / q;
            if (t1 < t)
                t = t1;
        } else if (disc == 0.0f) {
            t = -b / q;
        }
        hit = line.begin + (seMinusSb * t);
        return true;
    }
    /// <summary>
    /// Returns an endpoint that lies inside the box, and rejects when both ends lie beyond the same
    /// face. Otherwise, on each axis where begin is outside, it cuts at begin's face and checks the
    /// other two ranges.
    /// </summary>
    public static Boolean Intersect(Line line, AABB aabb, ref vec3 hit) {
        UInt32 outcode0 = Outcode.Calculate(aabb, line.begin);
        if (outcode0 == 0) {
            // start point lies inside the box
            hit = line.begin;
            return true;
        }
        UInt32 outcode1 = Outcode.Calculate(aabb, line.end);
        if (outcode1 == 0) {
            // end point lies inside the box
            hit = line.end;
            return true;
        }
        if ((outcode0 & outcode1) > 0) {
            // trivial reject, because both points share a clipping plane
            return false;
        }
        // dX is not zero because end is not beyond begin's x face. For box [0,1]³, begin (-1, 0.5,
        // 0.5) and end (2, 0.5, 0.5), delta is 1 and dX is 3, so the hit is (0, 0.5, 0.5).
        if ((outcode0 & ((UInt32)Outcode.Clipping.CLIP_RIGHT | (UInt32)Outcode.Clipping.CLIP_LEFT)) != 0) {
            if ((outcode0 & (UInt32)Outcode.Clipping.CLIP_RIGHT) != 0) {
                hit.x = aabb.sup.x;
            } else {
                hit.x = aabb.inf.x;
            }
            Single dX = line.end.x - line.begin.x;
            Single delta = hit.x - line.begin.x;
            hit.y = line.begin.y + delta * (line.end.y - line.begin.y) / dX;
            hit.z = line.begin.z + delta * (line.end.z - line.begin.z) / dX;
            if (hit.y <= aabb.sup.y && hit.y >= aabb.inf.y && hit.z <= aabb.sup.z && hit.z >= aabb.inf.z) {
                return true;
            }
        }
        if ((outcode0 & ((UInt32)Outcode.Clipping.CLIP_TOP | (UInt32)Outcode.Clipping.CLIP_BOTTOM)) != 0) {
            if ((outcode0 & (UInt32)Outcode.Clipping.CLIP_TOP) != 0) {
                hit.y = aabb.sup.y;
            } else {
                hit.y = aabb.inf.y;
            }
            Single dY = line.end.y - line.begin.y;
            Single delta = hit.y - line.begin.y;
            hit.x = line.begin.x + delta * (line.end.x - line.begin.x) / dY;
            hit.z = line.begin.z + delta * (line.end.z - line.begin.z) / dY;
            if (hit.x <= aabb.sup.x && hit.x >= aabb.inf.x && hit.z <= aabb.sup.z && hit.z >= aabb.inf.z) {
                return true;
            }
        }
        if ((outcode0 & ((UInt32)Outcode.Clipping.CLIP_FRONT | (UInt32)Outcode.Clipping.CLIP_BACK)) != 0) {
            if ((outcode0 & (UInt32)Outcode.Clipping.CLIP_BACK) != 0) {
                hit.z = aabb.sup.z;
            } else {
                hit.z = aabb.inf.z;
            }
            Single dZ = line.end.z - line.begin.z;
            Single delta = hit.z - line.begin.z;
            hit.x = line.begin.x + delta * (line.end.x - line.begin.x) / dZ;
            hit.y = line.begin.y + delta * (line.end.y - line.begin.y) / dZ;
            if (hit.x <= aabb.sup.x && hit.x >= aabb.inf.x && hit.y <= aabb.sup.y && hit.y >= aabb.inf.y) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Back-facing and degenerate triangles are rejected; w and v are the barycentric weights of v1
    /// and v2.
    /// </summary>
    public static Boolean Intersect(Line line, vec3 v0, vec3 v1, vec3 v2, ref vec3 hit) {
        const Single epsilon = 0.00000001f;
        vec3 vec01 = new vec3();
        vec3 vec02 = new vec3();
        vec3 normal = new vec3();
        vec3 dir = new vec3();
        vec3 diff = new vec3();
        vec01 = v1 - v0;
        vec02 = v2 - v0;
        normal = vec01.Cross(vec02);
        if (normal.x == 0.0f && normal.y == 0.0f && normal.z == 0.0f)
            return false;
        dir = line.end - line.begin;
        if (normal.Dot(dir) > 0.0f)
            return false;
        diff = line.begin - v0;
        Single distance;
        Single numerator = -normal.Dot(diff);
        Single denominator = normal.Dot(dir);
        if (MathLib.Abs(denominator) < epsilon)
            return false;
        distance = numerator / denominator;
        if (distance < 0.0)
            return false;
        hit = line.begin + (dir * distance);
        Single b00 = vec01.Dot(vec01);
        Single b01 = vec01.Dot(vec02);
        Single b11 = vec02.Dot(vec02);
        diff = hit - v0;
        Single b20 = diff.Dot(vec01);
        Single b21 = diff.Dot(vec02);
        Single detB = b01 * b01 - b00 * b11;
        Single v, w;
        w = (b01 * b21 - b11 * b20) / detB;
        if (w < 0.0 || w > 1.0) return false;
        v = (b01 * b20 - b00 * b21) / detB;
        if (v < 0.0 || (w + v) > 1.0) return false;
        return true; 
    }
    /// <summary>
    /// Moves the triangle so that the box center is at the origin, checks the triangle's ranges
    /// along the box axes, then checks the triangle's plane against the box corners lowest and
    /// highest along its normal.
    /// </summary>
    public static Boolean Intersect(AABB aabb, vec3 v0, vec3 v1, vec3 v2) {
        vec3 tv0 = new vec3();
        vec3 tv1 = new vec3();
        vec3 tv2 = new vec3();
        vec3 fu = new vec3();
        vec3 fv = new vec3();
        vec3 fw = new vec3();
        vec3 n = new vec3();
        vec3 vmin, vmax;
        Single min, max, p;
        Single d1 = 0.0f, d2 = 0.0f, rad;

        vec3 boxcenter = aabb.GetCenter();
        vec3 boxhalfsize = (aabb.sup - aabb.inf) * 0.5f;
        tv0 = v0 - boxcenter;
        tv1 = v1 - boxcenter;
        tv2 = v2 - boxcenter;

        fu = tv1 - tv0;
        fv = tv2 - tv1;
        fw = tv0 - tv2;

        Single ax = MathLib.Abs(fu.x);
        Single ay = MathLib.Abs(fu.y);
        Single az = MathLib.Abs(fu.z);
        AXISTEST_X01(fu.z, fu.y, az, ay, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, d2, out p);
        AXISTEST_Y02(fu.z, fu.x, az, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, d2, out p);
        AXISTEST_Z12(fu.y, fu.x, ay, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, d1, out d2, out p);

        ax = MathLib.Abs(fv.x);
        ay = MathLib.Abs(fv.y);
        az = MathLib.Abs(fv.z);
        AXISTEST_X01(fv.z, fv.y, az, ay, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, d2, out p);
        AXISTEST_Y02(fv.z, fv.x, az, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, d2, out p);
        AXISTEST_Z0(fv.y, fv.x, ay, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, out d2, p);

        ax = MathLib.Abs(fw.x);
        ay = MathLib.Abs(fw.y);
        az = MathLib.Abs(fw.z);
        AXISTEST_X2(fw.z, fw.y, az, ay, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, out d2, p);
        AXISTEST_Y1(fw.z, fw.x, az, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, out d1, out d2, p);
        AXISTEST_Z12(fw.y, fw.x, ay, ax, tv0, tv1, tv2, out min, out max, out rad, boxhalfsize, d1, out d2, out p);

        // A miss on any box axis returns false; touching counts as overlap.
        FINDMINMAX(tv0.x, tv1.x, tv2.x, out min, out max);
        if (min > boxhalfsize.x || max < -boxhalfsize.x)
            return false;
        FINDMINMAX(tv0.y, tv1.y, tv2.y, out min, out max);
        if (min > boxhalfsize.y || max < -boxhalfsize.y)
            return false;
        FINDMINMAX(tv0.z, tv1.z, tv2.z, out min, out max);
        if (min > boxhalfsize.z || max < -boxhalfsize.z)
            return false;

        // n is the unnormalized normal, and dist places the plane relative to the box center.
        n = fu.Cross(fv);
        Single dist = -n.Dot(tv0);

        vmin = new vec3();
        vmax = new vec3();

        FILLV(0, n, ref vmin, ref vmax, boxhalfsize);
        FILLV(1, n, ref vmin, ref vmax, boxhalfsize);
        FILLV(2, n, ref vmin, ref vmax, boxhalfsize);

        // The plane meets the box when vmin lies on or below it and vmax on or above it.
        Boolean intersect = false;
        if (n.Dot(vmin) + dist > 0.0f)
            intersect = false;
        else if (n.Dot(vmax) + dist >= 0.0f)
            intersect = true;
        return intersect;
    }
    /// <summary>
    /// Repeats IntersectTriangle(Sphere) but derives the edges and dot products from the vertices
    /// it is given, so it also works on vertices mapped into unit space.
    /// </summary>
    public static Boolean Intersect(Sphere sphere, vec3 v0, vec3 v1, vec3 v2, ref vec3 hit, ref Single distance) {
        vec3 posdt = v2 - sphere.center;
        Single lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            // Q3IntersectPointWithSphere
            vec3 vec = v1 - v0;
            vec3 vec2 = v2 - v0;
            vec3 vec1 = vec.Cross(vec2);
            vec3 normal = vec1.Norm();
            GetDistance(ref sphere, ref normal, ref v0, ref v1, ref v2, ref hit, ref distance);
            return true;
        }
        posdt = v1 - sphere.center;
        lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            // Q3IntersectPointWithSphere
            vec3 vec = v1 - v0;
            vec3 vec2 = v2 - v0;
            vec3 vec1 = vec.Cross(vec2);
            vec3 normal = vec1.Norm();
            GetDistance(ref sphere, ref normal, ref v0, ref v1, ref v2, ref hit, ref distance);
            return true;
        }
        posdt = v0 - sphere.center;
        lendt = posdt.SqrLen();
        if (lendt <= sphere.radius * sphere.radius) {
            // Q3IntersectPointWithSphere
            vec3 vec = v1 - v0;
            vec3 vec2 = v2 - v0;
            vec3 vec1 = vec.Cross(vec2);
            vec3 normal = vec1.Norm();
            GetDistance(ref sphere, ref normal, ref v0, ref v1, ref v2, ref hit, ref distance);
            return true;
        }
            
        vec3 vec01, vec02, diff;
        Single a, b, c, d, e, f, det, s, t, sqrDistance;
        vec01 = v1 - v0;
        vec02 = v2 - v0;
        diff = v0 - sphere.center;
        a = diff.Dot(diff);
        b = vec01.Dot(vec01);
        c = vec01.Dot(vec02);
        d = vec02.Dot(vec02);
        e = diff.Dot(vec01);
        f = diff.Dot(vec02);
        det = MathLib.Abs(b * d - c * c);
        s = c * f - d * e;
        t = c * e - b * f;
        if (s + t <= det) {
            if (s < 0.0f) {
                if (t < 0.0f) {  // region 4
                    if (e < 0.0f) {
                        // min on edge domain D = 1
                        if (-e >= b) {
                            sqrDistance = b + 2.0f * e + a;
                        } else {
                            t = -e / b;
                            sqrDistance = e * t + a;
                        }
                    } else {
                        // min on edge domain R = 0
                        if (f >= 0.0f) {
                            sqrDistance = a;
                        } else if (-f >= d) {
                            sqrDistance = d + 2.0f * f + a;
                        } else {
                            s = -f / d;
                            sqrDistance = f * s + a;
                        }
                    }
                } else {  // region 3
                    // min on edge domain R = 0
                    if (f >= 0.0f) {
                        sqrDistance = a;
                    } else if (-f >= d) {
                        sqrDistance = d + 2.0f * f + a;
                    } else {
                        s = -f / d;
                        sqrDistance = f * s + a;
                    }
                }
            } else if (t < 0.0f) {  // region 5
                // min on edge domain D = 1
                if (e >= 0.0f) {
                    sqrDistance = a;
                } else if (-e >= b) {
                    sqrDistance = b + 2.0f * e + a;
                } else {
                    t = -e / b;
                    sqrDistance = e * t + a;
                }
            } else {  // region 0
                // minimum at interior point of triangle
                if (det == 0.0f) {
                    sqrDistance = 3.4e+38f;
                } else {
                    Single invDet = 1.0f / det;
                    s *= invDet;
                    t *= invDet;
                    sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                }
            }
        } else {
            Single ft1, ft2, ft3, ft4;
            if (s < 0.0f) {  // region 2
                ft1 = c + e;
                ft2 = d + f;
                if (ft2 > ft1) {
                    ft3 = ft2 - ft1;
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = b + 2.0f * e + a;
                    } else {
                        s = ft3 / ft4;
                        t = 1.0f - s;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                } else {
                    if (ft2 <= 0.0f) {
                        sqrDistance = d + 2.0f * f + a;
                    } else if (f >= 0.0f) {
                        sqrDistance = a;
                    } else {
                        t = -f / d;
                        sqrDistance = f * t + a;
                    }
                }
            } else if (t < 0.0f) {  // region 6
                ft1 = c + f;
                ft2 = b + e;
                if (ft2 > ft1) {
                    ft3 = ft2 - ft1;
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = d + 2.0f * f + a;
                    } else {
                        t = ft3 / ft4;
                        s = 1.0f - t;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                } else {
                    if (ft2 <= 0.0f) {
                        sqrDistance = b + 2.0f * e + a;
                    } else if (e >= 0.0f) {
                        sqrDistance = a;
                    } else {
                        s = -e / b;
                        sqrDistance = e * s + a;
                    }
                }
            } else {  // region 1
                ft3 = d + f - c - e;
                if (ft3 <= 0.0f) {
                    sqrDistance = d + 2.0f * f + a;
                } else {
                    ft4 = b - 2.0f * c + d;
                    if (ft3 >= ft4) {
                        sqrDistance = b + 2.0f * e + a;
                    } else {
                        s = ft3 / ft4;
                        t = 1.0f - s;
                        sqrDistance = s * (b * s + c * t + 2.0f * e) + t * (c * s + d * t + 2.0f * f) + a;
                    }
                }
            }
        }
        // A triangle exactly at the radius counts as a miss.
        if (MathLib.Abs(sqrDistance) < sphere.radius * sphere.radius) {
            vec3 vec = v1 - v0;
            vec3 vec2 = v2 - v0;
            vec3 vec1 = vec.Cross(vec2);
            vec3 normal = vec1.Norm();
            GetDistance(ref sphere, ref normal, ref v0, ref v1, ref v2, ref hit, ref distance);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Tests whether ellipsoid2's center lies inside ellipsoid1 by mapping both centers into
    /// ellipsoid1's unit space, where inside means a length of at most 1. On a hit, distance
    /// becomes (1 - len) along the center-to-center direction, mapped back to world space.
    /// </summary>
    public static Boolean Intersect(Ellipsoid ellipsoid1, Ellipsoid ellipsoid2, ref vec3 distance) {
        Transform transform = new Transform();
        if (transform == null) {
            transform = SwerveHelper.NewTransform();
        }
        Mat4x4[] matrices = new Mat4x4[2];
        for (Int32 i = 0; i < 2; i++) {
            Ellipsoid ellipsoid = i == 0 ? ellipsoid1 : ellipsoid2;
            transform.setIdentity();
            transform.postTranslate(ellipsoid.translate.x, ellipsoid.translate.y, ellipsoid.translate.z);
            transform.postRotate(ellipsoid.rotate.x, 1.0f, 0.0f, 0.0f);
            transform.postRotate(ellipsoid.rotate.y, 0.0f, 1.0f, 0.0f);
            transform.postRotate(ellipsoid.rotate.z, 0.0f, 0.0f, 1.0f);
            transform.postScale(ellipsoid.scale.x, ellipsoid.scale.y, ellipsoid.scale.z);
            // Inverted in place so the matrix maps world space into that ellipsoid's unit space.
            transform.invert();
            Single[] rawmat = new Single[16];
            transform.get(rawmat);
            matrices[i] = new Mat4x4(rawmat);
        }
        vec3 vertex0 = matrices[0].TransformFast(ellipsoid1.translate);
        vec3 vertex1 = matrices[0].TransformFast(ellipsoid2.translate);
        distance = vertex1 - vertex0;
        Single len = distance.Len();
        Boolean intersect = len <= 1.0f;
        if (intersect) {
            Ellipsoid ellipsoid = ellipsoid1;
            transform.setIdentity();
            transform.postTranslate(ellipsoid.translate.x, ellipsoid.translate.y, ellipsoid.translate.z);
            transform.postRotate(ellipsoid.rotate.x, 1.0f, 0.0f, 0.0f);
            transform.postRotate(ellipsoid.rotate.y, 0.0f, 1.0f, 0.0f);
            transform.postRotate(ellipsoid.rotate.z, 0.0f, 0.0f, 1.0f);
            transform.postScale(ellipsoid.scale.x, ellipsoid.scale.y, ellipsoid.scale.z);

            // For a unit sphere at the origin and ellipsoid2 at (0.25, 0, 0), len is 0.25 and
            // distance is (0.75, 0, 0) before the mapping back.
            distance = distance.Norm() * (1.0f - len);
            // A w of 0 leaves out the translation, since distance is a direction.
            Single[] vect0 = new Single[4]{ distance.x, distance.y, distance.z, 0.0f };
            transform.transform(vect0);
            distance.x = vect0[0];
            distance.y = vect0[1];
            distance.z = vect0[2];
        }
        return intersect;
    }
}
