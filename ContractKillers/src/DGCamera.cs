/*
 * Drives a first-person scene camera: horizontal and vertical orientation angles, clamped to
 * limits, are layered on a saved base transform, together with a recoil kick, random wander sway,
 * a timed return to center, a slow-mode zoom and a shot sequence in which the camera follows a
 * bullet. The constructor runs Init and then ReInit, which save background projection data, the
 * base transform and the original FOV. moveForward and moveUpDown then edit that saved base rather
 * than the live camera. Update is meant to run once per frame with the elapsed milliseconds: it
 * advances the return to center, then exactly one of the bullet-follow effect, the recoil kick or
 * wandering, then the zoom, and last refreshes the frustum culler planes. updateTransform rebuilds
 * the live camera transform from the base every time, so any call that reaches it takes effect at
 * once. Several methods share the helper's temporary transform, so its contents hold only until
 * the next call that uses it.
 */
using com.zenmetor.m3g;

public class DGCamera
{

   

    // Constructor
    public DGCamera(com.zenmetor.m3g.Camera cam, float maxAngle, float maxVertAngle)
    {

        m_origin_cam_transform = new com.zenmetor.m3g.Transform();
        // The culler is built before Init runs, because Init refreshes its planes.
        m_frustum_culling = new FrustumCulling(cam);
        m_max_rot_angle = maxAngle;
        // The vertical limit includes the scope constant; for example, maxVertAngle 10 gives a
        // limit of 25 degrees.
        m_max_rot_angle_vert = maxVertAngle + CDH_SCOPE_MAX_VERT_ROT_ANGLE;

        // Init private vars
        m_shot_angle = 0;
        // A negative shot time means no recoil kick is running; Update and updateTransform both
        // apply the kick only while this is zero or more.
        m_shot_cur_time = -1;          // < 0 flags for finished
        m_shot_time = 0;
        // A FOV of -1 means unset, so ReInit's GetFOV reads the FOV from the camera projection,
        // and SetFOV sees a change and applies it.
        m_fov = -1;
        m_original_fov = -1;
        m_viewport_width = 1;          // Not NULL, just in case
        m_viewport_height = 1;
        m_is_shot_effect = false;
        m_shoot_effect_time_ms = 0;
        m_shoot_effect_cur_time_ms = 0;
        m_wander_max_dx = 0;
        m_wander_max_dy = 0;
        m_wander_desired_dx = 0;
        m_wander_desired_dy = 0;
        m_wander_x_time_ms = 0;
        m_wander_y_time_ms = 0;
        m_wander_x_cur_time_ms = 0;
        m_wander_y_cur_time_ms = 0;
        // With zero offsets and zero max wander, the first rebuild adds no sway.
        m_wander_cur_dx = 0;                    // Start params
        m_wander_cur_dy = 0;

        m_camera = cam;

        m_is_ignore_wander = false;

        m_bIsZoomEffect = false;
        // This copies the -1 sentinel; HandleZoomEffect overwrites it with the live FOV when a
        // zoom starts.
        m_oldFovForZoomEffect = m_fov;

        // Order matters: Init needs m_camera and the culler, and ReInit must follow it so that it
        // saves the camera's transform and FOV as the base values.
        Init(cam, maxAngle, maxVertAngle);
        ReInit();

    }
    //-----------------------------------------------------------------------------
    // cDGCamera::Dispose()
    //
    // Destructor
    //
    //-----------------------------------------------------------------------------
    public void Dispose()
    {

        // Restore original transform and FOV
        m_camera.setTransform(m_origin_cam_transform);
        // restoreView snaps the angles to zero through centerView(0), which rebuilds from the base
        // transform just restored, and then resets the FOV to the saved original.
        restoreView();

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::ReInit()
    //
    // Reinit cam, set the look to center, set orientation to normal, etc
    //
    //-----------------------------------------------------------------------------
    public void ReInit()
    {

        // Init private fields
        m_camera.getTransform(m_origin_cam_transform);    // Save original transform
        // GetFOV returns m_fov when it is positive and otherwise reads the projection, so on the
        // first call the camera's own FOV becomes the original; a later ReInit saves whatever FOV
        // is current, including a zoomed one.
        m_original_fov = GetFOV();        // Save original FOV
        // SetFOV does nothing when the value equals m_fov; on the first call it stores the FOV and
        // recomputes the background corner.
        SetFOV(m_original_fov);

        // The horizontal axis starts as Y, but every updateTransform overwrites it with the
        // camera's Z direction in world space.
        m_orientation.angle = 0.0f;
        m_prevFrameOrientationAngle = 0;
        m_prevFrameOrientationAngle_vert = 0;

        m_orientation.axis.x = 0.0f;
        m_orientation.axis.y = 1.0f;
        m_orientation.axis.z = 0.0f;

        m_orientation_vert.angle = 0.0f;

        // The vertical axis stays X; no method here changes it.
        m_orientation_vert.axis.x = 1.0f;
        m_orientation_vert.axis.y = 0.0f;
        m_orientation_vert.axis.z = 0.0f;

        // Clears any running return animation and the saved angles it would return to.
        m_returnToCenterDurationMS = 0;
        m_returnToCenterSpeedV = 0;
        m_returnToCenterSpeedH = 0;
        m_bIsInProgressToCenter = false;
        m_bIsInProgressToSavedPosition = false;

        m_savedAngleH = m_savedAngleV = 0;
    }



    //-----------------------------------------------------------------------------
    // cDGCamera::setHorOrientation() / setVertOrientation()
    //
    // Set camera's orientation within its range
    //
    //-----------------------------------------------------------------------------
    public void setHorOrientation(float range)
    {
        // Maps range 0..1 onto plus to minus half the limit, with no clamping: with a limit of 40,
        // range 0 gives 20 degrees, 0.5 gives 0 and 0.25 gives 10.
        range = 0.5f - range;
        m_orientation.angle = GetMaxRotAngle() * range;
        updateTransform();
    }

    public void setVertOrientation(float range)
    {
        // Same mapping as setHorOrientation, against the vertical limit.
        range = 0.5f - range;
        m_orientation_vert.angle = GetMaxVertRotAngle() * range;
        updateTransform();
    }


    //-----------------------------------------------------------------------------
    // cDGCamera::rotateLeft()
    //
    // Rotate camera left on specific angle [degree]
    //
    //-----------------------------------------------------------------------------
    public bool rotateLeft(float angle, bool ignoreConstraints = false)
    {
        // Blocked only by the timed return to center, in which case it returns false; a return to
        // the saved position does not block it.
        if (m_bIsInProgressToCenter)
            return false;

        // Positive horizontal angles are to the left, and rotateRight subtracts.
        m_orientation.angle += angle;

        bool result = false;
        // Only the upper bound is checked, since a left turn can only raise the angle. With a
        // limit of 30, an angle of 25 plus 10 gives 35, which is clamped to 30, and the method
        // returns false; an unclamped turn returns true.
        if (!ignoreConstraints && (m_orientation.angle > GetMaxRotAngle()))
        {
            m_orientation.angle = GetMaxRotAngle();
            result = true;
        }

        updateTransform();

        return !result;
    }



    //-----------------------------------------------------------------------------
    // cDGCamera::rotateRight()
    //
    // Rotate camera right on specific angle [degree]
    //
    //-----------------------------------------------------------------------------
    public bool rotateRight(float angle, bool ignoreConstraints = false)
    {
        if (m_bIsInProgressToCenter)
            return false;

        // Mirror of rotateLeft: subtracts, clamps at the negative limit and returns false when
        // clamped or blocked.
        m_orientation.angle -= angle;

        bool result = false;
        if (!ignoreConstraints && (m_orientation.angle < -GetMaxRotAngle()))
        {
            m_orientation.angle = -GetMaxRotAngle();
            result = true;
        }

        updateTransform();

        return !result;
    }



    //-----------------------------------------------------------------------------
    // cDGCamera::rotateUp()
    //
    // Rotate camera up on specific angle [degree]
    //
    //-----------------------------------------------------------------------------
    public bool rotateUp(float angle, bool ignoreConstraints = false)
    {
        if (m_bIsInProgressToCenter)
            return false;

        // Positive vertical angles are up; clamps at the positive vertical limit.
        m_orientation_vert.angle += angle;

        bool result = false;
        if (!ignoreConstraints && (m_orientation_vert.angle > GetMaxVertRotAngle()))
        {
            m_orientation_vert.angle = GetMaxVertRotAngle();
            result = true;
        }

        updateTransform();

        return !result;
    }



    //-----------------------------------------------------------------------------
    // cDGCamera::rotateDown()
    //
    // Rotate camera down on specific angle [degree]
    //
    //-----------------------------------------------------------------------------
    public bool rotateDown(float angle, bool ignoreConstraints = false)
    {
        if (m_bIsInProgressToCenter)
            return false;

        // Subtracts and clamps at the negative vertical limit.
        m_orientation_vert.angle -= angle;

        bool result = false;
        if (!ignoreConstraints && (m_orientation_vert.angle < -GetMaxVertRotAngle()))
        {
            m_orientation_vert.angle = -GetMaxVertRotAngle();
            result = true;
        }

        updateTransform();

        return !result;
    }


    //-----------------------------------------------------------------------------
    // cDGCamera::moveLocal()
    //
    // Move camera by DX, DY, DZ
    // Note - movements are local, relative params are dx, dy, dz!
    //
    //-----------------------------------------------------------------------------
    public void moveLocal(float dx, float dy, float dz)
    {
        // the co-ordinates of the origin
        float x = dx;
        float y = dy;
        float z = dz;

        // Rotate the camera first in XY  - 
        com.zenmetor.m3g.Transform camXY = new com.zenmetor.m3g.Transform();
        // A new transform is the identity, and get/set use a row-major 4x4, so indices 3, 7 and 11
        // are the translation column; this builds a pure offset.
        float[] matXY = new float[16];
        camXY.get(matXY);
        matXY[3] += x;
        matXY[7] += y;
        matXY[11] += z;
        camXY.set(matXY);

        Transform camXZ = new Transform();
        ((com.zenmetor.m3g.Transformable)((com.zenmetor.m3g.Node)m_camera).getParent()).getTransform(camXZ);
        Transform ll = new Transform();
        ((com.zenmetor.m3g.Transformable)m_camera).getTransform(ll);

        camXZ.postMultiply(ll);
        camXZ.postMultiply(camXY);

        float[] mat4xCamXZ = new float[16];
        camXZ.get(mat4xCamXZ);

        float newX = mat4xCamXZ[3];
        float newY = mat4xCamXZ[7];
        float newZ = mat4xCamXZ[11];

        // Only the parent's translation is replaced, so its rotation and scale are kept and the
        // camera node's own transform is left unchanged; the parent must be Transformable for
        // these casts.
        com.zenmetor.m3g.Transform res = new com.zenmetor.m3g.Transform();
        ((com.zenmetor.m3g.Transformable)((com.zenmetor.m3g.Node)m_camera).getParent()).getTransform(res);

        float[] mat4xfinalT = new float[16];
        res.get(mat4xfinalT);

        mat4xfinalT[3] = newX;
        mat4xfinalT[7] = newY;
        mat4xfinalT[11] = newZ;

        res.set(mat4xfinalT);
        ((com.zenmetor.m3g.Transformable)((com.zenmetor.m3g.Node)m_camera).getParent()).setTransform(res);


    }


    public void moveForward(float distance)
    {
        // Camera-space forward is negative Z.
        swvVector3D trVec = new swvVector3D(0, 0, -distance);

        // This is the helper's shared temporary, so any later user overwrites it.
        Transform finalR = App.DGH().m_tmp_transform;
        finalR.setIdentity();

        // Uses the same angle pair as updateTransform, with the horizontal axis it last computed,
        // so the step follows the current look direction.
        finalR.postRotate(m_orientation.angle, m_orientation.axis.x, m_orientation.axis.y, m_orientation.axis.z);
        finalR.postRotate(m_orientation_vert.angle, m_orientation_vert.axis.x,
            m_orientation_vert.axis.y, m_orientation_vert.axis.z);

        // Rotate the vector according to the current orientation
        DGHelper.TransformPoint(ref finalR, ref trVec);

        // Realy move
        m_origin_cam_transform.postTranslate(trVec.x, trVec.y, trVec.z);

    }

    public void moveUpDown(float distance)
    {
        // A positive distance translates along the base's local negative Y; the change appears at
        // the next rebuild.
        swvVector3D trVec = new swvVector3D(0, -distance, 0);

        // Really move
        m_origin_cam_transform.postTranslate(trVec.x, trVec.y, trVec.z);

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::centerView()
    //
    // Update the camera view, to return to center (normal) horiz and vert angles
    //
    //-----------------------------------------------------------------------------
    public void centerView(int durationMS)
    {

        // Save values for returning
        m_savedAngleH = m_orientation.angle;
        // These saved angles are what returnToSavedView and UpdateReturnToCenter restore.
        m_savedAngleV = m_orientation_vert.angle;

        // In case of no duration, just update the values
        if (durationMS <= 0)
        {
            // Update orientation
            m_orientation_vert.angle = 0;
            m_orientation.angle = 0;

            // Update transform
            updateTransform();

            return;
        }

        // Else - flags and values, will update later in Update() function
        m_returnToCenterDurationMS = durationMS;
        m_bIsInProgressToCenter = true;
        // Speeds are in degrees per ms. For example, an angle of 20 with a duration of 500 gives
        // 0.04, so after 250 ms the angle is 10, and UpdateReturnToCenter snaps it to 0 when the
        // duration runs out.
        m_returnToCenterSpeedV = (float)m_orientation_vert.angle / durationMS;
        m_returnToCenterSpeedH = (float)m_orientation.angle / durationMS;

    }

    public void returnToSavedView(int durationMS)
    {
        // Computes no speeds itself: UpdateReturnToCenter adds the speeds stored by the last timed
        // centerView and snaps to the saved angles when this duration runs out.
        m_returnToCenterDurationMS = durationMS;
        m_bIsInProgressToSavedPosition = true;

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::Shot()
    //
    // Added shot "wander" effect
    //
    //-----------------------------------------------------------------------------
    public void Shot(float angle, int time)
    {
        // The angle is the kick peak in degrees about X and the time is in ms; a current time of 0
        // makes Update take the recoil branch on later frames while no bullet-follow effect is
        // active.
        m_shot_angle = angle;
        m_shot_time = time;
        m_shot_cur_time = 0;
    }


    //-----------------------------------------------------------------------------
    // cDGCamera::Update()
    //
    // Update the camera transform, according to orientation
    //
    //-----------------------------------------------------------------------------
    public void Update(int timeElapsedMS)
    {
        // Update return to center if needed
        UpdateReturnToCenter(timeElapsedMS);

        // The bullet-follow effect takes priority, and while it runs neither the recoil kick nor
        // wandering advances.
        if (m_is_shot_effect)
        {
            // The effect ends on the frame after its time has been reached: the bullet node is
            // hidden and the cylinder node is shown. The camera keeps the effect's pose until a
            // later frame's branch calls updateTransform.
            if (m_shoot_effect_cur_time_ms >= m_shoot_effect_time_ms)
            {
                m_is_shot_effect = false;

                Group bulletGrp = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("bulletTransform"));
                Group cylinderGrp = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("Cylinder03Transform"));


                bulletGrp.setRenderingEnable(false);
                cylinderGrp.setRenderingEnable(true);

            }
            else
            {


                // Clamped so that the coefficient below stays within 0..1.
                m_shoot_effect_cur_time_ms += timeElapsedMS;
                if (m_shoot_effect_cur_time_ms >= m_shoot_effect_time_ms)
                    m_shoot_effect_cur_time_ms = m_shoot_effect_time_ms;

                // For example, 750 ms out of 1500 gives a coefficient of 0.5.
                float shootEffectCoef = (float)m_shoot_effect_cur_time_ms / m_shoot_effect_time_ms;

                // The camera moves from the start point along the trajectory vector, scaled by the
                // coefficient, with fixed offsets of 3 on each axis and on the start's z.
                swvVector3D vecMove = new swvVector3D((m_shot_effect_traject_vec.x - 3f) * shootEffectCoef + m_shot_effect_traject_start_point.x,
                                                      (m_shot_effect_traject_vec.y + 3f) * shootEffectCoef + m_shot_effect_traject_start_point.y,
                                                      (m_shot_effect_traject_vec.z + 3f) * shootEffectCoef + (m_shot_effect_traject_start_point.z + 3f));

                // The bullet leads the camera by 0.1 of its path, capped at 1; at a coefficient of
                // 0.5 it sits 0.6 of the way from start to end.
                float bulletCoef = (shootEffectCoef + 0.1f);
                if (bulletCoef > 1)
                    bulletCoef = 1;

                swvVector3D bulletMove = new swvVector3D((m_bullet_end_pos.x - m_bullet_start_pos.x) * bulletCoef + m_bullet_start_pos.x,
                                                         (m_bullet_end_pos.y - m_bullet_start_pos.y) * bulletCoef + m_bullet_start_pos.y,
                                                         (m_bullet_end_pos.z - m_bullet_start_pos.z) * bulletCoef + m_bullet_start_pos.z);



                m_camera.setTranslation(vecMove.x, vecMove.y, vecMove.z);

                Group bulletGrp = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("bulletTransform"));
                bulletGrp.setTranslation(bulletMove.x, bulletMove.y, bulletMove.z);

                Group world = App.DGH().getCSwerveGame().m_swerveWorld;

                // Scaling X and Z by -1 turns the camera half way round about Y.
                swvVector3D scale = new swvVector3D(-1, 1, -1);

                // A temporary group at the bullet's end point gives the alignment a target. It is
                // added to the world for the align call and removed in the same frame, and a new
                // one is made every frame.
                Group someGrup = new Group();
                someGrup.setTranslation(m_bullet_end_pos.x , m_bullet_end_pos.y , m_bullet_end_pos.z);
                world.addChild(someGrup);

                m_camera.setScale(scale.x, scale.y, scale.z);
                // The camera's Z axis is aimed at the temporary group's origin and its Y axis
                // follows the world's Z axis; align then applies this.
                m_camera.setAlignment(someGrup, Node.ORIGIN, world, Node.Z_AXIS);
                m_camera.align(bulletGrp);


                world.removeChild(someGrup);
            }

        }
        else if (m_shot_cur_time >= 0)
        {
            // Advances the kick, and updateTransform turns the elapsed time into the kick angle.
            m_shot_cur_time += timeElapsedMS;

            updateTransform();

            if (m_shot_cur_time > m_shot_time)
            {
                m_shot_cur_time = m_shot_time;
                // Setting -1 ends the kick, so the next frame goes back to wandering.
                m_shot_cur_time = -1;
            }
        }
        else
        {

            // Wander offsets are advanced before the rebuild that applies them.
            updateWander(timeElapsedMS);
            updateTransform();

        }

        // Zoom runs after whichever branch was taken, so FOV changes in every frame state.
        HandleZoomEffect(timeElapsedMS);

        // Planes are refreshed last, after both the transform and the FOV have been set for this
        // frame.
        m_frustum_culling.UpdatePlanes();

    }
    //-----------------------------------------------------------------------------
    // cDGCamera::SetFOV()
    //
    // Set camera Field Of View
    //
    //-----------------------------------------------------------------------------
    public void SetFOV(float fov)
    {

        // Skips equal values, so repeated calls cost nothing; the -1 sentinel makes sure the first
        // real value is applied.
        if (fov != m_fov)
        {
            #region Set FOV

            m_fov = fov;

            // Perspective dims
            float [] params_ = new float[4];

            // Get and change
            m_camera.getProjection(params_);
            // Only the FOV is replaced; the other three projection values read back are passed
            // through unchanged.
            m_camera.setPerspective(fov, params_[1], params_[2], params_[3]);

            #endregion

            #region Update Background

            // The culler depends on the projection, so its planes follow every FOV change.
            m_frustum_culling.UpdatePlanes();

            Transform tr = App.DGH().m_tmp_transform;

            m_camera.getProjection(tr);
            tr.invert();

            // The inverse projection maps the normalized corner (-1,-1,0) into camera space; this
            // is the current background corner, kept alongside the original one that Init saved.
            m_cur_bg_tlp.x = -1; m_cur_bg_tlp.y = -1; m_cur_bg_tlp.z = 0;
            DGHelper.TransformPoint(ref tr, ref m_cur_bg_tlp);

            #endregion
        }

    }
    //-----------------------------------------------------------------------------
    // cDGCamera::GetFOV()
    //
    // Get camera Field Of View
    //
    //-----------------------------------------------------------------------------
    public float GetFOV()
    {

        //  m_fov is zero only after a restart of application!

        if (m_fov > 0)
            return m_fov;

        // Get FOV
        // Perspective dims
        float[] inParams = new float[4];

        // Get 
        m_camera.getProjection(inParams);
        // Falls back to the projection's first parameter while m_fov is not positive.
        return inParams[0];

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::GetOriginalFOV()
    //
    // Get camera's original FOV parameter
    //
    //-----------------------------------------------------------------------------
    public float GetOriginalFOV()
    {

        // The FOV captured by the most recent ReInit.
        return m_original_fov;

    }

    //-----------------------------------------------------------------------------
    // cDGCamera::restoreView()
    //
    // Restore camera transform to be looking at center with original FOV
    //
    //-----------------------------------------------------------------------------
    public void restoreView(bool keepOrientationAndWandering = false)
    {

        // centerView(0) snaps both angles to zero and rebuilds immediately.
        if (!keepOrientationAndWandering)
            // The code has been moved here from DGFPSTargetController::restoreView() function
            // since user shooting views do not need to update the transformation matrix.
            centerView(0);      // Fixed crosshair position issue

        // Set wander to 0
        if (!keepOrientationAndWandering)
            SetWandering(0, 0, 0, 0);

        // Set orientation to 0
        if (!keepOrientationAndWandering)
        {
            // Zero-degree rotations only re-clamp the angles against the limits and rebuild; each
            // one returns early while a timed return to center is running.
            rotateLeft(0, false);
            rotateRight(0, false);
            rotateUp(0, false);
            rotateDown(0, false);
        }

        // The FOV is restored even when orientation and wandering are kept.
        SetFOV(m_original_fov);


    }


    //-----------------------------------------------------------------------------
    // cDGCamera::SetTargetPoint()
    //
    // Rotate cam orientation to look at the specific point on the screen
    //
    //-----------------------------------------------------------------------------
    public void SetTargetPoint(float x, float y)
    {
        // Get PointOn Near
        vec3 point = App.DGH().GetPointOnNear(x, y, m_camera);

        #region Horizontal param

        // Calculate horizintal angle in degrees
        float angleH = -Fixed.toFloat(Fixed.rad2grad(Fixed.atan(Fixed.toFixed(point.x / point.z))));

        // The angle is -atan(x/z) in degrees; for example, x/z = -1 gives atan -45, so angleH is
        // 45 and rotateRight(45) runs. These turns are relative to the current angle and clamped.
        if (angleH > 0)
            rotateRight(angleH);
        else
            rotateLeft(-angleH);
        #endregion

        #region Vertical param

        // Calculate vertical angle in degrees
        float angleV = -Fixed.toFloat(Fixed.rad2grad(Fixed.atan(Fixed.toFixed(point.y / point.z))));

        // Same rule vertically: a positive angle turns down and a negative one turns up.
        if (angleV > 0)
            rotateDown(angleV);
        else
            rotateUp(-angleV);

        #endregion

    }


    public void SetViewPortWidthAndHeight(float w, float h)
    {
        m_viewport_width = w;
        m_viewport_height = h;
    }

    //-----------------------------------------------------------------------------
    // cDGCamera::ShotEffect()
    //
    //  [Coordinates]:
    //      In : Screen Coords (If Left|Top|Bottom|Right are 0,0,0,0)
    //
    //-----------------------------------------------------------------------------
    public void ShotEffect(swvVector3D point)
    {
        // OpenGL <- Swerve hack
        float [] params2_ = new float[3];
        // The camera's local translation becomes the start of the fly-through.
        m_camera.getTranslation(params2_);
        m_shot_effect_traject_start_point = new swvVector3D(params2_[0], params2_[1], params2_[2]);

        // The helper fills the vector from the camera to the given world point.
        App.DGH().GetVectorFromNodeToWCSPoint(m_camera, point, ref m_shot_effect_traject_vec);

        m_bullet_end_pos = point;
        m_bullet_start_pos = (swvVector3D)m_shot_effect_traject_start_point;

        Transform tr = App.DGH().m_tmp_transform;

        m_camera.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld,tr);
        
        // The start position is run through the camera-to-world transform so that the bullet
        // starts from a world-space point.
        DGHelper.TransformPoint(ref tr, ref m_bullet_start_pos);

        float length = App.DGH().GetVectorLength(ref m_shot_effect_traject_vec);

        // Vectors longer than 1.2 are shortened by 2 units so that the camera stops short of the
        // point; a length of 10 gives a coefficient of 0.8, and so a length of 8.
        if (length > 1.2f)
        {
            float coef = (length - (float)2) / length;
                    m_shot_effect_traject_vec.x = m_shot_effect_traject_vec.x * coef;
                    m_shot_effect_traject_vec.y = m_shot_effect_traject_vec.y * coef;
                    m_shot_effect_traject_vec.z = m_shot_effect_traject_vec.z * coef;
        }

        // The effect lasts 1500 ms, and Update drives it from the next frame on.
        m_is_shot_effect = true;
        m_shoot_effect_time_ms = 1500;
        m_shoot_effect_cur_time_ms = 0;


        Group bulletGrp = (Group)App.DGH().getCSwerveGame().m_swerveWorld.find(DGHelper.getSwerveID("bulletTransform"));

        Group world = App.DGH().getCSwerveGame().m_swerveWorld;

        // The bullet is aimed once here along start-to-end, and Update afterwards only translates
        // it.
        swvVector3D finalVector = new swvVector3D(m_bullet_end_pos.x - m_bullet_start_pos.x,
                                                  m_bullet_end_pos.y - m_bullet_start_pos.y,
                                                  m_bullet_end_pos.z - m_bullet_start_pos.z);


        vec3 fVec = new vec3(finalVector); 


        DGHelper.AlignToVector(fVec, bulletGrp, world,false);
        
    }

    public bool IsShotEffectInProgress()
    {
        return m_is_shot_effect;
    }

    public void SetWanderngByActiveWeapon()
    {

        CDH_Weapon weapon = App.DGH().GetGamePlayManager().GetActiveWeapon();

        // CHECK returns false for a null weapon, and wandering is then left unchanged.
        if (!GlobalFunctions.CHECK(weapon != null, "Invalid weapon pointer"))
            return;

        // The weapon's single wander amount is used for both X and Y.
        SetWandering(weapon.wanderAmount(), weapon.wanderAmount(), weapon.wanderTimeXMS(), weapon.wanderTimeYMS());

    }

    //-----------------------------------------------------------------------------
    // cDGCamera::SetWandering()
    //
    //-----------------------------------------------------------------------------
    public void SetWandering(float dx,
                            float dy,
                            int time_x_ms,
                            int time_y_ms)
    {

        // Current times are set equal to the durations so that updateWander(1) steps past the end
        // of each cycle, which resets it and picks new random peaks. For example, with a time of
        // 2000, the current time becomes 2001, then 0, and a peak is chosen; this happens only
        // when a max is positive.
        m_wander_max_dx = dx;
        m_wander_max_dy = dy;
        m_wander_x_cur_time_ms = m_wander_x_time_ms = time_x_ms;
        m_wander_y_cur_time_ms = m_wander_y_time_ms = time_y_ms;

        // Do important update first
        updateWander(1);

        // Reset cur time
        m_wander_x_cur_time_ms = (int)com.zenmetor.shared.CRandGen.GetInstance().GetRandRange(0, time_x_ms);
        m_wander_y_cur_time_ms = (int)com.zenmetor.shared.CRandGen.GetInstance().GetRandRange(0, time_y_ms);

        // Start wandering desiring
        updateWander(0);



    }


    //-----------------------------------------------------------------------------
    // cDGCamera::GetFrustumCuller()
    //
    //-----------------------------------------------------------------------------
    public FrustumCulling GetFrustumCuller()
    {
        return m_frustum_culling;

    }

    //-----------------------------------------------------------------------------
    // cDGCamera::SetIgnoreWanderFlag()
    //
    //-----------------------------------------------------------------------------
    public void SetIgnoreWanderFlag(bool value)
    {
        m_is_ignore_wander = value;

        // Rebuilds at once so that turning sway on or off shows immediately.
        updateTransform(false);

    }

    //-----------------------------------------------------------------------------
    // cDGCamera::SetAngleH()
    //
    //-----------------------------------------------------------------------------
    public void SetAngleH(float angle, bool isConstrainsIgnored)
    {

        // Blocked during either return animation, unlike the rotate methods; the angle is applied
        // at the next rebuild unless clamping triggers one here.
        if (m_bIsInProgressToCenter || m_bIsInProgressToSavedPosition)
            return;

        m_orientation.angle = angle;

        if (!isConstrainsIgnored)
            CheckConstraints();

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::SetAngleV()
    //
    //-----------------------------------------------------------------------------
    public void SetAngleV(float angle, bool isConstrainsIgnored)
    {
        // Same rules as SetAngleH, for the vertical angle.
        if (m_bIsInProgressToCenter || m_bIsInProgressToSavedPosition)
            return;

        m_orientation_vert.angle = angle;

        if (!isConstrainsIgnored)
            CheckConstraints();

    }


    //-----------------------------------------------------------------------------
    // cDGCamera::GetAngleH()
    //
    //-----------------------------------------------------------------------------
    public float GetAngleH()
    {
        return m_orientation.angle;
    }


    //-----------------------------------------------------------------------------
    // cDGCamera::GetAngleV()
    //
    //-----------------------------------------------------------------------------
    public float GetAngleV()
    {
        return m_orientation_vert.angle;
    }


    //-----------------------------------------------------------------------------
    // cDGCamera::UpdateReturnToCenter()
    //
    // Return camera angles to default (0,0) in a smooth manner.
    // Called from Update().
    // Moved from SetOrientation() due to smooth on enter update (e.g. pause)
    //
    //-----------------------------------------------------------------------------
    public void UpdateReturnToCenter(int timeElapsedMS)
    {

        if (m_bIsInProgressToCenter)
        {

            // Both animations share this countdown. With 0.04 degrees per ms and a 16 ms frame,
            // 0.64 degrees is removed; when the countdown reaches zero, the angles snap exactly to
            // zero so that no float remainder is left.
            m_returnToCenterDurationMS -= timeElapsedMS;
            m_orientation_vert.angle -= (m_returnToCenterSpeedV * timeElapsedMS);
            m_orientation.angle -= (m_returnToCenterSpeedH * timeElapsedMS);

            if (m_returnToCenterDurationMS <= 0)
            {
                // Finish update
                m_orientation_vert.angle = 0;
                m_orientation.angle = 0;
                m_bIsInProgressToCenter = false;
            }

            // Update transform
            updateTransform();
        }

        // Adds the stored speeds back and snaps to the saved angles when the shared countdown
        // expires.
        if (m_bIsInProgressToSavedPosition)
        {
            m_returnToCenterDurationMS -= timeElapsedMS;
            m_orientation_vert.angle += (m_returnToCenterSpeedV * timeElapsedMS);
            m_orientation.angle += (m_returnToCenterSpeedH * timeElapsedMS);

            if (m_returnToCenterDurationMS <= 0)
            {
                // Finish update
                m_orientation_vert.angle = m_savedAngleV;
                m_orientation.angle = m_savedAngleH;
                m_bIsInProgressToSavedPosition = false;
            }

            // Update transform
            updateTransform();
        }


    }


    /// <summary>
    /// Scales the accuracy skill coefficient in updateWander's divisor.
    /// </summary>
    static int MAX_SKILL_LEVEL_ACCURACY_ENLARGE_COEF = 2;

    /// <summary>
    /// Multiplies every wander offset after the skill division.
    /// </summary>
    public static float CDH_SCOPE_STEADY_REDUCE_WANDER_COEF = 0.05f;

    /// <summary>
    /// Added to the vertical limit both in the constructor and in Init.
    /// </summary>
    public static float CDH_SCOPE_MAX_VERT_ROT_ANGLE      = 15;      // [degree]  This value depends on level

    /// <summary>
    /// Set by ReInit; restoreView and Dispose return the camera to this FOV.
    /// </summary>
    float m_original_fov;
    
    // Camera
    com.zenmetor.m3g.Camera m_camera = new com.zenmetor.m3g.Camera();

    // Private members

    // Original transform
    com.zenmetor.m3g.Transform m_origin_cam_transform = new com.zenmetor.m3g.Transform();
    // Orientation
    swvOrientation m_orientation = new swvOrientation();

    // Max angle of "free movement"
    float m_max_rot_angle;
    /// <summary>
    /// Already includes the scope constant.
    /// </summary>
    float m_max_rot_angle_vert;

    /// <summary>
    /// Angles as of the last updateTransform.
    /// </summary>
    float m_prevFrameOrientationAngle;
    float m_prevFrameOrientationAngle_vert;

    // Values saved on start of 'returnToCenter' process.
    // m_savedAngleH==0 and m_savedAngleV==0, if not in interactive conversation
    float m_savedAngleH, m_savedAngleV;

    // Orientation that follows hits
    swvOrientation m_orientation_vert = new swvOrientation();
    // Shot params
    float m_shot_angle;
    /// <summary>
    /// Kick duration; the current time is -1 while idle and otherwise counts up from 0.
    /// </summary>
    int m_shot_time;                            // [ms]
    int m_shot_cur_time;                        // [ms] Current shot time

    // Member variables
    float m_fov;

    float m_viewport_width;
    float m_viewport_height;


    /// <summary>
    /// Bullet-follow state, with its duration and progress in ms.
    /// </summary>
    bool m_is_shot_effect;
    int m_shoot_effect_time_ms;
    int m_shoot_effect_cur_time_ms;


    // Wander members

    // Desired wandering
    float m_wander_max_dx;
    float m_wander_max_dy;
    /// <summary>
    /// The current cycle's peak offset, between one tenth and the whole of the max.
    /// </summary>
    float m_wander_desired_dx;
    float m_wander_desired_dy;

    // Times of wandering
    int m_wander_x_time_ms;
    /// <summary>
    /// Cycle lengths in ms for each axis.
    /// </summary>
    int m_wander_y_time_ms;
    // Current state of wandering process
    int m_wander_x_cur_time_ms;
    int m_wander_y_cur_time_ms;
    // Params, with whitch wandering is done, but still needs to be restored
    float m_wander_cur_dx;
    /// <summary>
    /// Offsets in degrees that updateTransform applies as yaw (dx) and pitch (dy).
    /// </summary>
    float m_wander_cur_dy;

    // Shoot effect members

    swvVector3D m_shot_effect_traject_vec                              = new swvVector3D();
    /// <summary>
    /// Set by ShotEffect and read each frame by the bullet-follow branch.
    /// </summary>
    swvVector3D m_shot_effect_traject_start_point                      = new swvVector3D();

    com.zenmetor.shared.CRectangle m_original_bg_crop = new com.zenmetor.shared.CRectangle();
    /// <summary>
    /// Background crop and projected corner saved by Init; m_cur_bg_tlp is recomputed on every FOV
    /// change.
    /// </summary>
    swvVector3D m_original_bg_tlp  = new swvVector3D();
    swvVector3D m_cur_bg_tlp       = new swvVector3D();

    // Frustum Culler
    FrustumCulling m_frustum_culling;

    // When set to true, ignore all wander settings
    bool m_is_ignore_wander;

    // Variables for 'returnToCenter' feature
    int m_returnToCenterDurationMS;     // Duration of 'return' action
    float m_returnToCenterSpeedV;       // Speed of rotation during the action
    float m_returnToCenterSpeedH;
    /// <summary>
    /// Only one countdown serves both return animations.
    /// </summary>
    bool m_bIsInProgressToCenter;       // Current state
    bool m_bIsInProgressToSavedPosition; // Current state (Return to some saved orientation)

    swvVector3D m_bullet_start_pos = new swvVector3D();
    swvVector3D m_bullet_end_pos = new swvVector3D();

    bool m_bIsZoomEffect;
    /// <summary>
    /// The FOV to restore when slow mode ends.
    /// </summary>
    float m_oldFovForZoomEffect;
    float m_headShotCurrentFOV;
    /// <summary>
    /// Current zoom FOV and the floor it stops at, read from config in Init.
    /// </summary>
    float m_headShotEffectFOV;


    void Init(com.zenmetor.m3g.Camera cam, float maxAngle, float maxVertAngle)
    {
        // Get camera
        m_camera = cam;

        // Set max angle
        m_max_rot_angle = maxAngle;
        // Repeats the constructor's limit calculation, so both paths agree.
        m_max_rot_angle_vert = (maxVertAngle + CDH_SCOPE_MAX_VERT_ROT_ANGLE);

        #region Save background values

        // So we can calculate the changes needed for the background after an FOV change.
        Background bg = App.DGH().getCSwerveGame().m_swerveWorld.getBackground();

        // The background crop is captured before any FOV change.
        m_original_bg_crop.m_x  = bg.getCropX();
        m_original_bg_crop.m_y  = bg.getCropY();
        m_original_bg_crop.m_dx = bg.getCropWidth();
        m_original_bg_crop.m_dy = bg.getCropHeight();

        Transform tr = App.DGH().m_tmp_transform;

        // Same inverse-projection corner calculation as SetFOV, done here for the original FOV.
        m_camera.getProjection(tr);
        tr.invert();

        m_original_bg_tlp.x = -1; m_original_bg_tlp.y = -1; m_original_bg_tlp.z = 0;
        DGHelper.TransformPoint(ref tr, ref m_original_bg_tlp);

        m_cur_bg_tlp = m_original_bg_tlp;

        // Requires the culler that the constructor builds before calling Init.
        m_frustum_culling.UpdatePlanes();

        //hack  ; remove FLICKER
        bg.setColorClearEnable(false);
        #endregion

        // The floor FOV used by HandleZoomEffect.
        m_headShotEffectFOV = App.DGH().GetGameConfig().GetFloatValueByToken("HEAD_SHOT_EFFECT_FOV", true);

    }


    //-----------------------------------------------------------------------------
    // CDGCamera::updateTransform()
    //
    //-----------------------------------------------------------------------------
    void updateTransform(bool updateBackground = true)
    {
        // bkgFlag is set true here, so both guarded blocks run.
        bool bkgFlag = true;

        // finalR and wt2CamTrans below are the same shared object, so the axis must be computed
        // before setIdentity overwrites it.
        Transform finalR = App.DGH().m_tmp_transform;

        if (bkgFlag)
        {
            // Restore the original transform.
            m_camera.setTransform(m_origin_cam_transform);

            // Calculate the axis of rotation.
            // Get the transform from the origin to the camera (the view matrix).
            Transform wt2CamTrans = App.DGH().m_tmp_transform;
            App.DGH().getCSwerveGame().m_swerveWorld.getTransformTo(m_camera, wt2CamTrans);

            // Transform the camera's z axis unit vector into the world space to see where the
            // Z axis ends up after the view matrix is applied.
            swvVector3D vec1 = new swvVector3D(0, 0, 1);
            swvVector3D vec2 = new swvVector3D(0, 0, 0);

            // Transforming points "vec1" and "vec2" by transform "wt2CamTrans" in place.
            DGHelper.TransformPoint(ref wt2CamTrans, ref vec1);
            DGHelper.TransformPoint(ref wt2CamTrans, ref vec2);

            // The difference of the two transformed points cancels translation, leaving the image
            // of the camera Z direction as the horizontal rotation axis.
            m_orientation.axis.x = vec1.x - vec2.x;
            m_orientation.axis.y = vec1.y - vec2.y;
            m_orientation.axis.z = vec1.z - vec2.z;

            // Rotate the camera orientation.
            finalR.setIdentity();
            // The horizontal and vertical rotations sit to the left of the base, so they turn
            // about axes in the parent frame; the kick and wander below are multiplied after the
            // base, so they turn about the camera's own axes.
            finalR.postRotate(m_orientation.angle, m_orientation.axis.x, m_orientation.axis.y, m_orientation.axis.z);
            finalR.postRotate(m_orientation_vert.angle, m_orientation_vert.axis.x,
                  m_orientation_vert.axis.y, m_orientation_vert.axis.z);
            finalR.postMultiply(m_origin_cam_transform);
        }

        // Apply the shot effect if needed.
        if (m_shot_cur_time >= 0)     // Need to apply shot effect
        {
            swvOrientation shot_orientation = new swvOrientation();

            // The kick rises linearly over the first 10% of its time and falls linearly over the
            // remaining 90%. For example, with 500 ms and 4 degrees: 25 ms gives 2, 50 ms gives 4
            // and 275 ms gives 4 × (1 − 225/450) = 2.
            if (m_shot_cur_time < m_shot_time * 0.1)
            {
                shot_orientation.angle = (float)m_shot_angle * m_shot_cur_time / (m_shot_time * 0.1F);
            }
            else
            {
                float half = (float)m_shot_time * 0.9F;
                // The decay starts from the peak at 10% of the time and reaches 0 when the shot
                // ends.
                shot_orientation.angle = m_shot_angle * (1 - (m_shot_cur_time - m_shot_time * 0.1F) / half);                            
            }

            shot_orientation.axis.x = 1.0F;
            shot_orientation.axis.y = 0.0F;
            shot_orientation.axis.z = 0.0F;

            finalR.postRotate(shot_orientation.angle, shot_orientation.axis.x, shot_orientation.axis.y, shot_orientation.axis.z);

        }
        else if (!m_is_ignore_wander)         // Need to apply wandering only if they're not turned Off
        {
            // Sway applies only when a max is positive and no kick is running.
            if (m_wander_max_dx > 0 || m_wander_max_dy > 0)
            {
                swvOrientation wandering_orientation = new swvOrientation();

                wandering_orientation.angle = (float)m_wander_cur_dx;
                wandering_orientation.axis.x = 0.0F;
                wandering_orientation.axis.y = 1.0F;
                wandering_orientation.axis.z = 0.0F;

                finalR.postRotate(wandering_orientation.angle, wandering_orientation.axis.x, wandering_orientation.axis.y, wandering_orientation.axis.z);

                wandering_orientation.angle = (float)m_wander_cur_dy;
                wandering_orientation.axis.x = 1.0F;
                wandering_orientation.axis.y = 0.0F;
                wandering_orientation.axis.z = 0.0F;

                finalR.postRotate(wandering_orientation.angle, wandering_orientation.axis.x, wandering_orientation.axis.y, wandering_orientation.axis.z);

            }
        }

        // Final update.
        if (bkgFlag)
        {
            // Replaces the base set above with the full result.
            m_camera.setTransform(finalR);
        }

        //Save the current orientation angle for the next frame processing
        m_prevFrameOrientationAngle = m_orientation.angle;
        m_prevFrameOrientationAngle_vert = m_orientation_vert.angle;

    }



    float GetMaxRotAngle()
    {
        return m_max_rot_angle;
    }

    float GetMaxVertRotAngle()
    {
        return m_max_rot_angle_vert;
    }


    void CheckConstraints()
    {
        // update becomes false only when a clamp happens, and only then is the transform rebuilt.
        bool update = true;

        if (m_orientation.angle > GetMaxRotAngle())
        {
            m_orientation.angle = GetMaxRotAngle();
            update = false;
        }
        else if (m_orientation.angle < -GetMaxRotAngle())
        {
            m_orientation.angle = -GetMaxRotAngle();
            update = false;
        }

        // update Ver
        if (m_orientation_vert.angle > GetMaxVertRotAngle())
        {
            m_orientation_vert.angle = GetMaxVertRotAngle();
            update = false;
        }
        else if (m_orientation_vert.angle < -GetMaxVertRotAngle())
        {
            m_orientation_vert.angle = -GetMaxVertRotAngle();
            update = false;
        }


        // Update transform if needed
        if (!update)
            updateTransform();
    }



    //-----------------------------------------------------------------------------
    // CDGCamera::updateWander()
    //
    //-----------------------------------------------------------------------------
    void updateWander(int timeElapsedMS)
    {
        if (m_wander_max_dx > 0 || m_wander_max_dy > 0)
        {

            #region Update x dim

            // Each axis runs its own cycle. Past its end the cycle restarts at 0 with a new peak
            // of (1+k)/10 of the max, where k comes from GetRand(10); for example, k = 4 gives
            // half the max.
            m_wander_x_cur_time_ms += timeElapsedMS;

            if (m_wander_x_cur_time_ms > m_wander_x_time_ms)
            {
                // Finish one u-move, start another
                m_wander_x_cur_time_ms = 0;

                // New end point
                m_wander_desired_dx = ((float)(1 + com.zenmetor.shared.CRandGen.GetInstance().GetRand(10))) * m_wander_max_dx / 10;
            }

            // Normalised cur time
            float norm_x = m_wander_x_cur_time_ms / (float)m_wander_x_time_ms;

            // Calc new cur dx
            float angle = norm_x * 360;


            // The cycle fraction is scaled by 360 before the sine, so each cycle starts with a
            // zero offset.
            float t = Fixed.toFloat(Fixed.sin(Fixed.toFixed(angle)));
            m_wander_cur_dx = t * m_wander_desired_dx;


            #endregion

            #region Update y dim

            // Move y		
            m_wander_y_cur_time_ms += timeElapsedMS;
            if (m_wander_y_cur_time_ms > m_wander_y_time_ms)
            {
                // Finish one v-move, start another
                m_wander_y_cur_time_ms = 0;

                // New end point
                m_wander_desired_dy = ((float)(1 + com.zenmetor.shared.CRandGen.GetInstance().GetRand(10))) * m_wander_max_dy / 10;
            }

            // Normalised cur time
            float norm_y = m_wander_y_cur_time_ms / (float)m_wander_y_time_ms;

            // Calc new cur dy
            float angle1 = norm_y * 360;


            float t1 = Fixed.toFloat(Fixed.sin(Fixed.toFixed(angle1)));
            m_wander_cur_dy = t1 * m_wander_desired_dy;

            #endregion

            #region Skill_Accuracy influence

            // The divisor is 1 + 2 × skill coefficient + gear accuracy. With a skill of 0.5 and no
            // gear it is 2, so a raw offset of 10 becomes 10 / 2 × 0.05 = 0.25 degrees.
            float skillAccuracyCoeff = 1 + MAX_SKILL_LEVEL_ACCURACY_ENLARGE_COEF * App.DGH().GetGamePlayManager().GetPlayerData().GetSkillLevelCoef(CDH_PlayerData.skill_type_t.SKILL_ACCURACY) + App.DGH().GetPlayerData().getGearAccuracyHunt();    // This value should be 1.0f at least

            m_wander_cur_dx = m_wander_cur_dx / skillAccuracyCoeff * CDH_SCOPE_STEADY_REDUCE_WANDER_COEF;
            m_wander_cur_dy = m_wander_cur_dy / skillAccuracyCoeff * CDH_SCOPE_STEADY_REDUCE_WANDER_COEF;

            #endregion


            #region STEADY_REDUCE_WANDER_COEF influence

            // While steady is active, the configured coefficient, asserted to lie within 0..1,
            // shrinks the offsets further.
            if (App.DGH().getCSwerveGame().GetHUD().isSteadyActive())
            {
                float coef = App.DGH().GetGameConfig().GetFloatValueByToken("STEADY_REDUCE_WANDER_COEF",true);

                GlobalFunctions.ASSERT(coef >= 0 && coef <= 1, "Wrong steady coefficient");

                m_wander_cur_dx *= coef;
                m_wander_cur_dy *= coef;
            }

            #endregion
        }
    }

    float GetFOVX(float fov,float aspectRatio)
    {

        // Horizontal FOV from vertical: 2 × atan(tan(fov/2) × aspect), computed through
        // fixed-point helpers.
        float ratioX = Fixed.toFloat(Fixed.rad2grad(2 * Fixed.atan(
            (int)(Fixed.tan(Fixed.toFixed(fov / (float)2)) * aspectRatio))));
        
        return ratioX;
    }


    void HandleZoomEffect(int timeMS)
    {
        // On the first slow-mode frame the live FOV is saved; after that the FOV narrows by 100
        // degrees per second (1.6 for a 16 ms frame) until it reaches the configured floor.
        if (App.DGH().getCSwerveGame().IsSlowMode())
        {
            if (!m_bIsZoomEffect)
            {
                m_oldFovForZoomEffect = m_fov;
                m_bIsZoomEffect = true;

                m_headShotCurrentFOV = m_fov;
            }
            float fov_speed_hs = 100;

            m_headShotCurrentFOV -= (fov_speed_hs * timeMS)/1000;

            if (m_headShotCurrentFOV < m_headShotEffectFOV)
                m_headShotCurrentFOV = m_headShotEffectFOV;

            // set clipped FOV here
            SetFOV(m_headShotCurrentFOV);

        }
        else
        {
            //cancel zoom effect
            if (m_bIsZoomEffect)
            {
                // When slow mode ends, the saved FOV is restored once.
                m_bIsZoomEffect = false;
                SetFOV(m_oldFovForZoomEffect);
            }
        }

    }

    public void setOrientationByAngle(float angle)
    {
        // Sets the angle without clamping or checking the return flags, and rebuilds at once.
        m_orientation.angle = angle;
        updateTransform(false);
    }

    public float getOrientationAngle()
    {
        return m_orientation.angle;
    }

    //Get the vector towards camera is look
    //(e.g. camera is look to (0, 0, 1), we return (0, 0, 1) according to it's rotation
    public vec3 GetViewDirection()
    {
        // Row-major, so indices 2, 6 and 10 form the third column: the camera's local Z axis in
        // world coordinates, including any scale.
        com.zenmetor.m3g.Transform wt2CamTrans = new com.zenmetor.m3g.Transform();
        m_camera.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld, wt2CamTrans);

        float[] mat4x = new float[16];
        wt2CamTrans.get(mat4x);

        return (new vec3() { x = mat4x[2], y = mat4x[6], z = mat4x[10] });
    }

    public vec3 GetRightDirection()
    {
        com.zenmetor.m3g.Transform wt2CamTrans = new com.zenmetor.m3g.Transform();
        m_camera.getTransformTo(App.DGH().getCSwerveGame().m_swerveWorld, wt2CamTrans);

        float[] mat4x = new float[16];
        wt2CamTrans.get(mat4x);

        // Indices 0, 4 and 8 form the first column: the camera's local X axis in world
        // coordinates.
        return (new vec3() { x = mat4x[0], y = mat4x[4], z = mat4x[8] });
    }

    //-----------------------------------------------------------------------------
    // cDGCamera::GetScreenPosition()
    //
    // [PARAMS]:
    //   In        : x,y,z   - object position in world space
    //   Out       : pX,pY   - object's screen position in pixels
    //
    //-----------------------------------------------------------------------------

    public bool GetScreenPosition(ref int pX, ref int pY, ref vec3 pos3D)
    {

        // Assurs
        GlobalFunctions.ASSERT(pX != 0, "Pointer posX must be valid");
        GlobalFunctions.ASSERT(pY != 0, "Pointer posY must be valid");


        // The point goes world to camera to clip space, as the homogeneous vector (x, y, z, 1).
        Transform wt2CamTrans = new Transform();
        Transform projectTrans = new Transform();

        // camera.getProjection must be the same as projectTrans.get
        App.DGH().getCSwerveGame().m_swerveWorld.getTransformTo(m_camera, wt2CamTrans);
        m_camera.getProjection(projectTrans);

        float[] params1 = new float[] { pos3D.x, pos3D.y, pos3D.z, 1 };


        wt2CamTrans.transform(params1);


        projectTrans.transform(params1);

        float x_ = params1[0];
        float y_ = params1[1];
        float z_ = params1[2];
        float w_ = params1[3];

        // Only process points in front of camera
        if (z_ <= 0)
        {
            // Points with clip z of zero or less return false, leaving pX and pY unchanged.
            return false;
        }

        // Only process non virtual points
        if ((w_ < 0.000000000001f) && (w_ > -0.000000000001f))
        {
            // A w near zero would make the divide below blow up, so those points are rejected.
            return false;
        }

        // Converts to 0..1 with Y flipped. For example, normalized (0.5, 0.5) on a 480×320 screen
        // gives x 0.75 × 480 = 360 and y 0.25 × 320 = 80.
        x_ = x_ / w_ + 1;
        y_ = 1 - y_ / w_;

        x_ = x_ / 2;
        y_ = y_ / 2;

        int width = App.DGH().GetScreenWidth();
        int height = App.DGH().GetScreenHeight();

        float screenX = x_ * width;
        float screenY = y_ * height;

        // The cast truncates toward zero.
        pX = (int)screenX;
        pY = (int)screenY;


        return true;
    }
}
