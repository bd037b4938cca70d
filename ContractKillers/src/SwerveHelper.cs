/*
 * Static helpers that connect the engine's math types (vec3, Mat4x4, Angles, Vectors) with the M3G
 * scene graph. Id hashes a name into the integer that the lookups compare against user IDs.
 * Matrices and Transforms are converted in both directions, and the camera variants reorder and
 * negate axes on the way. Other helpers adjust camera perspective and compute mesh bounds. Groups
 * can also be deep-copied so their animation runs apart from the source: FullObjectDuplicate calls
 * CopyAnimationsTracks, which runs three recursive passes over the copy in a fixed order. Most
 * Set* overloads fill a caller-supplied Transform, while the Get* overloads allocate a new one on
 * each call.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class SwerveHelper
{
    public static float MIN_WEIGHT_BLEND_VALUE = 0.00001f;

    /// <summary>
    /// Builds the ID by running a multiply-and-add step over the characters from last to first.
    /// Overflow wraps, and the result is masked to 30 bits, so it is always within 0..0x3fffffff.
    /// Example for "A" (65): 0 * 1664525 + 0x3c6ef35f + 0x41 = 0x3c6ef3a0, which the mask leaves
    /// unchanged. Only the low byte of each char is used, so chars that differ only above 0xFF hash
    /// alike.
    /// </summary>
    public static int Id(string name)
    {
        int hash = 0;
        int i = ICStdUtil.StrLen(name);
        while (--i >= 0)
        {
            hash = hash * 1664525 + 0x3c6ef35f + (byte)name[i];
        }
        return CMath.Abs(hash) & 0x3fffffff;
    }
    
    /// <summary>
    /// Writes the fields into outv through the ref and also returns outv to the caller.
    /// </summary>
    public static swvVector3D SetVector(ref swvVector3D outv, ref vec3 p)
    {
        outv.x = p.x;
        outv.y = p.y;
        outv.z = p.z;
        return outv;
    }

    public static swvVector3D GetVector(ref vec3 p)
    {
        return new swvVector3D
        {   x = p.x,
            y = p.y,
            z = p.z
        };
    }

    public static swvVector3D GetVector(float x, float y, float z)
    {
        return new swvVector3D
        {   x = x,
            y = y,
            z = z
        };
    }

    /// <summary>
    /// Stores the angle and the axis as given, with no normalisation of the axis.
    /// </summary>
    public static swvOrientation SetOrientation(ref swvOrientation outv, ref vec3 axis, float angle)
    {
        outv.angle = angle;
        outv.axis.x = axis.x;
        outv.axis.y = axis.y;
        outv.axis.z = axis.z;
        return outv;
    }

    public static swvOrientation GetOrientation(ref vec3 axis, float angle)
    {
        swvOrientation orientation = new swvOrientation();
        orientation.angle = angle;
        orientation.axis.x = axis.x;
        orientation.axis.y = axis.y;
        orientation.axis.z = axis.z;

        return orientation;
    }
    
    // Functions to find Object3D (or Group)

    //==============================================================================
    // Find() - This function tries to find an Object3D by its name string.
    public static Object3D Find(Object3D obj, ref string name)
    {
        // Searches the subtree under obj for the hashed name. As with M3G find, the result is null
        // when nothing carries that user ID.
        return obj.find(Id(name));

    }

    //==============================================================================
    // FindChild() - This function tries to find the first child with the given nameId
    public static Object3D FindChild(Group parent, ref string name)
    {
        return FindChild(parent, Id(name));
    }

    /// <summary>
    /// Looks only at direct children, in child order, and returns the first one whose user ID
    /// matches. Deeper descendants are never checked, and the result is null when no child matches.
    /// </summary>
    public static Object3D FindChild(Group parent, int nameId)
    {
        int numChildren = parent.getChildCount();
        for (int i = 0; i < numChildren; i++)
        {
            Object3D child = parent.getChild(i);
            if (child.getUserID() == nameId)
            {
                return child;
            }
        }
        return null; 
    }

    //==============================================================================
    // Functions to define 3dObject transforms (local (translation, scale, orientation) & global (transform))
    public static void ResetCompositeTransform(Transformable t)
    {
        // The translation, scale and orientation steps (angle 0 about the z axis), together with
        // the null generic matrix, make the whole composite transform identity.
        t.setTranslation(0.0f, 0.0f, 0.0f);
        t.setScale(1.0f, 1.0f, 1.0f);
        t.setOrientation(0.0f, 0.0f, 0.0f, 1.0f);
        t.setTransform((Transform)null);
    }

    //==============================================================================
    // Node workaround functions
    public static void SetParent(Node node, Group group)
    {
        // An M3G node can have only one parent, so it is removed from its current parent before
        // being added to the new one. Passing a null group only detaches it, just as ClearParent
        // does.
        Group parent = (Group)node.getParent();
        if (parent != null)
        {
            parent.removeChild(node);
        }
        if (group != null)
            group.addChild(node);
    }
    
    public static void ClearParent(Node node)
    {
        Group parent = (Group)node.getParent();
        if (parent != null)
        {
            parent.removeChild(node);
        }
    }

    public static Object3D LoadObject3D(string wcsFileName, int rootNum = 0)
    {
        // Loading goes through the shared CSwerve instance, and its result is returned as is.
        return com.zenmetor.swerve.CSwerve.GetInstance().LoadM3GFile(wcsFileName);
    }

    //==============================================================================
    // SetMaterialImage() - Set a new image in the material texture which matches the name
    public static bool SetMaterialImage(Group root, int id, ref Image2D image)
    {
        // Returns true only when a texture actually received the image. A null root or image, an
        // unmatched id, or a match with no Texture2D carrying the id all give false.
        if (root != null && image != null)
        {
            Object3D foundObj = root.find(id);
            if (foundObj != null)
            {
                // The id may name the texture itself or a node whose subtree holds a Texture2D
                // with that same id, so a second search runs from the match.
                Texture2D foundTexture = foundObj as Texture2D;
                if (foundTexture == null)
                    foundTexture = FindTexture_r(foundObj, id);
                if (foundTexture != null)
                {
                    foundTexture.setImage(image);
                    return true;
                }
            }
        }
        return false;
    }

    //==============================================================================
    // SetMaterialImage() - Set a new image in the material texture which matches the name
    public static bool SetMaterialImage(Group root, ref string name, ref Image2D image)
    {
        return SetMaterialImage(root, Id(name), ref image);
    }

    /// <summary>
    /// Depth-first search over everything obj references, which covers children, appearances and
    /// textures. The object itself is tested first, and the first Texture2D with the id wins.
    /// </summary>
    private static Texture2D FindTexture_r(Object3D obj, int id)
    {
        if (obj == null)
            return null;
        Texture2D tex = obj as Texture2D;
        if (tex != null && tex.getUserID() == id)
            return tex;
        // Calling getReferences with null only returns the count, so the array can be sized before
        // a second call fills it.
        int referencesCount = obj.getReferences(null);
        if (referencesCount > 0)
        {
            Object3D[] references = new Object3D[referencesCount];
            obj.getReferences(references);
            for (int i = 0; i < referencesCount; ++i)
            {
                tex = FindTexture_r(references[i], id);
                if (tex != null)
                    return tex;
            }
        }
        return null;
    }

    //==============================================================================
    // ConstructorM3G
    public static Transform NewTransform()
    {
        return new Transform();
    }
    public static Background NewBackground()
    {
        return new Background();
    }
    public static Group NewGroup()
    {
        return new Group();
    }
    public static Camera NewCamera()
    {
        return new Camera();
    }
    public static Appearance NewAppearance()
    {
        return new Appearance();
    }
    public static CompositingMode NewCompositingMode()
    {
        return new CompositingMode();
    }
    public static PolygonMode NewPolygonMode()
    {
        return new PolygonMode();
    }
    public static World NewWorld()
    {
        return new World();
    }

    //==============================================================================
    // Functions to get transform matrix (transform matrix are stored in Transform)
    public static bool TransformFromTo(Group from, bool isTransformNode, ref Group to, ref Transform @out)
    {
        if (isTransformNode)
        {
            if (from.getChildCount() == 0)
                from.addChild(NewGroup());
            return from.getChild(0).getTransformTo(to, @out);
        }
        return from.getTransformTo(to, @out);
    }
    public static Group TransformFromTo(Group root, ref string name, ref Group to, ref Transform @out, ref bool pIsValid)
    {
        bool isValid;
        // The explicit cast throws if the found object is not a Group.
        Group from = (Group)root.find(Id(name));
        if (from != null)
        {
            String sub = ICStdUtil.StrStr(name, "Transform", 0);
            // True only when the string returned by StrStr is exactly "Transform", as for a name
            // such as "ArmTransform".
            bool isTransformNode = ((sub != null) && ICStdUtil.StrCmp(sub, "Transform") == 0);
            isValid = TransformFromTo(from, isTransformNode, ref to, ref @out);
        }
        else
        {
            // When the name is not found, the output is set to identity, pIsValid is set to false,
            // and null is returned.
            @out.setIdentity();
            isValid = false;
        }
        pIsValid = isValid;

        return from;
    }

    /// <summary>
    /// getTransform gives only the generic matrix set through setTransform. GetCompositeTransform
    /// also folds in translation, orientation and scale.
    /// </summary>
    public static Transform GetTransform(ref Transformable t)
    {
        Transform transform = NewTransform();
        t.getTransform(transform);
        return transform;
    }

    public static Transform GetCompositeTransform(ref Transformable t)
    {
        Transform compTransform = NewTransform();
        t.getCompositeTransform(compTransform);
        return compTransform;
    }

    //==============================================================================
    // Functions to set transform matrix (transform matrix are stored in Transform)

    // Matrix...
    public static Mat4x4 SetMatrix(ref Mat4x4 outm, ref Transform t)
    {
        // Transform.get writes the 16 matrix elements in M3G's row-major order into the array, and
        // the array is then converted back into the Mat4x4.
        float[] elements = (float[])outm;
        t.get(elements);
        outm = (Mat4x4)elements;
        return outm;
    }

    /// <summary>
    /// Reads the matrix, splits it into its axis vectors, and rebuilds it with the up vector
    /// negated, followed by right and forward. SetCameraTransform maps the other way, Mat4x4 to
    /// Transform, and negates forward instead.
    /// </summary>
    public static Mat4x4 SetCameraMatrix(ref Mat4x4 outm, ref Transform t)
    {
        Vectors vecs = new Vectors();
        SetMatrix(ref outm, ref t).ToVectors(ref vecs);
        outm.SetVectors(new Vectors(vecs.up.Neg(), vecs.right, vecs.forward));
        return outm;
    }

    /// <summary>
    /// Writes all 16 elements into outt and returns the same object, so the caller's temp Transform
    /// is what gets filled.
    /// </summary>
    public static Transform SetTransform(Transform outt, Mat4x4 mat)
    {
        outt.set((float[])mat);
        return outt;
    }

    public static Transform SetTransform(Transform outt, Angles a, vec3 pos)
    {
        return SetTransform(outt, new Mat4x4(a, pos));
    }

    public static Transform SetTransform(Transform outt, vec3 pos)
    {
        // Only the translation of Mat4x4(1) is replaced, so the other elements are whatever that
        // constructor sets.
        Mat4x4 mat = new Mat4x4(1); 
        mat.SetTranslation(pos);
        return(SetTransform(outt, mat));
    }
    
    public static Transform SetCameraTransform(Transform outt, Vectors vecs, vec3 pos)
    {
        // Forward is negated before the matrix is built, so the camera's axes are reordered
        // compared with the plain SetTransform overloads.
        return SetTransform(outt, new Mat4x4(new Vectors(vecs.up, vecs.right, vecs.forward.Neg()), pos));
    }
    
    public static Transform SetCameraTransform(ref Transform outt, ref Mat4x4 mat)
    {
        Vectors vecs = new Vectors();
        return SetCameraTransform(outt, mat.ToVectors(ref vecs), mat.Translation());
    }
    
    public static Transform SetCameraTransform(Transform outt, Angles a, vec3 pos)
    {
        Vectors vecs = new Vectors();
        return SetCameraTransform(outt, a.ToVectors(ref vecs), pos);
    }

    public static Transform SetCameraTransform(Transform outt, vec3 pos)
    {
        // The axes come from Mat4x4(1), so between calls only the position varies.
        Mat4x4 mat = new Mat4x4(1);
        Vectors vecs = new Vectors();
        return SetCameraTransform(outt, mat.ToVectors(ref vecs), pos);
    }
    
    public static Transformable SetTransform(Transformable outtable, Transform temp, Mat4x4 mat)
    {
       // temp is overwritten first and then handed to setTransform. M3G copies the matrix contents
       // in, so one temp can be reused across many objects.
       outtable.setTransform(SetTransform(temp, mat));
       return outtable;
    }
    
    public static Transformable SetTransform(Transformable outt, Transform temp, Angles a, ref vec3 pos)
    {
        outt.setTransform(SetTransform(temp, a, pos));
        return outt;
    }

    public static Transformable SetTransform(Transformable outt, Transform temp, vec3 pos)
    {
        outt.setTransform(SetTransform(temp, pos));
        return outt;
    }

    public static Camera SetCameraTransform(ref Camera outt, Transform temp, Mat4x4 mat)
    {
        outt.setTransform(SetCameraTransform(ref temp, ref mat));
        return outt;
    }
    
    public static Camera SetCameraTransform(ref Camera outt, Transform temp, Angles a, vec3 pos)
    {
        outt.setTransform(SetCameraTransform(temp, a, pos));
        return outt;
    }

    public static Camera SetCameraTransform(ref Camera outt, Transform temp, vec3 pos)
    {
        outt.setTransform(SetCameraTransform(temp, pos));
        return outt;
    }
    
    /// <summary>
    /// Unlike the Set* overloads, each Get* overload allocates a new Transform on every call.
    /// </summary>
    public static Transform GetTransform(ref Mat4x4 mat)
    {
        Transform transform = NewTransform();
        SetTransform(transform, mat);
        return transform;
    }

    public static Transform GetTransform(ref Angles a, ref vec3 pos)
    {
        Transform transform = NewTransform();
        SetTransform(transform, a, pos);
        return transform;
    }

    public static Transform GetTransform(ref vec3 pos)
    {
        Transform transform = NewTransform();
        SetTransform(transform, pos);
        return transform;
    }

    public static Transform GetCameraTransform(ref Angles a, ref vec3 pos)
    {
        Transform transform = NewTransform();
        SetCameraTransform(transform, a, pos);
        return transform;
    }
    
    public static vec3 GetTranslation(ref Transform t)
    {
        // Converts the whole Transform into a matrix and then takes its translation part, so the
        // generic matrix's translation is what gets returned.
        Mat4x4 mat = new Mat4x4(1);
        SetMatrix(ref mat, ref t);
        return mat.Translation();
    }

    /// <summary>
    /// Transformable.getTranslation fills three floats with the T component only. Translation held
    /// in the generic matrix set by setTransform is not included here.
    /// </summary>
    public static vec3 GetTranslation(ref Transformable t)
    {
        swvVector3D trans = new swvVector3D();
        float[] translation = (float[])trans;
        t.getTranslation(translation);
        trans = (swvVector3D)translation;
        return new vec3(trans.x, trans.y, trans.z);
    }

    public static void SetCameraPos(ref Graphics3D graph3d, ref Camera camera, ref Transform temp, ref Angles a, ref vec3 pos)
    {
        // Fills the caller's temp, so no Transform is allocated. The overload below allocates a
        // new Transform for each call.
        graph3d.setCamera(camera, SetCameraTransform(temp, a, pos));
    }

    public static void SetCameraPos(ref Graphics3D graph3d, ref Camera camera, ref Angles a, ref vec3 pos)
    {
        graph3d.setCamera(camera, GetCameraTransform(ref a, ref pos));
    }

    public static void RenderNode(ref Graphics3D graph3d, ref Node node, ref Transform temp, ref Angles a, ref vec3 pos)
    {
        // Immediate-mode render of node, placed by the transform built from the angles and
        // position.
        graph3d.render(node, SetTransform(temp, a, pos));
    }

    public static void RenderNode(ref Graphics3D graph3d, ref Node node, ref Angles a, ref vec3 pos)
    {
        graph3d.render(node, GetTransform(ref a, ref pos));
    }

    /// <summary>
    /// Holds the four perspective values in the order M3G's Camera.getProjection fills them: fovy,
    /// aspect ratio, near and far.
    /// </summary>
    public class PerspectiveParams
    {
        public float fovy;
        public float aspectRation;
        public float nearDist;
        public float farDist;

        /// <summary>
        /// The getter returns a new array on each read. The setter reads indexes 0 to 3, so it
        /// needs at least four elements.
        /// </summary>
        public float[] FloatArray
        {
            get { return new float[] { fovy, aspectRation, nearDist, farDist }; }
            set
            {
                fovy = value[0];
                aspectRation = value[1];
                nearDist = value[2];
                farDist = value[3];
            }
        }
    }

    public static void GetPerspective(Camera camera, ref PerspectiveParams outp)
    {
        float[] p = new float[4];
        // For a perspective camera, getProjection writes its four parameters into p.
        camera.getProjection(p);
        outp.FloatArray = p;
    }

    public static void SetPerspective(Camera camera, ref PerspectiveParams p)
    {
        camera.setPerspective(p.fovy, p.aspectRation, p.nearDist, p.farDist);
    }

    public static void SetPerspective(Camera camera, Camera fromCamera)
    {
        PerspectiveParams p = new PerspectiveParams();
        GetPerspective(fromCamera, ref p);
        SetPerspective(camera, ref p);
    }
    
    public static float GetCameraFovy(Camera camera)
    {
        PerspectiveParams p = new PerspectiveParams();
        GetPerspective(camera, ref p);
        return p.fovy;
    }

    public static void SetCameraFovy(Camera camera, float fovy)
    {
        PerspectiveParams p = new PerspectiveParams();
        GetPerspective(camera, ref p);
        // setPerspective is called only when the value actually changes. An equal fovy leaves the
        // camera untouched.
        if (p.fovy != fovy)
        {
            p.fovy = fovy;
            SetPerspective(camera, ref p);
        }
    }

    public enum ECameraSizeUpdate
    {
        CAMERA_NEW_SIZE = 0,
        CAMERA_SET_WIDTH,
        CAMERA_SET_HEIGHT
    }

    /// <summary>
    /// Sizes where either side is zero or negative are ignored, which also guards the division by
    /// height.
    /// </summary>
    public static void SetCameraSize(Camera camera, int width, int height, ECameraSizeUpdate cameraSizeUpdate = ECameraSizeUpdate.CAMERA_NEW_SIZE)
    {
        if (width > 0 && height > 0)
        {
            PerspectiveParams p = new PerspectiveParams();
            GetPerspective(camera, ref p);

            switch(cameraSizeUpdate)
            {
                // A new size or a new width keeps the vertical field of view and only recomputes
                // the aspect ratio.
                case ECameraSizeUpdate.CAMERA_NEW_SIZE:
                case ECameraSizeUpdate.CAMERA_SET_WIDTH:
                    p.aspectRation = (float)width / (float)height;
                    break;

                // A new height rescales fovy by old aspect / new aspect. Example: aspect 1.5
                // becoming 800/400 = 2.0 turns fovy 60 into 60 * 1.5 / 2.0 = 45.
                case ECameraSizeUpdate.CAMERA_SET_HEIGHT:        
                    float previousAspectRation = p.aspectRation;
                    p.aspectRation = (float)width / (float)height;
                    p.fovy *= previousAspectRation / p.aspectRation;
                    break;
            }
          
            SetPerspective(camera, ref p);
        }
    }

    //==============================================================================
    // Functions to full duplicate (change all IDs of duplicated model)
    public static Group FullObjectDuplicate(Group obj, int addUserId = 0)
    {
        // duplicate() gives copies that still share appearances, materials, textures and animation
        // controllers with the source. CopyAnimationsTracks then separates them so the copy can be
        // animated on its own.
        Group duplicated = (Group)obj.duplicate();
        CopyAnimationsTracks(obj, duplicated, addUserId);
        return duplicated;
    }

	public static void CopyAnimationsTracks(Group source, Group dest, int add = 0)
	{
	    // The order matters. Appearances, materials and textures are cloned first so that removing
	    // tracks from the copy does not strip them from the source's shared objects. The tracks
	    // are then rebuilt from the source.
	    SeparateAnimationAppearances_r(dest);
        RemoveAnimationTracks_r(dest);
        // These two lists run in parallel across the whole recursion: entry k of
        // renamedControllersIds is the source controller ID whose copy is entry k of
        // newControllers.
        CVector<int> renamedControllersIds = new CVector<int>();
        CVector<AnimationController> newControllers = new CVector<AnimationController>();
        CopyAnimationTracks_r(source, dest, renamedControllersIds, newControllers, add);
	}

    /// <summary>
    /// Removes every animation track from obj and from every object reachable through its
    /// references.
    /// </summary>
    public static void RemoveAnimationTracks(ref Object3D obj)
    {
        RemoveAnimationTracks_r(obj);
    }

    /// <summary>
    /// Bounds are expressed in root's coordinate space. The result is true only if at least one
    /// mesh had vertices.
    /// </summary>
    public static bool CalculateBounds(ref Bounds3 outb, ref Node node, ref Node root, ref Transform temp)
    {
        NodeBoundsCalculator calc = new NodeBoundsCalculator(outb, root, temp);
        return calc.AddBounds_r(ref node);      
    }

    public static bool CalculateBounds(ref Bounds3 outb, ref Node node, ref Transform temp)
    {
        // Uses the node as its own root, so the bounds are in the node's local space.
        return CalculateBounds(ref outb, ref node, ref node, ref temp);
    }

    /// <summary>
    /// Accumulates vertex positions from every mesh under a node into one box, using root as the
    /// reference space and transformTemp as scratch for each mesh's transform.
    /// </summary>
    protected class NodeBoundsCalculator
    {
        public Node root;
        public Bounds3 bounds;
        public Transform transformTemp = new Transform();

        public NodeBoundsCalculator(Bounds3 p_bounds, Node p_node, Transform p_temp)
        {
            bounds = p_bounds;
            root = p_node;
            transformTemp = p_temp;
            // Starts from an inverted box, with b[0] at +MaxValue and b[1] at its negation, so the
            // first point added sets both corners.
            bounds.b[0] = new vec3(float.MaxValue, float.MaxValue, float.MaxValue);
            bounds.b[1] = bounds.b[0].Neg();
        }

        /// <summary>
        /// A Mesh contributes its vertices. A Group recurses into each child and ORs the results
        /// together. Other node types, such as cameras or lights, add nothing and give false.
        /// </summary>
        public bool AddBounds_r(ref Node node)
        {
            Mesh mesh = node as Mesh;
            if (mesh != null)
            {
                return AddMeshBounds(ref mesh);      
            }
            else
            {
                bool result = false;
                Group group = node as Group;
                if (group != null)
                {
                    int childCount = group.getChildCount();
                    for (int i = 0; i < childCount; ++i)
                    {
                        Node child = group.getChild(i);
                        result |= AddBounds_r(ref child);
                    }
                }
                return result;
            }
        }

        public bool AddMeshBounds(ref Mesh mesh)
        {
            Mat4x4 trans = new Mat4x4(1.0f);
            // Gets the mesh-to-root transform, so each vertex lands in root's space before it is
            // added to the box.
            mesh.getTransformTo(root, transformTemp);
            SwerveHelper.SetMatrix(ref trans, ref transformTemp);
            bool result = false;
            
            VertexBuffer buffer = mesh.getVertexBuffer();
            float[] scaleBias = new float[4];
            // scaleBias[0] is the position scale and scaleBias[1..3] are the x, y and z biases
            // that M3G applies to the stored integer positions.
            VertexArray positions = buffer.getPositions(scaleBias);
            int count = positions.getVertexCount();
            short[] components = new short[count * 3];
            positions.get(0, count, components);

            result = count > 0;
            for (int i = 0; i < count; ++i)
            {
                // Decodes each position as component * scale + bias. Example: component 100 with
                // scale 0.01 and x bias 2 gives x = 3.0.
                vec3 v = new vec3(components[i * 3 + 0] * scaleBias[0] + scaleBias[1],
                                    components[i * 3 + 1] * scaleBias[0] + scaleBias[2],
                                    components[i * 3 + 2] * scaleBias[0] + scaleBias[3]);
                v = trans.TransformFast(v);
                bounds.Add(v);
            }

            return result;
        }
    }
    
    //==============================================================================

    protected static void SeparateAnimationAppearances_r(Object3D obj)
    {
        if (obj != null)
        {
            Mesh m = obj as Mesh;
            if (m != null)
            {
                int submeshCount = m.getSubmeshCount();
                for (int i = 0; i < submeshCount; i++)
                {
                    Appearance appearance = m.getAppearance(i);
                    if (appearance != null)
                    {
                        appearance = (Appearance)appearance.duplicate();

                        Material material = appearance.getMaterial();
                        if (material != null)
                        {
                            appearance.setMaterial((Material)material.duplicate());
                        }

                        int layerIndex = 0;
                        Texture2D tex = appearance.getTexture(layerIndex);
                        // Texture layers are copied from 0 upward and the loop stops at the first
                        // layer with no texture.
                        while (tex != null)
                        {
                            appearance.setTexture(layerIndex, (Texture2D)tex.duplicate());
                            layerIndex++;
                            tex = appearance.getTexture(layerIndex);
                        }

                        // The new appearance replaces the shared one on this submesh. The source
                        // mesh keeps the original.
                        m.setAppearance(i, appearance);
                    }
                }

            }
            // Walks all references, reaching child nodes as well as appearance objects, so nested
            // meshes get their own copies too.
            int referencesCount = obj.getReferences(null);
            if (referencesCount > 0)
            {
                Object3D[] references = new Object3D[referencesCount];
                obj.getReferences(references);
                for (int i = 0; i < referencesCount; ++i)
                {
                    SeparateAnimationAppearances_r(references[i]);
                }
                references = null;
            }
        }
    }

    protected static void RemoveAnimationTracks_r(Object3D obj)
    {
        if (obj != null)
        {
            int numAnimationTracks = obj.getAnimationTrackCount();
            if (numAnimationTracks > 0)
            {
                // Tracks are collected first and removed afterwards. Removing inside the first
                // loop would shift the indexes and skip tracks.
                CVector<AnimationTrack> removableAnimationTracks = new CVector<AnimationTrack>();
                // remove all animation tracks
                for (int i = 0; i < numAnimationTracks; ++i)
                {
                    AnimationTrack track = obj.getAnimationTrack(i);
                    if (track != null)
                    {
                        removableAnimationTracks.AddElement(track);
                    }
                }

                for (int i = 0; i < removableAnimationTracks.Size(); ++i)
                {
                    obj.removeAnimationTrack(removableAnimationTracks.ElementAt(i));
                }
            }
            int referencesCount = obj.getReferences(null);
            if (referencesCount > 0)
            {
                Object3D[] references = new Object3D[referencesCount];
                obj.getReferences(references);
                for (int i = 0; i < referencesCount; ++i)
                {
                    RemoveAnimationTracks_r(references[i]);
                }
                references = null;
            }
        }
    }

    /// <summary>
    /// Walks source and destination side by side, giving the destination duplicates of the source's
    /// animation tracks. Only tracks whose controller has a non-zero user ID are copied; tracks
    /// with no controller or an ID of 0 are not reproduced.
    /// </summary>
    protected static void CopyAnimationTracks_r(Object3D sourceRoot, Object3D destRoot, CVector<int> renamedControllersIds, CVector<AnimationController> newControllers, int add)
	{
	    if (sourceRoot != null && destRoot != null)
	    {
	        int numAnimationTracks = sourceRoot.getAnimationTrackCount();
	        if (numAnimationTracks > 0)
	        {
	            // duplicate all animation tracks
	            for (int i = 0; i < numAnimationTracks; ++i)
	            {
	                AnimationTrack track = sourceRoot.getAnimationTrack(i);
	                if (track != null)
	                {
	                    AnimationController controller = track.getController();
	                    if (controller != null)
	                    {
	                        int controllerID = controller.getUserID();
	                        if (controllerID != 0)
	                        {
	                            AnimationTrack duplicatedTrack = (AnimationTrack)track.duplicate();
	                            destRoot.addAnimationTrack(duplicatedTrack);

	                            // The first track seen for a source controller ID creates the
	                            // copied controller, and later tracks with that ID reuse it.
	                            // Example with add = 100: controller 5 gets a copy with ID 105,
	                            // and every other track on controller 5 points to that same copy.
	                            int indexOfRenamedController = renamedControllersIds.IndexOf(controllerID);
	                            if (indexOfRenamedController == -1)
	                            {
	                                renamedControllersIds.AddElement(controllerID); 
	                                AnimationController duplicatedController = (AnimationController)controller.duplicate();
	                                duplicatedController.setUserID(controllerID + add);
	                                duplicatedTrack.setController(duplicatedController);
	                                newControllers.AddElement(duplicatedController);
	                            }
	                            else
	                            {
	                                duplicatedTrack.setController(newControllers.ElementAt(indexOfRenamedController));
	                            }
	                        }
	                    }
	                }
	            }
	        }
	        // procedure for childs (for groups)
	        {
	            // Child recursion runs only when both roots are Groups. Textures and skeletons
	            // passed in below are handled only by the track loop above.
	            Group sourceRootGroup = sourceRoot as Group;
	            Group destRootGroup = destRoot as Group;

	            if (sourceRootGroup != null && destRootGroup != null)
	            {
	                int sourceNumChilds = sourceRootGroup.getChildCount();
	                for (int i = 0; i < sourceNumChilds; ++i)
	                {
	                    Node sourceChild = sourceRootGroup.getChild(i);
	                    int sourceChildId = sourceChild.getUserID();
	                    Node destChild = null;
	                    // A destination child is matched by user ID first, taking the first child
	                    // with that ID. If the ID is 0 or has no match, the child at the same
	                    // index is used instead.
	                    if (sourceChildId != 0)
	                    {
	                        destChild = (Node)FindChild(destRootGroup, sourceChildId);
	                    }
	                    if (destChild == null)
	                    {
	                        destChild = destRootGroup.getChild(i);
	                    }
	                    if (sourceChild != null && destChild != null)
	                    {
	                        {   // same as previous procedure for child Group
	                            Group sGroup = sourceChild as Group;
	                            Group dGroup = destChild as Group;

	                            // A Group child is recursed into with the same shared controller
	                            // lists, so controller copies are shared across the whole
	                            // hierarchy.
	                            if (sGroup != null && dGroup != null)
	                            {
	                                CopyAnimationTracks_r(sGroup, dGroup, renamedControllersIds, newControllers, add);
	                            }
	                        }
	                        {
	                            // get mesh to animate
	                            Mesh sourceMesh = sourceChild as Mesh;
	                            Mesh destMesh = destChild as Mesh;
	                            if (sourceMesh != null && destMesh != null)
	                            {
	                                // copy texture animation tracks (uv rotation and translation)
	                                int numMaterials = sourceMesh.getSubmeshCount();
	                                for (int sub_i = 0; sub_i < numMaterials; ++sub_i)
	                                {
	                                    Appearance sourceAppearance = sourceMesh.getAppearance(sub_i);
	                                    Appearance destAppearance = destMesh.getAppearance(sub_i);
	                                    if (sourceAppearance != null && destAppearance != null)
	                                    {
	                                        // Only texture layer 0 of each submesh has its tracks
	                                        // copied, for UV animation.
	                                        Texture2D sourceTexture = sourceAppearance.getTexture(0);
	                                        Texture2D destTexture = destAppearance.getTexture(0);
	                                        if (sourceTexture != null && destTexture != null)
	                                        {
	                                            CopyAnimationTracks_r(sourceTexture, destTexture, renamedControllersIds, newControllers, add);
	                                        }
	                                    }
	                                }

	                                SkinnedMesh sourceSkinnedMesh = sourceMesh as SkinnedMesh;
	                                SkinnedMesh destSkinnedMesh = destMesh as SkinnedMesh;
	                                if (sourceSkinnedMesh != null && destSkinnedMesh != null)
	                                {
	                                    // A skinned mesh's skeleton is a separate Group, so it is
	                                    // walked explicitly to copy bone animation.
	                                    Group sourceSkeleton = sourceSkinnedMesh.getSkeleton();
	                                    Group destSkeleton = destSkinnedMesh.getSkeleton();
	                                    if (sourceSkeleton != null && destSkeleton != null)
	                                    {
	                                        CopyAnimationTracks_r(sourceSkeleton, destSkeleton, renamedControllersIds, newControllers, add);
	                                    }
	                                }
	                            }
	                        }
	                    }
	                }   
	            }
	        }
	    }   
    }

    //==============================================================================

    public static bool PickWithAngle(ref Group group, ref Camera camera, float angle, float x, float y, float z, RayIntersection ri)
    {
        Transform cameraToGroupTransform = new Transform();
        camera.getTransformTo(group, cameraToGroupTransform);

        // postRotate applies the rotation in camera space, so it turns the ray's direction
        // relative to the camera, while the ray's origin at the camera stays where it is.
        cameraToGroupTransform.postRotate(angle, x, y, z);
        
        float[] matrix = new float[16];
        cameraToGroupTransform.get(matrix);

        // In M3G's row-major layout, elements 3, 7 and 11 are the translation column: the camera's
        // origin expressed in group space.
        float ox = matrix[3];
        float oy = matrix[7];
        float oz = matrix[11];
        
        //this -> camera forward vector -> (0, 0, -1) negative
        float dx = -matrix[2];
        float dy = -matrix[6];
        float dz = -matrix[10];

        // A scope of -1 has every bit set, so pick tests nodes of every scope.
        return group.pick(-1, ox, oy, oz, dx, dy, dz, ri);
    }
}
