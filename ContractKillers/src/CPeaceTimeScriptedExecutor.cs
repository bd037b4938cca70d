/*
 * Runs a unit's peace-time behaviour from the hunting info script, as a CPeaceTimeExecutor with
 * two steps overridden. MoveToNewPoint sends the unit walking from its current cell to the
 * script's way point at m_wayPointIndex. SetPeaceIdleBehaviour adds the idle executor for that
 * same index and then advances the index. Both finish with FAIL when no script type is set.
 */
using System.Linq;

public static class GlobalMembersCPeaceTimeScriptedExecutor
{
	/// <summary>
	/// The executor is registered with the mind before OnStart, the same order the movement
	/// executor factories use.
	/// </summary>
	public static void AddPeaceTimeScriptedExecutor(CUnitMind pUnitMind)
	{
		if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CPeaceTimeScriptedExecutor pExecutor = new CPeaceTimeScriptedExecutor(pUnitMind);
		pUnitMind.AddExecutor((IExecutor)pExecutor);
		pExecutor.OnStart();
	}
}

/* Implementation of peace behavior for the unit which uses predefined script 
 */

public class CPeaceTimeScriptedExecutor : CPeaceTimeExecutor
{
	private int m_wayPointIndex; // current way point from the script 

	public CPeaceTimeScriptedExecutor(CUnitMind pUnitMind) : base(pUnitMind)
	{
		m_wayPointIndex = 0;
		m_bDoesStartIdle = false;
	}

	public override string GetName()
	{
		return "CPeaceTimeScriptedExecutor";
	}

	protected override void MoveToNewPoint()
	{
		if (App.HuntingInfo().GetScriptType() == null)
		{
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_FAIL);
			return;
		}
		CUnit pMyUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pMyUnit != null, "Invalid pointer"))
		{
			return;
		}
		CUnitBody unitBody = pMyUnit.GetBody();
		if (!GlobalFunctions.CHECK(unitBody != null, "Invalid pointer"))
		{
			return;
		}
		int wayPointID = App.HuntingInfo().GetScriptType().GetWayPointID(m_wayPointIndex);
		// false asks for walking rather than running parameters.
		GlobalMembersCMovementExecutor.AddMovementExecutor(m_pUnitMind, unitBody.GetCurrentCellID(), wayPointID, false);
	}

	protected override void SetPeaceIdleBehaviour()
	{
		if (App.HuntingInfo().GetScriptType() == null)
		{
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_FAIL);
			return;
		}
		int eldeBehaviourID = App.HuntingInfo().GetScriptType().GetEldeBehaviorID(m_wayPointIndex);
		GlobalMembersCPeaceIdleExecutor.AddCurrentPeaceIdleExecutor(m_pUnitMind, eldeBehaviourID);
		MakeNextStep();
	}

	private void MakeNextStep()
	{
		// Worked case with 3 way points: index 2 becomes 3, which reaches the count, so a looped
		// script restarts at 0 and a non-looped one finishes OK. With no script type the index
		// only increments.
		++m_wayPointIndex;
		// if we are going to the end of the script
		if (App.HuntingInfo().GetScriptType() != null && m_wayPointIndex >= App.HuntingInfo().GetScriptType().GetWayPointCount())
		{
			if (App.HuntingInfo().GetScriptType().IsWayPointLooped())
			{
				m_wayPointIndex = 0;
				return;
			}
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
		}
	}
}
