/*
 * Holds a formation. The leader sits at the local origin and each member takes an offset from
 * g_position. NoticeUnitParams, called for the leader, sets the squad's world position and its
 * forward and side axes from the leader's motion. GetLocalSquadPosition turns a unit's offset into
 * a world point in that frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CSquad
{
    CUnit m_pSquadLeader;
    bool m_bHasLeader;

    Dictionary<CUnit, vec3> m_unitPos;

    vec3 m_squadPos;
    vec3 m_squadBasisX;
    vec3 m_squadBasisY;

    /// <summary>
    /// Offsets are in squad space: x along the side axis and y along the direction of travel.
    /// </summary>
    internal static vec3[] g_position = {
         new vec3(1.5f, -1.5f, 0),
         new vec3(-1.5f, -1.5f, 0),
         new vec3(1.5f, 1.5f, 0),
         new vec3(-1.5f, 1.5f, 0),
         new vec3(0f, -1.5f, 0),
         new vec3(0f, 1.5f, 0),
                               };

    /// <summary>
    /// The index is static, so slot assignment is shared by all squads and wraps after six members.
    /// </summary>
    static int index = 0;

    public CSquad()
    {
        m_pSquadLeader = null;
        m_unitPos = new Dictionary<CUnit, vec3>();
        m_squadPos = new vec3(0, 0, 0);
        m_squadBasisX = new vec3(0, 0, 0);
        m_squadBasisY = new vec3(0, 0, 0);
        m_bHasLeader = false;
    }

    public void AddLeader(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return;
        m_pSquadLeader = pUnit;

        vec3 pos = new vec3(0, 0, 0);
        m_unitPos.Add(pUnit, pos);
        pUnit.SetSquad(this);
        m_bHasLeader = true;
    }

    public void AddMember(CUnit pUnit)
    {
        int aSquadNamesNum = g_position.Length;

        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return;

        // Count includes the leader, so a squad with a leader passes this check for at most five
        // members.
        GlobalFunctions.ASSERT(m_unitPos.Count < aSquadNamesNum, "Please add position to template");
        m_unitPos.Add(pUnit, g_position[index]);
        ++index;
        index %= aSquadNamesNum;

        pUnit.SetSquad(this);
    }

    public void NoticeUnitParams(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return;
        if (pUnit != m_pSquadLeader)
            return;

        m_squadPos = pUnit.GetBody().GetWorldPosition();
        vec3 dest = pUnit.GetBody().GetDestinationPosition();
        vec3 dir = dest - m_squadPos;
        // While the leader is stationary, the axes from its last movement are kept.
        if (dir.Len() < 0.001f) // Not moving
            return;
        m_squadBasisY = dir.Norm();
        m_squadBasisY.z = 0;
        // The side axis is the forward axis turned a quarter clockwise: forward (0,1) gives side
        // (1,0).
        m_squadBasisX = new vec3(m_squadBasisY.y, -m_squadBasisY.x, 0);
    }


    public void LeaveSquad(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return;
        if (pUnit != m_pSquadLeader)
            return;
        
        // Only the leader reference is cleared. The unit's offset entry stays in m_unitPos, and
        // calls for non-leaders do nothing.
        m_pSquadLeader = null;
        m_bHasLeader = false;
    }

    public vec3 GetLocalSquadPosition(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
            return m_squadPos;

        // A unit never added to this squad makes the dictionary lookup throw.
        vec3 pos = m_unitPos[pUnit];
        // For example, offset (1.5,-1.5) with forward (0,1) gives a shift of (1.5,-1.5), which is
        // behind the leader and to the side.
        vec3 shift = m_squadBasisX * pos.x + m_squadBasisY * pos.y;
        vec3 res = shift + m_squadPos;
        return res;
    }

    public bool HasLeader()
    {
        return m_bHasLeader;
    }
}
