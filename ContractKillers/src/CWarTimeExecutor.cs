/*
 * Drives a unit's combat behaviour as an executor on its CUnitMind. It sends the unit to an attack
 * point, asking for a safe one first, and starts a safe or unsafe attack once the move succeeds.
 * The static helper creates, registers and starts the executor; after that it reacts to child
 * results in OnChildFinished and plans a new approach whenever the game's current camera differs
 * from the one it last planned for. m_bIsNeedSafePoint carries the safe-or-not choice from the
 * move into StartAttack.
 */
using com.zenmetor.shared;

public static class GlobalMembersCWarTimeExecutor
{
	public static void AddWarTimeExecutor(CUnitMind pUnitMind)
	{
		if (!GlobalFunctions.CHECK(null != pUnitMind, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CWarTimeExecutor newExecutor = new CWarTimeExecutor(pUnitMind);
		pUnitMind.AddExecutor(newExecutor);
		newExecutor.OnStart();
	}
}

public class CWarTimeExecutor : IExecutor
{
	public CWarTimeExecutor(CUnitMind pUnitMind)
	{
		m_pUnitMind = pUnitMind;
		m_activeCameraID = -1;
		m_bIsNeedSafePoint = false;
		GlobalFunctions.ASSERT(null != m_pUnitMind, "Pointer must be valid");
	}

	public override void Tick(int timeMS)
	{
		if (App.DGH().getCSwerveGame().GetCurrCamId() != m_activeCameraID)
		{
			// On a camera change, the running child work is cancelled first, and then a new move
			// to an attack point is planned for the new camera.
			CancelChildren(m_pUnitMind);
			MoveToAttackPoint();
		}
	}

	public override void OnChildFinished(EExecutosResult result)
	{
		if (EExecutosResult.EXECUTOR_RESULT_OK == result)
		{
			StartAttack();
			return;
		}
		// A failed safe-point path falls back once to an unsafe attack point. A second path
		// failure, or any other result that is not OK, makes the unit run away.
		if (EExecutosResult.EXECUTOR_RESULT_PATH_NOT_FOUND == result && m_bIsNeedSafePoint)
		{
			m_bIsNeedSafePoint = false;
			CUnit cUnit = m_pUnitMind.GetUnit();
			if (!GlobalFunctions.CHECK(null != cUnit, "Invalid pointer"))
			{
				return;
			}
			CUnitBody body = cUnit.GetBody();
			if (!GlobalFunctions.CHECK(null != body, "Invalid pointer"))
			{
				return;
			}
			GlobalMembersCMovementExecutor.AddMovementExecutorToAttackPoint(m_pUnitMind, body.GetCurrentCellID(), m_bIsNeedSafePoint);
			m_activeCameraID = App.DGH().getCSwerveGame().GetCurrCamId();
		}
		else
		{
			GlobalMembersCRunAwayExecutor.AddRunAwayExecutor(m_pUnitMind);
		}
	}

	public override string GetName()
	{
		return "CWarTimeExecutor";
	}

	public void OnStart()
	{
		MoveToAttackPoint();
	}

	private void MoveToAttackPoint()
	{
		CUnit cUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(null != cUnit, "Invalid pointer"))
		{
			return;
		}
		CUnitBody body = cUnit.GetBody();
		if (!GlobalFunctions.CHECK(null != body, "Invalid pointer"))
		{
			return;
		}
		body.ShowWeapon(false);
		// Each new approach asks for a safe point again, even after an earlier fallback to an
		// unsafe one.
		m_bIsNeedSafePoint = true;
		GlobalMembersCMovementExecutor.AddMovementExecutorToAttackPoint(m_pUnitMind, body.GetCurrentCellID(), m_bIsNeedSafePoint);
		m_activeCameraID = App.DGH().getCSwerveGame().GetCurrCamId();
	}

	private void DefinePointCharacteristics(int cameraID)
	{
		CUnit cUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(null != cUnit, "Invalid pointer"))
		{
			return;
		}
		CUnitBody body = cUnit.GetBody();
		if (!GlobalFunctions.CHECK(null != body, "Invalid pointer"))
		{
			return;
		}
		int currentSpecialPointID = body.GetCurrentSpecialPointID();
		CGameAIMap map = body.GetMap();
		if (!GlobalFunctions.CHECK(null != map, "Invalid pointer"))
		{
			return;
		}
		// Maps the point's hide behaviour for this camera to a firing pose: wall left, wall right,
		// or crouch for none and up.
		switch (map.GetHideBehaviour(currentSpecialPointID, cameraID))
		{
		case CGameAIMap.EHideBehaviour.HIDE_BEHAVIOUR_LEFT:
			body.SetAttitude(EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_WALL_LEFT);
			break;
		case CGameAIMap.EHideBehaviour.HIDE_BEHAVIOUR_RIGHT:
			body.SetAttitude(EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_WALL_RIGHT);
			break;
		case CGameAIMap.EHideBehaviour.HIDE_BEHAVIOUR_NONE:
		case CGameAIMap.EHideBehaviour.HIDE_BEHAVIOUR_UP:
			body.SetAttitude(EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_CROUCH);
			break;
		default:
			GlobalFunctions.ASSERT(false, "Unknown behaviour");
			break;
		}
	}

	private void StartAttack()
	{
		int currCamId = App.DGH().getCSwerveGame().GetCurrCamId();
		if (m_bIsNeedSafePoint)
		{
			DefinePointCharacteristics(currCamId);
			CAttackExecutor.AddSafeAttackExecutor(m_pUnitMind, currCamId);
			return;
		}
		CUnit cUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(null != cUnit, "Invalid pointer"))
		{
			return;
		}
		CUnitBody body = cUnit.GetBody();
		if (!GlobalFunctions.CHECK(null != body, "Invalid pointer"))
		{
			return;
		}
		// When the move went to an unsafe point, the pose is fixed to standing instead of being
		// read from the map.
		body.SetAttitude(EPersonAnimShotAttitudeType.PERSON_ANIM_SHOT_ATTITUDE_TYPE_STAND);
		CAttackExecutor.AddUnsafeAttackExecutor(m_pUnitMind, currCamId);
	}

	private CUnitMind m_pUnitMind;

	private int m_activeCameraID;

	private bool m_bIsNeedSafePoint;
}
