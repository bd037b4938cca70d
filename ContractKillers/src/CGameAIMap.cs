using System.Collections.Generic;
using com.zenmetor.m3g;
using com.zenmetor.shared;

/// <summary>
/// Walking map of a hunt location, read from dummies of the location's world (Z is up):
/// - cells: convex floor polygons "mapcell_NNTransform" (cell id NN-1); each cell's corners are the
///   dummies "mapcell_NN_MMTransform", MM = 01, 02, ... in order around the polygon. Two cells whose
///   edges have the same two corners are joined by that edge (a gate); any other edge is a wall.
/// - points: "mappoint_NNTransform" (point id NN-1) with the user parameters "type" (EPointType),
///   "cell" (id of the cell it stands in) and, for attack points, "camera" (index of the camera it
///   is used with, as GetCurrCamId gives it), "hide" (EHideBehaviour) and "safe" (1 = cover).
/// Both lists are read in order until the first missing number.
/// </summary>
public class CGameAIMap
{
    public enum EHideBehaviour
    {
        HIDE_BEHAVIOUR_NONE = 0,
        HIDE_BEHAVIOUR_LEFT = 1,
        HIDE_BEHAVIOUR_RIGHT = 2,
        HIDE_BEHAVIOUR_UP = 3
    }

    public enum EPointType
    {
        POINT_TYPE_PATH = 0,    // civilians walk between these
        POINT_TYPE_SWARM = 1,   // units appear here
        POINT_TYPE_ATTACK = 2,  // units shoot at the player from here
        POINT_TYPE_EXIT = 3     // units leave the location here
    }

    public const int NON_EXIST_POINT = -1;

    /// <summary>
    /// Metres. Two positions closer than this are the same position.
    /// </summary>
    private const float SAME_POSITION_DISTANCE = 0.01f;

    private class SCell
    {
        public vec3[] corners;
        public vec3 center;
        public CVector<SGate> gates = new CVector<SGate>();
        public CVector<int> walls = new CVector<int>(); // index of the first corner of each wall edge
    }

    private class SGate
    {
        public int cellID;     // the cell on the other side
        public vec3 pointA;
        public vec3 pointB;
        public vec3 middle;
    }

    private class SPoint
    {
        public vec3 pos;
        public int cellID;
        public EPointType type;
        public int cameraID;
        public EHideBehaviour hide;
        public bool isSafe;
    }

    private CVector<SCell> m_cells = new CVector<SCell>();
    private CVector<SPoint> m_points = new CVector<SPoint>();
    /// <summary>
    /// Point id to the body that goes to or stands at it, so two units do not take one attack point.
    /// </summary>
    private Dictionary<int, CUnitBody> m_pointBodies = new Dictionary<int, CUnitBody>();

    public CGameAIMap()
    {
    }

    public void Init(World world)
    {
        m_cells.RemoveAllElements();
        m_points.RemoveAllElements();
        m_pointBodies.Clear();

        for (int cellNumber = 1; ; ++cellNumber)
        {
            string cellName = "mapcell_" + cellNumber.ToString("00");
            if (world.find(DGHelper.getSwerveID(cellName + "Transform")) == null)
                break;

            CVector<vec3> corners = new CVector<vec3>();
            for (int cornerNumber = 1; ; ++cornerNumber)
            {
                Node corner = (Node)world.find(DGHelper.getSwerveID(cellName + "_" + cornerNumber.ToString("00") + "Transform"));
                if (corner == null)
                    break;
                corners.AddElement(GetNodePosition(world, corner));
            }
            GlobalFunctions.ASSERT(corners.Size() >= 3, "A map cell needs at least three corners");

            SCell cell = new SCell();
            cell.corners = new vec3[corners.Size()];
            cell.center = new vec3(0, 0, 0);
            for (int i = 0; i < corners.Size(); ++i)
            {
                cell.corners[i] = corners[i];
                cell.center = cell.center + corners[i];
            }
            cell.center = cell.center * (1.0f / corners.Size());
            m_cells.AddElement(cell);
        }
        FindGates();

        for (int pointNumber = 1; ; ++pointNumber)
        {
            Node node = (Node)world.find(DGHelper.getSwerveID("mappoint_" + pointNumber.ToString("00") + "Transform"));
            if (node == null)
                break;

            SPoint point = new SPoint();
            point.pos = GetNodePosition(world, node);
            int type = -1, cell = -1, camera = -1, hide = -1, safe = -1;
            App.DGH().getUserParameter(node, "type", ref type);
            App.DGH().getUserParameter(node, "cell", ref cell);
            App.DGH().getUserParameter(node, "camera", ref camera);
            App.DGH().getUserParameter(node, "hide", ref hide);
            App.DGH().getUserParameter(node, "safe", ref safe);
            point.type = (EPointType)type;
            point.cellID = cell;
            point.cameraID = camera;
            point.hide = (hide < 0) ? EHideBehaviour.HIDE_BEHAVIOUR_NONE : (EHideBehaviour)hide;
            point.isSafe = (safe > 0);
            GlobalFunctions.ASSERT(IsCellValid(cell), "A map point must name the cell it stands in");
            m_points.AddElement(point);
        }
    }

    public static bool IsPositionTheSame(ref vec3 lhs, ref vec3 rhs)
    {
        return (lhs - rhs).SqrLen() < SAME_POSITION_DISTANCE * SAME_POSITION_DISTANCE;
    }

    public vec3 GetMapPointPostition(int pointID)
    {
        if (!GlobalFunctions.CHECK(IsPointValid(pointID), "Wrong map point id"))
            return new vec3(0, 0, 0);
        return m_points[pointID].pos;
    }

    public int GetCellIdByPointId(int pointID)
    {
        if (!GlobalFunctions.CHECK(IsPointValid(pointID), "Wrong map point id"))
            return NON_EXIST_POINT;
        return m_points[pointID].cellID;
    }

    public int GetAnySwarmPointID()
    {
        return GetAnyPointID(EPointType.POINT_TYPE_SWARM, -1, NON_EXIST_POINT);
    }

    public int GetAnyPathPointID()
    {
        return GetAnyPointID(EPointType.POINT_TYPE_PATH, -1, NON_EXIST_POINT);
    }

    public int GetAnyAttackPointID(int cameraID)
    {
        return GetAnyPointID(EPointType.POINT_TYPE_ATTACK, cameraID, NON_EXIST_POINT);
    }

    /// <summary>
    /// Picks a random path point other than the current one; false when there is none.
    /// </summary>
    public bool FindAnotherPoint(ref int nextPointID, int currentPointID)
    {
        int id = GetAnyPointID(EPointType.POINT_TYPE_PATH, -1, currentPointID);
        if (id == NON_EXIST_POINT)
            return false;
        nextPointID = id;
        return true;
    }

    /// <summary>
    /// Picks a random attack point of the camera other than the current one; false when there is
    /// none.
    /// </summary>
    public bool FindAnotherAttackPoint(int cameraID, ref int nextPointID, int currentPointID)
    {
        int id = GetAnyPointID(EPointType.POINT_TYPE_ATTACK, cameraID, currentPointID);
        if (id == NON_EXIST_POINT)
            return false;
        nextPointID = id;
        return true;
    }

    /// <summary>
    /// The side a unit at the attack point hides behind from the camera; NONE for any other camera
    /// or point.
    /// </summary>
    public EHideBehaviour GetHideBehaviour(int pointID, int cameraID)
    {
        if (!IsPointValid(pointID))
            return EHideBehaviour.HIDE_BEHAVIOUR_NONE;
        SPoint point = m_points[pointID];
        if (point.type != EPointType.POINT_TYPE_ATTACK || point.cameraID != cameraID)
            return EHideBehaviour.HIDE_BEHAVIOUR_NONE;
        return point.hide;
    }

    public void RegisterUnitBodyInPoint(ref CUnitBody pUnitBody, int pointID)
    {
        if (!GlobalFunctions.CHECK(IsPointValid(pointID), "Wrong map point id"))
            return;
        m_pointBodies[pointID] = pUnitBody;
    }

    public void UnregisterUnitBody(ref CUnitBody pUnitBody)
    {
        CVector<int> taken = new CVector<int>();
        foreach (KeyValuePair<int, CUnitBody> entry in m_pointBodies)
        {
            if (entry.Value == pUnitBody)
                taken.AddElement(entry.Key);
        }
        for (int i = 0; i < taken.Size(); ++i)
            m_pointBodies.Remove(taken[i]);
    }

    /// <summary>
    /// Gives the body the walls of its cell that it touches, as obstacles for this tick.
    /// </summary>
    public void RegisterStaticCollision(CUnitBody pUnitBody)
    {
        int cellID = pUnitBody.GetCurrentCellID();
        if (!IsCellValid(cellID))
            return;

        SCell cell = m_cells[cellID];
        vec3 pos = pUnitBody.GetWorldPosition();
        float radius = pUnitBody.GetRadius();
        for (int i = 0; i < cell.walls.Size(); ++i)
        {
            vec3 a = cell.corners[cell.walls[i]];
            vec3 b = cell.corners[(cell.walls[i] + 1) % cell.corners.Length];
            if (GetDistanceToSegment2D(pos, a, b) < radius)
                pUnitBody.AddStaticObstacle(a, b);
        }
    }

    public bool FindPath(ref CPath pPath, int fromCellID, int toPointID)
    {
        if (!IsCellValid(fromCellID) || !IsPointValid(toPointID))
            return false;

        float[] distance;
        int[] previous;
        CalcCellDistances(fromCellID, out distance, out previous);
        int toCellID = m_points[toPointID].cellID;
        if (!IsCellValid(toCellID))
            return false;
        if (previous[toCellID] == NON_EXIST_POINT && toCellID != fromCellID)
            return false;

        // The cells from the destination back to the start.
        CVector<int> route = new CVector<int>();
        for (int cellID = toCellID; cellID != NON_EXIST_POINT; cellID = previous[cellID])
            route.AddElement(cellID);

        pPath.Clear();
        for (int i = route.Size() - 1; i >= 0; --i)
            pPath.AddCell(route[i]);

        // CPath walks from its last point to its first, so the destination goes in first and the
        // start last; each gate point names the cell entered when it is reached.
        pPath.AddWayPoint(m_points[toPointID].pos, toCellID);
        for (int i = 0; i < route.Size() - 1; ++i)
        {
            SGate gate = GetGate(route[i + 1], route[i]);
            pPath.AddGateWayPoint(ref gate.middle, route[i], ref gate.pointA, ref gate.pointB);
        }
        CUnitBody pBody = pPath.GetBody();
        vec3 start = (pBody != null) ? pBody.GetWorldPosition() : m_cells[fromCellID].center;
        pPath.AddWayPoint(start, fromCellID);

        pPath.SetDestinationPointID(toPointID);
        pPath.CreateSmoothInfo();
        if (pPath.IsNeedToBeSmoothed())
            pPath.Smooth();
        return true;
    }

    public bool FindPathToNearestExitPoint(ref CPath pPath, int fromCellID)
    {
        int pointID = FindNearestPoint(fromCellID, EPointType.POINT_TYPE_EXIT, -1, false, null);
        if (pointID == NON_EXIST_POINT)
            return false;
        return FindPath(ref pPath, fromCellID, pointID);
    }

    /// <summary>
    /// Nearest attack point of the camera that no other unit has taken; with isPosSafe only cover
    /// points count.
    /// </summary>
    public bool FindPathToNearestAttackPoint(ref CPath pPath, int fromCellID, int cameraID, bool isPosSafe)
    {
        int pointID = FindNearestPoint(fromCellID, EPointType.POINT_TYPE_ATTACK, cameraID, isPosSafe, pPath.GetBody());
        if (pointID == NON_EXIST_POINT)
            return false;
        return FindPath(ref pPath, fromCellID, pointID);
    }

    private bool IsCellValid(int cellID)
    {
        return cellID >= 0 && cellID < m_cells.Size();
    }

    private bool IsPointValid(int pointID)
    {
        return pointID >= 0 && pointID < m_points.Size();
    }

    private static vec3 GetNodePosition(World world, Node node)
    {
        Transform tr = new Transform();
        vec3 pos = new vec3(0, 0, 0);
        node.getTransformTo(world, tr);
        DGHelper.TransformPoint(ref tr, ref pos);
        return pos;
    }

    private void FindGates()
    {
        for (int c = 0; c < m_cells.Size(); ++c)
        {
            SCell cell = m_cells[c];
            for (int i = 0; i < cell.corners.Length; ++i)
            {
                vec3 a = cell.corners[i];
                vec3 b = cell.corners[(i + 1) % cell.corners.Length];
                int otherCellID = FindCellWithEdge(c, a, b);
                if (otherCellID == NON_EXIST_POINT)
                {
                    cell.walls.AddElement(i);
                    continue;
                }
                SGate gate = new SGate();
                gate.cellID = otherCellID;
                gate.pointA = a;
                gate.pointB = b;
                gate.middle = (a + b) * 0.5f;
                cell.gates.AddElement(gate);
            }
        }
    }

    private int FindCellWithEdge(int exceptCellID, vec3 a, vec3 b)
    {
        for (int c = 0; c < m_cells.Size(); ++c)
        {
            if (c == exceptCellID)
                continue;
            vec3[] corners = m_cells[c].corners;
            for (int i = 0; i < corners.Length; ++i)
            {
                vec3 c0 = corners[i];
                vec3 c1 = corners[(i + 1) % corners.Length];
                if ((IsPositionTheSame(ref a, ref c0) && IsPositionTheSame(ref b, ref c1)) ||
                    (IsPositionTheSame(ref a, ref c1) && IsPositionTheSame(ref b, ref c0)))
                    return c;
            }
        }
        return NON_EXIST_POINT;
    }

    private SGate GetGate(int fromCellID, int toCellID)
    {
        CVector<SGate> gates = m_cells[fromCellID].gates;
        for (int i = 0; i < gates.Size(); ++i)
        {
            if (gates[i].cellID == toCellID)
                return gates[i];
        }
        return null;
    }

    /// <summary>
    /// Dijkstra over the cells: a step through a gate costs the distance between the centres of the
    /// two cells. previous[] leads back to the start cell (NON_EXIST_POINT there and for cells that
    /// cannot be reached).
    /// </summary>
    private void CalcCellDistances(int fromCellID, out float[] distance, out int[] previous)
    {
        int count = m_cells.Size();
        distance = new float[count];
        previous = new int[count];
        bool[] done = new bool[count];
        for (int i = 0; i < count; ++i)
        {
            distance[i] = float.MaxValue;
            previous[i] = NON_EXIST_POINT;
        }
        distance[fromCellID] = 0;

        for (;;)
        {
            int current = NON_EXIST_POINT;
            for (int i = 0; i < count; ++i)
            {
                if (!done[i] && distance[i] != float.MaxValue && (current == NON_EXIST_POINT || distance[i] < distance[current]))
                    current = i;
            }
            if (current == NON_EXIST_POINT)
                break;
            done[current] = true;

            CVector<SGate> gates = m_cells[current].gates;
            for (int g = 0; g < gates.Size(); ++g)
            {
                int next = gates[g].cellID;
                float step = (m_cells[next].center - m_cells[current].center).Len();
                if (!done[next] && distance[current] + step < distance[next])
                {
                    distance[next] = distance[current] + step;
                    previous[next] = current;
                }
            }
        }
    }

    /// <summary>
    /// The reachable point of the type nearest to the start cell (cell distance, then the distance
    /// from the cell's centre to the point). cameraID -1 takes any camera; a point taken by a body
    /// other than pBody is skipped.
    /// </summary>
    private int FindNearestPoint(int fromCellID, EPointType type, int cameraID, bool mustBeSafe, CUnitBody pBody)
    {
        if (!IsCellValid(fromCellID))
            return NON_EXIST_POINT;

        float[] distance;
        int[] previous;
        CalcCellDistances(fromCellID, out distance, out previous);

        int bestID = NON_EXIST_POINT;
        float bestDistance = float.MaxValue;
        for (int id = 0; id < m_points.Size(); ++id)
        {
            SPoint point = m_points[id];
            if (!IsPointOfKind(point, type, cameraID) || (mustBeSafe && !point.isSafe))
                continue;
            CUnitBody taken;
            if (m_pointBodies.TryGetValue(id, out taken) && taken != pBody)
                continue;
            if (!IsCellValid(point.cellID) || distance[point.cellID] == float.MaxValue)
                continue;

            float d = distance[point.cellID] + (point.pos - m_cells[point.cellID].center).Len();
            if (d < bestDistance)
            {
                bestDistance = d;
                bestID = id;
            }
        }
        return bestID;
    }

    private int GetAnyPointID(EPointType type, int cameraID, int exceptPointID)
    {
        CVector<int> ids = new CVector<int>();
        for (int id = 0; id < m_points.Size(); ++id)
        {
            if (id != exceptPointID && IsPointOfKind(m_points[id], type, cameraID))
                ids.AddElement(id);
        }
        if (ids.Size() == 0)
            return NON_EXIST_POINT;
        return ids[CRandGen.GetInstance().GetRandRange(0, ids.Size() - 1)];
    }

    private static bool IsPointOfKind(SPoint point, EPointType type, int cameraID)
    {
        return point.type == type && (cameraID == -1 || point.cameraID == cameraID);
    }

    private static float GetDistanceToSegment2D(vec3 pos, vec3 a, vec3 b)
    {
        float abX = b.x - a.x, abY = b.y - a.y;
        float apX = pos.x - a.x, apY = pos.y - a.y;
        float lenSqr = abX * abX + abY * abY;
        float t = (lenSqr > 0) ? (apX * abX + apY * abY) / lenSqr : 0;
        t = (t < 0) ? 0 : ((t > 1) ? 1 : t);
        float dx = apX - t * abX, dy = apY - t * abY;
        return MathLib.Sqrt(dx * dx + dy * dy);
    }
}
