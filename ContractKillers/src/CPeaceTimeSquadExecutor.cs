/*
 * Keeps a squad member on its squad slot instead of wandering between map points. Each Tick first
 * steers the body toward the position the squad computes for this unit, then runs the inherited
 * peace-time check. Steering sets m_bIsIdle, and OnAnimationComplete reads it to pick the next
 * clip, so the animation changes only when the current clip ends. The two empty overrides stop the
 * inherited logic from adding idle or movement child executors.
 */
#region CPeaceTimeSquadExecutor
public class CPeaceTimeSquadExecutor : CPeaceTimeExecutor
{
//	Members Data

    private bool            m_bIsIdle;

//	Constructor(s) / Destructor

    public CPeaceTimeSquadExecutor(CUnitMind pUnitMind)
    : base(pUnitMind)
    {
        m_pUnitMind = pUnitMind;
        m_bIsIdle = false;
    }

//	Methods

    public override void Tick(int timeMS)
    {
        // Steering runs before the base check, so the body is still positioned on the tick that
        // peace ends.
        MoveToSquadPoint();
        base.Tick(timeMS);
    }

    public override void OnAnimationComplete()
    {
        // Chooses the clip from the state the last MoveToSquadPoint left.
        if (m_bIsIdle)
            PlayIdleBehaviour();
        else
            PlayMoveBehaviour();
    }

    public override string GetName()
    {
        return "CPeaceTimeSquadExecutor";
    }

    public void OnStart()
    {
        // This hides the base OnStart, so the alternating idle/move cycle of the parent never
        // starts here.
        if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Pointer to UnitMind must be non-zero"))
            return;

        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            return;

        CSquad pSquad = pUnit.GetSquad();
        if (!GlobalFunctions.CHECK(pSquad != null, "Invalid Squad pointer"))
            return;

        CUnitBody pUnitBody = pUnit.GetBody();
        if (!GlobalFunctions.CHECK(pUnitBody != null, "Invalid CUnitBody pointer"))
            return;

        vec3 dstPos = pSquad.GetLocalSquadPosition(pUnit);
        // The body is placed on its slot at once, so the first Tick usually finds it inside the
        // threshold.
        pUnitBody.SetWorldPosition(dstPos);

        PlayMoveBehaviour();
    }

    private void MoveToSquadPoint()
    {
        if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Pointer to UnitMind must be non-zero"))
            return;

        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            return;

        CSquad pSquad = pUnit.GetSquad();
        if (!GlobalFunctions.CHECK(pSquad != null, "Invalid Squad pointer"))
            return;

        CUnitBody pUnitBody = pUnit.GetBody();
        if (!GlobalFunctions.CHECK(pUnitBody != null, "Invalid CUnitBody pointer"))
            return;

        vec3 dstPos = pSquad.GetLocalSquadPosition(pUnit);
        vec3 curPos = pUnitBody.GetWorldPosition();
        
        //Should have some threshold because with this code we will never stop
        //        It's bad because of float precision.
        if ((dstPos - curPos).Len() < GlobalMembersCPeaceTimeSquadExecutor.DISTANCE_THRESHOLD)
        {
            pUnitBody.SetMovementParam(pUnitBody.GetWorldPosition(), 0.0f);
            m_bIsIdle = true;
            return;
        }
        
        m_bIsIdle = false;

        //	In case if there isn't leader
        if (!pSquad.HasLeader())
        {
            pUnitBody.SetMovementParam(pUnitBody.GetWorldPosition(), 0.0f);
            m_bIsIdle = true;
            return;
        }

        bool forceToMax = false;
        float distToPointInMeters;
        EPersonAnimType animType;
        pUnit.GetMovementAnimParam(out distToPointInMeters, out animType, forceToMax);
        // The stop branches pass 0 as the second argument; here it is the distance value from
        // GetMovementAnimParam.
        pUnitBody.SetMovementParam(dstPos, distToPointInMeters);
    }

    /// <summary>
    /// Empty so base ChooseFutherAction adds no movement executor.
    /// </summary>
    protected override void MoveToNewPoint()
    { }

    /// <summary>
    /// Empty so base OnChildFinished adds no peace idle executor.
    /// </summary>
    protected override void SetPeaceIdleBehaviour()
    { }

    private void PlayMoveBehaviour()
    {
        if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Invalid CUnitMind pointer"))
            return;

        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            return;

        bool forceToMax = false;
        float distToPointInMeters;

        EPersonAnimType animType;
        // Only animType is used; the distance output is ignored here.
        pUnit.GetMovementAnimParam(out distToPointInMeters, out animType, forceToMax);

        CUnitBody pBody = pUnit.GetBody();
        pBody.StopAllAnimations();
        pBody.StartAnimation(animType, false);
    }

    private void PlayIdleBehaviour()
    {
        if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Invalid CUnitMind pointer"))
            return;

        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            return;

        CUnitBody pBody = pUnit.GetBody();
        pBody.StopAllAnimations();
        pBody.StartAnimation(EPersonAnimType.PERSON_ANIM_TYPE_IDLE, false);
    }
};
#endregion //CPeaceTimeSquadExecutor
