/// <summary>
/// Moves a unit along a computed path, walking or running. Each factory method reads speed and
/// animation type from the unit and registers a new CMovementExecutor with the unit mind. Only then
/// does it call a start method, so a failed path search calls Finish on an executor the mind
/// already holds. The exit-point and attack-point variants always ask for running parameters. A
/// start method links the unit body to m_path, has the mind's path calculator fill it, and on
/// success starts the movement animation; Tick then advances the path until OnPathComplete finishes
/// with an OK result.
/// </summary>
public static class GlobalMembersCMovementExecutor
{
	public static void AddMovementExecutor(CUnitMind pUnitMind, int cellFromId, int pointToID, bool isRun)
	{
		if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CUnit pMyUnit = pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pMyUnit != null, "Invalid CUnit pointer"))
		{
			return;
		}

		float unitSpeed;
        EPersonAnimType eTargetAnimationType;
		pMyUnit.GetMovementAnimParam(out unitSpeed, out eTargetAnimationType, isRun);
		CMovementExecutor pExecutor = new CMovementExecutor(pUnitMind, eTargetAnimationType, unitSpeed);
		pUnitMind.AddExecutor((IExecutor)pExecutor);
		pExecutor.OnStartFromPointToPoint(cellFromId, pointToID);
	}

	public static void AddMovementExecutorToExitPoint(CUnitMind pUnitMind, int cellFromId)
	{
		if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CUnit pMyUnit = pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pMyUnit != null, "Invalid CUnit pointer"))
		{
			return;
		}

		float unitSpeed;
        EPersonAnimType eTargetAnimationType;
		bool isRun = true;
		pMyUnit.GetMovementAnimParam(out unitSpeed, out eTargetAnimationType, isRun);
		CMovementExecutor pExecutor = new CMovementExecutor(pUnitMind, eTargetAnimationType, unitSpeed);
		pUnitMind.AddExecutor((IExecutor)pExecutor);
		pExecutor.OnStartToExitPoint(cellFromId);
	}


	public static void AddMovementExecutorToAttackPoint(CUnitMind pUnitMind, int cellFromId, bool isPosSafe)
	{
		if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CUnit pMyUnit = pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pMyUnit != null, "Invalid CUnit pointer"))
		{
			return;
		}

		float unitSpeed;
        EPersonAnimType eTargetAnimationType;
		bool isRun = true;
		pMyUnit.GetMovementAnimParam(out unitSpeed, out eTargetAnimationType, isRun);
		CMovementExecutor pExecutor = new CMovementExecutor(pUnitMind, eTargetAnimationType, unitSpeed);
		pUnitMind.AddExecutor((IExecutor)pExecutor);
		pExecutor.OnStartToAttackPoint(cellFromId, isPosSafe);
	}
}



/* The class implements a movement executor for unit body, it can use it when wanted path must be found
 */
public class CMovementExecutor : IExecutor
{
	private CUnitMind m_pUnitMind; // pointer to UnitMind

	private EPersonAnimType m_animType;

	/// <summary>
	/// Holds the route and the movement speed; the body is linked to it in AdjustPath and the route
	/// is filled by the path calculator.
	/// </summary>
	private CPath m_path = new CPath();
	private bool m_bAlreadyInPoint;

	public CMovementExecutor(CUnitMind pUnitMind, EPersonAnimType animType, float speed)
	{
		m_pUnitMind = pUnitMind;
		m_animType = animType;
		m_bAlreadyInPoint = false;
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");
		// Accepted animation types run from 0 up to PERSON_ANIM_TYPE_RUN_WOUND, the type
		// OnReceiveDamage switches to later.
		GlobalFunctions.ASSERT((int)m_animType >= 0 && m_animType <= EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOUND, "Wrong animation time");
		GlobalFunctions.ASSERT((speed >= 0), "Speed must be more than zero");
		m_path.SetSpeed(speed);
	}

	/// <summary>
	/// Advances the path by the elapsed milliseconds unless m_bAlreadyInPoint is set, in which case
	/// the executor finishes with an OK result on this tick instead.
	/// </summary>
	public override void Tick(int timeMS)
	{
		if (m_bAlreadyInPoint)
		{
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
			return;
		}
		m_path.Tick(timeMS);
	}

	public override void OnPathComplete()
	{
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");
		// On Point
		Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
	}


	public override void OnReceiveDamage()
	{
		CUnit pUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
		{
			return;
		}
		CUnitBody pBody = pUnit.GetBody();
		if (!GlobalFunctions.CHECK(pBody != null, "Invalid body pointer"))
		{
			return;
		}

		//if the person is killed while running
		if (pUnit.GetHP() == 0 && pBody.IsRunning())
		{
            // eHitType starts as HIT_REGULAR so it has a defined value if GetPickInfo leaves it
            // unchanged; only HIT_KILLZONE adds a headshot while running.
            EHitType eHitType = EHitType.HIT_REGULAR;
			pUnit.GetPickInfo(ref eHitType);
			if (EHitType.HIT_KILLZONE == eHitType)
			{
				DRADARIA_Player.GetInstance().GetGameStats().AddHeadshotsInRunning(1);
			}
		}
		else if (pUnit.GetHP() < pUnit.GetHPMax()) // If the person was wounded
		{
			// Any HP below maximum that missed the branch above lands here, including zero HP
			// while not running; the unit then switches to the wounded run animation and speed,
			// and the animation restarts at once.
			float wound_speed = CVisualCharacterType.GetRunWoundSpeed();
			m_animType = EPersonAnimType.PERSON_ANIM_TYPE_RUN_WOUND;
			StartAnimation();
			m_path.SetSpeed(wound_speed);
		}
	}

	public override string GetName()
	{
		return "CMovementExecutor";
	}

	public override void DebugRender(CAuxRender pAuxRender)
	{
		m_path.Render(pAuxRender);
	}

	/// <summary>
	/// Plans a route from a cell to a given point; if no route exists the executor finishes with
	/// PATH_NOT_FOUND and no animation is started.
	/// </summary>
	public void OnStartFromPointToPoint(int cellFromID, int pointToID)
	{
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");
		AdjustPath();
		CPathCalculator pPath = m_pUnitMind.GetPathCalculator();
		GlobalFunctions.ASSERT(pPath != null, "Invalid pointer");
		if (!pPath.FindPath(m_path, cellFromID, pointToID))
		{
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_PATH_NOT_FOUND);
			return;
		}
		StartAnimation();
	}

	/// <summary>
	/// Same flow as OnStartFromPointToPoint, but the target is the nearest exit point, and failing
	/// to find one also fails an assertion before finishing.
	/// </summary>
	public void OnStartToExitPoint(int cellFromID)
	{
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");
		AdjustPath();
		CPathCalculator pPath = m_pUnitMind.GetPathCalculator();
		GlobalFunctions.ASSERT(pPath != null, "Invalid pointer");
		if (!pPath.FindPathToNearestExitPoint(m_path, cellFromID))
		{
			GlobalFunctions.ASSERT(false, "Inconsistent behaviour. Can't find path to exit point");
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_PATH_NOT_FOUND);
			return;
		}
		StartAnimation();
	}

	/// <summary>
	/// Searches for the nearest attack point for the game's current camera id, passing isPosSafe
	/// through to the path calculator.
	/// </summary>
	public void OnStartToAttackPoint(int cellFromID, bool isPosSafe)
	{
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");
		AdjustPath();
		CPathCalculator pPath = m_pUnitMind.GetPathCalculator();
		GlobalFunctions.ASSERT(pPath != null, "Invalid pointer");
		int currentCamID = App.DGH().getCSwerveGame().GetCurrCamId();
		if (!pPath.FindPathToNearestAttackPoint(m_path, cellFromID, currentCamID, isPosSafe))
		{
			Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_PATH_NOT_FOUND);
			return;
		}
		StartAnimation();
	}

	/// <summary>
	/// Passes the body by ref to the path; a null body is reported by CHECK and the path is left
	/// unchanged.
	/// </summary>
	private void AdjustPath() // linking Path to unit
	{
		CUnitBody pBody = m_pUnitMind.GetUnit().GetBody();
		if (!GlobalFunctions.CHECK(pBody != null, "Invalid pointer"))
		{
			return;
		}
		m_path.SetBody(ref pBody);
	}


	/// <summary>
	/// Stops every animation on the body before starting m_animType, so only the movement animation
	/// remains; OnReceiveDamage also calls this to swap in the wounded run.
	/// </summary>
	private void StartAnimation()
	{
		CUnitBody pBody = m_pUnitMind.GetUnit().GetBody();
		if (!GlobalFunctions.CHECK(pBody != null, "Invalid pointer"))
		{
			return;
		}
		pBody.StopAllAnimations();
		pBody.StartAnimation(m_animType, true);
	}
}
