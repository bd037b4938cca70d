/*
 * Stores a unit's route as up to 256 preallocated waypoints, optionally straightens it by sliding
 * interior points along their gate segments, and drives the attached CUnitBody along it one point
 * at a time. Points are added with AddWayPoint or AddGateWayPoint. CreateSmoothInfo must then
 * build the corner triples before Smooth can move any of them. Tick calls HandleMovement while
 * movement is enabled. HandleMovement walks the array from the last stored point down to index 0,
 * steering the body to each point and updating its cell when the reached point names one. On
 * reaching index 0 it turns movement off and notifies the body that the path is complete.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Path for NPC or hero
/// This class containes main path info
/// </summary>
public class CPath
{
    /// <summary>
    /// One waypoint. pos is where the body is steered. nextCellID, when not -1, is given to the
    /// body as its current cell once this point is reached. wasMoved is set once smoothing has
    /// repositioned the point. gatePoint holds the two ends of the segment the point may slide
    /// along during smoothing, and AddWayPoint sets both ends to zero.
    /// </summary>
    public class SPathPoint
    {
        public vec3 pos;
        public int nextCellID;
        public bool wasMoved;

        //Attributes assosiated with gates
        public vec3[] gatePoint = new vec3[2];
    }

    /// <summary>
    /// A corner formed by three consecutive waypoints. The fields are references into m_pathData,
    /// so moving pThis moves the real waypoint, and neighbouring corners that share it see the new
    /// position.
    /// </summary>
    public class SSmoothPoint
    {
        public SPathPoint pPrev;
        public SPathPoint pThis;
        public SPathPoint pNext;

        public float angleCoef;

        public void CalcAngleCoef()
        {
            // If any of the three references is null, the previous angleCoef is left unchanged.
            if (false == GlobalFunctions.CHECK(
                (null != pPrev) && (null != pThis) && (null != pNext),
                "Invalid path point's pointer(s)"))
                return;

            vec3 lhs, rhs;
            vec3 delta = pPrev.pos - pThis.pos;
            lhs = delta.Norm();
            rhs = (pNext.pos - pThis.pos).Norm();

            // angleCoef is the cosine of the corner angle, taken from the unit vectors pointing
            // from pThis to pPrev and to pNext. Example: prev (-1,0,0), this (0,0,0) and next
            // (1,0,0) give -1 for a straight line, next (0,1,0) gives 0 for a right angle, and a
            // full reversal gives 1.
            angleCoef = lhs.Dot(rhs);
            
        }
    }

    /// <summary>
    /// Capacity of each preallocated array; adds and smoothing stop with a failed CHECK at this
    /// count.
    /// </summary>
    const int PATH_LENGTH = 256;
    /// <summary>
    /// Smooth runs at most this many rounds per corner, so 10 corners allow 30 rounds.
    /// </summary>
    const int SMOOTH_ROUND_COUNT = 3;
    /// <summary>
    /// Arrival radius in world units used by DidBodyReachNextPoint.
    /// </summary>
    const float DISTANCE_TRESHOLD = 0.5f;
    int m_pathLength;
    int m_pathSmoothLength;

    SPathPoint[] m_pathData = new SPathPoint[PATH_LENGTH];
    SSmoothPoint[] m_pathSmooth = new SSmoothPoint[PATH_LENGTH];
    float m_speed;
    /// <summary>
    /// Index of the waypoint the body last reached. The body is steered towards index m_passedPoint
    /// - 1, so travel runs from the end of m_pathData towards index 0.
    /// </summary>
    int m_passedPoint;

    /// <summary>
    /// When true, the next HandleMovement sets m_passedPoint to the last stored point; it is set by
    /// the constructor and cleared after that first recalculation.
    /// </summary>
    bool m_bIsNeedRecalculate;
    bool m_bIsMovementEnable;
    CUnitBody m_pUnitBody;

    /// <summary>
    /// Cells the path crosses, kept separately from the waypoints and filled through AddCell.
    /// </summary>
    int[] m_pathCellID = new int[PATH_LENGTH];
    int m_pathCellCount;

    /// <summary>
    /// Handed to the body as its current special point when the path completes; it is -1 after
    /// construction and after Clear.
    /// </summary>
    int m_specialPointDestinationID;

    /// <summary>
    /// get parent body
    /// </summary>
    public CUnitBody GetBody()
    {
        return m_pUnitBody;
    }

    /// <summary>
    /// Set speed (meter per second)
    /// </summary>
    public void SetSpeed(float speed)
    {
        m_speed = speed;
    }

    /// <summary>
    /// Get speed (meter per second)
    /// </summary>
    /// <returns></returns>
    public float GetSpeed()
    {
        return m_speed;
    }

    /// <summary>
    /// Enable reset status
    /// If enabled speed is non zero and NPC/hero will be moving
    /// </summary>
    public void MovementEnable(bool isEnabled)
    {
        m_bIsMovementEnable = isEnabled;
    }

    /// <summary>
    /// Set destination point
    /// </summary>
    /// <param name="id"></param>
    public void SetDestinationPointID(int id)
    {
        m_specialPointDestinationID = id;
    }

    /// <summary>
    /// Get destination point
    /// </summary>
    public int GetDestinationPointID()
    {
        return m_specialPointDestinationID;
    }

    /// <summary>
    /// Get count of cells in the path
    /// This cells (floor planes) will be in use during movement
    /// </summary>
    public int GetCellCount()
    {
        return m_pathCellCount;
    }

    /// <summary>
    /// The convinient way of finding is out is the path need to be smoothed is to get smooth cells count
    /// </summary>
    public bool IsNeedToBeSmoothed()
    {
        // True only after CreateSmoothInfo has found at least one interior point, which needs
        // three or more waypoints.
        return m_pathSmoothLength > 0;
    }

    public CPath()
    {
        int i;
        // Every point and corner object is allocated up front, so adding points and building
        // corners only overwrite fields, and Clear only resets counters.
        for (i = 0; i < m_pathData.Length; ++i)
        {
            m_pathData[i] = new SPathPoint();
        }

        for (i = 0; i < m_pathSmooth.Length; ++i)
        {
            m_pathSmooth[i] = new SSmoothPoint();
        }

        m_pathLength = 0;
        m_pathSmoothLength = 0;
        m_speed = 0;
        m_passedPoint = 0;
        m_bIsNeedRecalculate = true;
        m_bIsMovementEnable = true;
        m_pUnitBody = null;
        m_pathCellCount = 0;
        m_specialPointDestinationID = -1;
    }

    /// <summary>
    /// Set parent of path of unit. Tracking via path the UnitBody has to move along the way
    /// </summary>
    public void SetBody(ref CUnitBody pUnitBody)
    {
        // A null body fails the CHECK, and the previously set body is kept.
        if (false == GlobalFunctions.CHECK(
            null != pUnitBody, "Pointer must valid"))
            return;

        m_pUnitBody = pUnitBody;
    }

    /// <summary>
    /// moving according to the way
    /// </summary>
    public void Tick(int timeMS)
    {
        // HandleMovement turns movement off itself when the last point is reached, so
        // MovementEnable(true) is needed before a new path is followed.
        if (m_bIsMovementEnable)
            HandleMovement(timeMS);
    }

    /// <summary>
    /// Clear the path, cells attributes
    /// </summary>
    public void Clear()
    {
        // The point objects keep their old fields; the next AddGateWayPoint calls overwrite them.
        m_pathLength = 0;
        m_pathCellCount = 0;
        m_specialPointDestinationID = -1;
    }

    /// <summary>
    /// Add cell ID which is passed on the way
    /// </summary>
    public bool AddCell(int id)
    {
        // Returns false and stores nothing once 256 cells are held.
        if (false == GlobalFunctions.CHECK(m_pathCellCount < PATH_LENGTH,
            "Path cell conteiner overflow"))
            return false;

        m_pathCellID[m_pathCellCount] = id;
        ++m_pathCellCount;

        return true;
    }

    /// <summary>
    /// Return ID cell of given local id
    /// Local id contains in [0, m_pathCellCount)
    /// </summary>
    public int GetCellID(int id)
    {
        // An out-of-range index fails the CHECK and yields -1.
        if (false == GlobalFunctions.CHECK(
            id >= 0 && id < m_pathCellCount, "Wrong id"))
            return -1;

        return m_pathCellID[id];
    }

    public  bool AddWayPoint(vec3 pos, int nextCellID)
    {
        // A plain waypoint gets zero vectors for both gate ends.
        vec3 zero = new vec3(0, 0, 0);

        return AddGateWayPoint(ref pos, nextCellID, ref zero, ref zero);
    }

    /// <summary>
    /// Add new point on the way
    /// </summary>
    public bool AddGateWayPoint(ref vec3 pos,  int nextCellID, ref vec3 pointA, ref vec3 pointB)
    {
        // When 256 points are stored, the call returns false and the point is dropped.
        if (false == GlobalFunctions.CHECK(m_pathLength < PATH_LENGTH,
            "Path container overflow"))
            return false;

        m_pathData[m_pathLength].pos = pos;
        m_pathData[m_pathLength].nextCellID = nextCellID;

        m_pathData[m_pathLength].gatePoint[0] = pointA;
        m_pathData[m_pathLength].gatePoint[1] = pointB;

        // A reused slot may still carry wasMoved from an earlier smoothing, so it is reset here.
        m_pathData[m_pathLength].wasMoved = false;

        ++m_pathLength;

        return true;
    }

    /// <summary>
    /// Slides pThis along its gate line to where the straight line from pPrev to pNext crosses it,
    /// or to the nearer gate end if the crossing lies outside the gate. Returns true only if the
    /// position changed.
    /// </summary>
    private bool SmoothPoint(ref SSmoothPoint pPoint)
    {
        if (false == GlobalFunctions.CHECK(null != pPoint,
            "Onvalid SSmoothPoint pointer"))
            return false;

        vec3 oldPos = pPoint.pThis.pos;
        vec3 curNormal = new vec3(0, 0, 1);
        // Crossing the z axis with pPrev - pNext gives a horizontal normal of the vertical plane
        // that contains the pPrev–pNext line.
        vec3 normalToLine = curNormal.Cross(pPoint.pPrev.pos - pPoint.pNext.pos);

        vec3 gateDirection = pPoint.pThis.gatePoint[0] - pPoint.pThis.gatePoint[1];

        // The gate line is gatePoint[0] + t * gateDirection. Requiring normalToLine · (point -
        // pPrev) = 0 gives t = normalToLine · (pPrev - gatePoint[0]) / normalToLine ·
        // gateDirection.
        float nom = normalToLine.x * (pPoint.pPrev.pos.x - pPoint.pThis.gatePoint[0].x)
            + normalToLine.y * (pPoint.pPrev.pos.y - pPoint.pThis.gatePoint[0].y)
            + normalToLine.z * (pPoint.pPrev.pos.z - pPoint.pThis.gatePoint[0].z);

        float denom = normalToLine.x * gateDirection.x
            + normalToLine.y * gateDirection.y
            + normalToLine.z * gateDirection.z;
                
        // A zero denominator means the gate is parallel to that plane or degenerate, and the point
        // is left unmoved and unflagged.
        if (denom == 0)
            return false; // IMPOSSIBLE!!

        float t = nom / denom;

        vec3 intersect = pPoint.pThis.gatePoint[0] + gateDirection * t;
        vec3 tangent = intersect - pPoint.pPrev.pos;

        vec3 deltaA = pPoint.pThis.gatePoint[0] - pPoint.pPrev.pos;
        vec3 deltaB = pPoint.pThis.gatePoint[1] - pPoint.pPrev.pos;

        vec3 testA = deltaA.Cross(tangent);
        vec3 testB = deltaB.Cross(tangent);

        // Opposite z signs put the two gate ends on opposite sides of the line from pPrev through
        // the intersection, so the crossing lies inside the gate. Example: pPrev (0,0,0), pNext
        // (4,0,0) and a gate from (2,-1,0) to (2,3,0) give t = -0.25 and an intersection at
        // (2,0,0). The z values are 2 and -6, so the point moves to (2,0,0).
        if (testA.z * testB.z < 0)
        {
            pPoint.pThis.pos = intersect;
        }
        else
        {
            vec3 check0 = pPoint.pThis.gatePoint[0] - intersect;
            vec3 check1 = pPoint.pThis.gatePoint[1] - intersect;

            // Squared distances pick the nearer gate end; on a tie gatePoint[1] is used.
            float dotA = check0.Dot(check0);
            float dotB = check1.Dot(check1);

            if (dotA < dotB)
            {
                pPoint.pThis.pos = pPoint.pThis.gatePoint[0];
            }
            else
            {
                pPoint.pThis.pos = pPoint.pThis.gatePoint[1];
            }
        }
        
        // wasMoved is set even when the snapped position equals the old one, so Smooth still
        // recomputes this corner's angle.
        pPoint.pThis.wasMoved = true;

        return (false == CGameAIMap.IsPositionTheSame(ref oldPos, ref pPoint.pThis.pos));
    }

    public  void CreateSmoothInfo()
    {
        if (false == GlobalFunctions.CHECK(
            m_pathLength < PATH_LENGTH, "Too long path"))
            return;

        m_pathSmoothLength = 0;
        // Builds one corner per interior waypoint, at indices 1 to m_pathLength - 2. Five
        // waypoints give three corners, and fewer than three waypoints give none.
        for (int i = 1; i < m_pathLength - 1; ++i)
        {
            if (false == GlobalFunctions.CHECK(
                m_pathSmoothLength < PATH_LENGTH, "Too long path"))
                return;

            m_pathSmooth[m_pathSmoothLength].pPrev = m_pathData[i - 1];
            m_pathSmooth[m_pathSmoothLength].pThis = m_pathData[i];
            m_pathSmooth[m_pathSmoothLength].pNext = m_pathData[i + 1];

            ++m_pathSmoothLength;
        }
    }

    public  void Smooth()
    {
        // Needs CreateSmoothInfo to have built at least one corner; otherwise nothing is smoothed.
        if (false == GlobalFunctions.CHECK(
            (m_pathSmoothLength > 0) && (m_pathSmoothLength < PATH_LENGTH),
            "Wrong smooth point's count"))
            return;

        int i;
        for (i = 0; i < m_pathSmoothLength; ++i)
        {
            m_pathSmooth[i].CalcAngleCoef();
        }

        // With a single corner there is no order to choose from, so it is smoothed once.
        if (1 == m_pathSmoothLength)
        {
            SmoothPoint(ref m_pathSmooth[0]);
            return;
        }

        SPathPoint pPrev = null;
        // Each round moves at most one point: the first corner in sorted order whose point
        // actually changes position.
        for (int k = 0; k < m_pathSmoothLength * SMOOTH_ROUND_COUNT; ++k)
        {
            // Only the live prefix is sorted. Null-pThis slots would go last, and
            // live entries come in ascending angleCoef, straightest corner first.
            Array.Sort<SSmoothPoint>(m_pathSmooth, 0, m_pathSmoothLength,
                Comparer<SSmoothPoint>.Create(CompareTwoPathPoint));

            for (i = 0; i < m_pathSmoothLength; ++i)
            {
                // The corner holding the point moved in the previous round is passed over. Because
                // of the extra increment, the entry sorted right after it is passed over too.
                if (m_pathSmooth[i].pThis == pPrev)
                {
                    ++i;
                    continue;
                }

                if (SmoothPoint(ref m_pathSmooth[i]))
                {
                    pPrev = m_pathSmooth[i].pThis;

                    // Angles are refreshed for every corner whose own point has been moved so far,
                    // before the next round re-sorts.
                    for (int j = 0; j < m_pathSmoothLength; ++j)
                    {
                        if (m_pathSmooth[j].pThis.wasMoved)
                            m_pathSmooth[j].CalcAngleCoef();
                    }

                    break;
                }
            }
        }
    }

    private void HandleMovement(int timeMS)
    {
        if (false == GlobalFunctions.CHECK(null != m_pUnitBody, "Invalid UnitBody pointer"))
            return;

        // There is no movement without stored points, or with a zero or negative speed.
        if (m_pathLength <= 0 || m_speed <= 0)
            return;

        if (m_bIsNeedRecalculate)
        {
            // Traversal starts at the last stored point, so the body is first steered to index
            // m_pathLength - 2.
            CaclNextStep(m_pathLength - 1);
            m_bIsNeedRecalculate = false;
        }

        // At index 0, MakeStep returns without steering and movement is turned off. The body then
        // receives the destination special point ID, followed by SetExactlyToPoint and
        // OnPathComplete.
        if (m_passedPoint == 0)
        {
            MakeStep();
            MovementEnable(false);

            if (null != m_pUnitBody)
            {
                m_pUnitBody.SetCurrentSpecialPointID(m_specialPointDestinationID);
                m_pUnitBody.SetExactlyToPoint();
                m_pUnitBody.OnPathComplete();
            }
        }
        else
        {
            MakeStep();
            // Trace for three points: start at 2 and steer to 1. On arrival m_passedPoint becomes
            // 1 and point 1's cell is applied, then the body is steered to 0. On the next arrival
            // it becomes 0, and the following tick completes the path.
            if (DidBodyReachNextPoint())
            {
                CaclNextStep(m_passedPoint - 1);
                // A nextCellID of -1 leaves the body's cell unchanged.
                if (m_passedPoint >= 0 && -1 != m_pathData[m_passedPoint].nextCellID)
                    m_pUnitBody.SetCurrentCellID(m_pathData[m_passedPoint].nextCellID);
            }
        }
    }

    private  void CaclNextStep(int pointIndex)
    {
        m_passedPoint = pointIndex;
    }

    private  void MakeStep()
    {
        // The target is the next point in travel order. At m_passedPoint 0 there is none, and the
        // body is not touched.
        int i = m_passedPoint - 1;
        GlobalFunctions.ASSERT(null != m_pUnitBody, "Invalid CUnitBody pointer");

        if (i < 0)
            return;

        vec3 newDir = m_pathData[i].pos;
        // The target position, not a direction, is passed together with the current speed.
        m_pUnitBody.SetMovementParam(newDir, m_speed);        
    }

    private bool DidBodyReachNextPoint()
    {
        int i = m_passedPoint - 1;
        GlobalFunctions.ASSERT((i >= 0), "algorithm works wrong. At this stage path has to be non zero");

        vec3 curPos = m_pathData[i].pos;
        vec3 nextPos = m_pUnitBody.GetWorldPosition();

        vec3 dir = curPos - nextPos;
        // Example: a body 0.3 units off the target on both x and y is about 0.42 away, under 0.5,
        // so it counts as arrived.
        float t = dir.Len();

        return t < DISTANCE_TRESHOLD;
    }

    /// <summary>
    /// Corners without a pThis sort after all others and compare equal to each other; the rest are
    /// ordered by ascending angleCoef.
    /// </summary>
    internal static int CompareTwoPathPoint(object pLhs, object pRhs)
    {
        var lhs = (CPath.SSmoothPoint)pLhs;
        var rhs = (CPath.SSmoothPoint)pRhs;

        if (null == rhs.pThis) // valid case
        {
            if (lhs.pThis != null)
                return -1;

            return 0;
        }

        if (null == lhs.pThis) // valid case
        {
            if (rhs.pThis != null)
                return 1;

            return 0;
        }

        return lhs.angleCoef.CompareTo(rhs.angleCoef);
    }


    /// <summary>
    /// Test functions. Draw the way on the map
    /// </summary>
    public void Render(CAuxRender pAuxRender)
    {
        if (false == GlobalFunctions.CHECK(null != pAuxRender,
            "Invalid pointer to CAuxRender"))
            return;

        // Draws m_pathLength - 1 segments between consecutive points, in stored order.
        for (int i = 0; i < m_pathLength - 1; ++i)
            pAuxRender.DrawLine(
                ref m_pathData[i].pos,
                ref m_pathData[i + 1].pos,
                0.3f,
                Consts.COLOR_GREEN.color);
    }
}
