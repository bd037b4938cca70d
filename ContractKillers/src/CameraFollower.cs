/*
 * Moves a chase camera behind and above a moving master object. Each Update pulls the camera
 * origin toward a target point with a damped spring, whose acceleration is -omegaSq times the
 * offset minus beta times the speed relative to the master. Speed and origin are then advanced
 * with a semi-implicit Euler step. The look-at point either snaps to m_to in the master's frame or
 * follows it with its own spring, and the camera angles face from the origin to that point with
 * roll zeroed. SetMasterPos places the camera directly at rest, and the transform helpers export
 * the resulting pose.
 */
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class CameraFollower
{
  protected float m_dist;
  protected float m_height;

  /// <summary>
  /// Stiffness of the position spring, with m_beta as its damping.
  /// </summary>
  protected float m_omegaSq;
  protected float m_beta;

  /// <summary>
  /// Stiffness and damping of the look-at spring, used only when m_useSmoothTo is set.
  /// </summary>
  protected float m_omegaSqTo;
  protected float m_betaTo;

  /// <summary>
  /// Horizontal master speed above which, without m_useDir, the camera trails along the direction
  /// of motion.
  /// </summary>
  protected float m_farDist;
  /// <summary>
  /// Below this horizontal distance the radial pull is skipped, which avoids dividing by a length
  /// near zero.
  /// </summary>
  protected float m_epsilonDist;

  protected vec3 m_from;
  protected vec3 m_to;

  /// <summary>
  /// m_useDir places the camera along the m_from to m_to direction. m_useSmoothTo enables the
  /// look-at spring.
  /// </summary>
  protected bool m_useDir;
  protected bool m_useSmoothTo;

  protected vec3 m_origin;
  protected Angles m_angles;
  protected vec3 m_speed;

  protected vec3 m_originTo;
  protected vec3 m_speedTo;

  /// <summary>
  /// The defaults look two units forward from the master origin with distance and height 1. omegaSq
  /// is 4, which gives beta 4, and omegaSqTo is 12, which gives betaTo of about 6.93.
  /// </summary>
  public CameraFollower()
  {
    m_farDist = 2.5f;
    m_epsilonDist = (0.01f);

    m_useDir = true;
    m_useSmoothTo = false;

    m_to = Vectors.VEC3_FORWARD.Mul(2);
    m_from = Vectors.VEC3_ZERO;
    m_dist = 1;
    m_height = 1;
    m_origin = Vectors.VEC3_ZERO;
    m_speed = Vectors.VEC3_ZERO;
    m_originTo = Vectors.VEC3_ZERO;
    m_speedTo = Vectors.VEC3_ZERO;
    SetOmegaSq(4);
    SetOmegaSqTo(m_omegaSq * 3);
  }

  public vec3 ToVec()
  {
    return m_to;
  }

  public void SetToVec(ref vec3 value)
  {
    m_to = value;
  }

  public vec3 FromVec()
  {
    return m_from;
  }

  public void SetFromVec(ref vec3 value)
  {
    m_from = value;
  }

  public float Dist()
  {
    return m_dist;
  }

  public void SetDist(float value)
  {
    m_dist = value;
  }

  public float Height()
  {
    return m_height;
  }

  public void SetHeight(float value)
  {
    m_height = value;
  }

  public float OmegaSq()
  {
    return m_omegaSq;
  }

  /// <summary>
  /// beta = 2·sqrt(omegaSq) is critical damping, so the camera settles without overshooting. For
  /// example, 9 gives beta 6.
  /// </summary>
  public void SetOmegaSq(float value)
  {
    m_omegaSq = value;
    m_beta = 2 * MathLib.Sqrt(m_omegaSq);
  }

  public float OmegaSqTo()
  {
    return m_omegaSqTo;
  }

  public void SetOmegaSqTo(float value)
  {
    m_omegaSqTo = value;
    m_betaTo = 2 * MathLib.Sqrt(m_omegaSqTo);
  }

  public bool UseDir()
  {
    return m_useDir;
  }

  public void SetUseDir(bool value)
  {
    m_useDir = value;
  }

  public bool UseSmoothTo()
  {
    return m_useSmoothTo;
  }

  public void SetUseSmoothTo(bool value)
  {
    m_useSmoothTo = value;
  }

  public vec3 ToPos()
  {
    return m_originTo;
  }

  public void GetPos(ref Angles a, ref vec3 pos)
  {
    pos = m_origin;
    a = m_angles;
  }

  public void SetPos(ref Angles a, ref vec3 pos)
  {
    m_angles = a;
    m_origin = pos;
  }

  /// <summary>
  /// Places the camera and look-at point at their rest positions with zero speed, so the next
  /// Update starts without a spring kick.
  /// </summary>
  public void SetMasterPos(Angles masterVectors, vec3 masterOrigin)
  {
    Mat4x4 masterMat = new Mat4x4(masterVectors, masterOrigin);
    vec3 fromW = masterMat.TransformFast(m_from);
    vec3 toWDir = masterMat.RotateFast(m_to.Sub(m_from).Norm());

    m_origin.x = fromW.x - m_dist * toWDir.x;
    m_origin.y = fromW.y - m_dist * toWDir.y;
    m_origin.z = fromW.z + m_height;

    m_originTo = masterMat.TransformFast(m_to);
    m_speed = Vectors.VEC3_ZERO;
    m_speedTo = Vectors.VEC3_ZERO;
  }

  public void ResetSpeed()
  {
    m_speed = Vectors.VEC3_ZERO;
    m_speedTo = Vectors.VEC3_ZERO;
  }

  public vec3 Speed()
  {
    return m_speed;
  }

  public vec3 Origin()
  {
    return m_origin;
  }

  /// <summary>
  /// Converts the angles into basis vectors and forwards to the other overload.
  /// </summary>
  public void Update(float dt, ref Angles masterAngles, ref vec3 masterOrigin, ref vec3 masterSpeed)
  {
    Vectors vecs = new Vectors();
    Update(dt, masterAngles.ToVectors(ref vecs), ref masterOrigin, ref masterSpeed);
  }

  public void Update(float dt, Vectors masterVectors, ref vec3 masterOrigin, ref vec3 masterSpeed)
  {
    Mat4x4 masterMat = new Mat4x4(masterVectors, masterOrigin);

    float len;
    vec3 acceleration = new vec3();
    float acceleration2;

    vec3 fromW = masterMat.TransformFast(m_from);
    vec3 masterSpeed_ = new vec3(masterSpeed);

    vec3 toWDir;
    vec3 smooth;
    float d;
    vec3 toW;
    // The rest point is m_dist back from fromW along the master-rotated m_from to m_to direction
    // and m_height above it. z is up and the horizontal plane is x, y.
    if (m_useDir)
    {
      vec3 to = m_to.Sub(m_from);
      toWDir = masterMat.RotateFast(to.Norm());

      acceleration.x = -m_omegaSq * (m_origin.x - (fromW.x - m_dist * toWDir.x));
      acceleration.y = -m_omegaSq * (m_origin.y - (fromW.y - m_dist * toWDir.y));
      acceleration.z = -m_omegaSq * (m_origin.z - (fromW.z + m_height));
    }
    else
    {
      // len here is the master's horizontal speed, and dividing by it gives the unit direction of
      // motion.
      len = MathLib.Sqrt(masterSpeed_.x * masterSpeed_.x + masterSpeed_.y * masterSpeed_.y);
      if (len > m_farDist)
      {
        acceleration.x = -m_omegaSq * (m_origin.x - (fromW.x - m_dist * masterSpeed_.x / len));
        acceleration.y = -m_omegaSq * (m_origin.y - (fromW.y - m_dist * masterSpeed_.y / len));
        acceleration.z = -m_omegaSq * (m_origin.z - (fromW.z + m_height));
      }
      else
      {
        // When moving slowly, the camera keeps a horizontal distance of m_dist from fromW in
        // whatever direction it currently sits.
        smooth = m_origin.Sub(fromW);
        len = MathLib.Sqrt(smooth.x * smooth.x + smooth.y * smooth.y);
        if (len > m_epsilonDist)
        {
          // For example, with len 3, m_dist 1 and omegaSq 4, d is -8/3, so the horizontal pull
          // toward fromW has magnitude 8.
          d = -m_omegaSq * (len - m_dist) / len;
          acceleration.x = smooth.x * d;
          acceleration.y = smooth.y * d;
        }
        else
        {
          acceleration.x = acceleration.y = 0;
        }
        acceleration.z = -m_omegaSq * (smooth.z - m_height);
      }
    }


    {
      // Damping acts on speed relative to the master, so at rest the camera moves with the master
      // instead of lagging.
      vec3 smooth1 = m_speed.Sub(masterSpeed_);
      acceleration = acceleration.Sub(smooth1.Mul(m_beta));
      // Speed is updated first and origin uses the new speed, which is the semi-implicit Euler
      // order.
      m_speed = m_speed.Add(acceleration.Mul(dt));
      m_origin = m_origin.Add(m_speed.Mul(dt));

      toW = masterMat.TransformFast(m_to);

      // The look-at point follows m_to transformed into world space, with a spring of the same
      // form using omegaSqTo and betaTo.
      if (m_useSmoothTo)
      {
        vec3 smooth2 = m_originTo.Sub(toW);
        acceleration = smooth2.Mul(-m_omegaSqTo);

        vec3 smooth3 = m_speedTo.Sub(masterSpeed_);
        acceleration = acceleration.Sub(smooth3.Mul(m_betaTo));
        m_speedTo = m_speedTo.Add(acceleration.Mul(dt));

        m_originTo = m_originTo.Add(m_speedTo.Mul(dt));
      }
      else
      {
        // Without smoothing, the look-at point jumps to the target and takes the master's speed,
        // so turning smoothing on later starts from a consistent state.
        m_speedTo = masterSpeed_;
        m_originTo = toW;
      }

      // Angles face from the camera origin toward the look-at point with world up as reference,
      // and roll is forced to 0.
      m_angles = new Angles(m_originTo.Sub(m_origin).Norm(), Vectors.VEC3_UP);
      m_angles.roll = 0;
    }
  }

  public com.zenmetor.m3g.Transform ToCameraTransform(com.zenmetor.m3g.Transform @out)
  {
    return SwerveHelper.SetCameraTransform(@out, m_angles, m_origin);
  }

  public com.zenmetor.m3g.Transform ToObjectTransform(com.zenmetor.m3g.Transform @out)
  {
    return SwerveHelper.SetTransform(@out, m_angles, m_origin);
  }

  public void SetSwerveGraphicsCameraPos(ref Graphics3D graph3d, ref Camera camera)
  {
    SwerveHelper.SetCameraPos(ref graph3d, ref camera, ref m_angles, ref m_origin);
  }
}
