/// <summary>
/// Base AI executor for human units. OnStart picks one peace-time child executor from the squad and
/// scripted flags. Death or tranquillizing credits the neutralization, then replaces all children
/// with a death or tranquillize executor. Crediting always counts the unit with the game, but only
/// non-civilians give XP and a progress event, leave their squad and are marked as being
/// neutralized. The run-away flag lets subclasses add a run-away executor only once.
/// </summary>
public class CHumanLogicExecutor : IExecutor
{
	public CHumanLogicExecutor(CUnitMind pUnitMind, bool isScripted, bool isInSquad)
	{
		m_pUnitMind = pUnitMind;
		m_bIsRunAway = false;
		m_bIsScripted = isScripted;
		m_bIsInSquad = isInSquad;
	}

	public override void Dispose()
	{
		base.Dispose();
	}

	public override string GetName()
	{
		return "CHumanLogicExecutor";
	}

	public override void OnTranquillize()
	{
		RegisterAsTranquillized();
		CancelChildren(m_pUnitMind);
		GlobalMembersCDeathExecutor.AddTranquillizeExecutorExecutor(m_pUnitMind);
	}

	public override void OnDeath(ref vec3 deathPos)
	{
		RegisterAsDead();
		CancelChildren(m_pUnitMind);
		GlobalMembersCDeathExecutor.AddDeathExecutorExecutor(m_pUnitMind, deathPos);
	}

	public void OnStart()
	{
		GlobalFunctions.ASSERT(m_pUnitMind != null, "Pointer must be valid");
		// A unit cannot be both in a squad and scripted; the squad check comes first below.
		GlobalFunctions.ASSERT(!m_bIsInSquad || !m_bIsScripted, "Wrong conditions. Unit can't be in the squad and scripted at the same time");
		if (m_bIsInSquad)
		{
			GlobalMembersCPeaceTimeSquadExecutor.AddPeaceTimeSquadExecutor(m_pUnitMind);
		}
		else
		{
			if (m_bIsScripted)
			{
				GlobalMembersCPeaceTimeScriptedExecutor.AddPeaceTimeScriptedExecutor(m_pUnitMind);
			}
			else
			{
				GlobalMembersCPeaceTimeExecutor.AddPeaceTimeExecutor(m_pUnitMind);
			}
		}
	}

	protected void RegisterAsDead()
	{
		if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Pointer to UnitMind must be non-zero"))
			return;

		App.DGH().getCSwerveGame().RegisterUnitNeutralization(m_pUnitMind.GetUnit().GetMindType());

		// Civilians count toward the game's neutralization tally, but nothing below runs for them.
		if (EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == m_pUnitMind.GetUnit().GetMindType())
			return;
		
		int neutralizationType = 0;
		EHitType hitType = EHitType.HIT_REGULAR;
		m_pUnitMind.GetUnit().GetPickInfo(ref hitType);
		// A kill-zone hit reports neutralization type 1 and any other hit reports 0;
		// tranquillizing reports -1.
		if (EHitType.HIT_KILLZONE == hitType)
			neutralizationType = 1;
		int xp = CProgressSystem.CalcXpForKilledUnit(m_pUnitMind.GetUnit());
		App.ProgressSystem().RegisterGameEvent(CProgressSystem.EGameEvent.GAME_EVENT_ENEMY_KILLED, xp, neutralizationType);
		RegisterAsNeutralized();
	}

	protected void RegisterAsTranquillized()
	{
		if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Pointer to UnitMind must be non-zero"))
			return;

		App.DGH().getCSwerveGame().RegisterUnitNeutralization(m_pUnitMind.GetUnit().GetMindType());

		if (EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == m_pUnitMind.GetUnit().GetMindType())
			return;

		int xp = CProgressSystem.CalcXpForKilledUnit(m_pUnitMind.GetUnit());
		App.ProgressSystem().RegisterGameEvent(CProgressSystem.EGameEvent.GAME_EVENT_ENEMY_TRANUILLIZED, xp, -1);
		RegisterAsNeutralized();
	}

	protected void RegisterAsNeutralized()
	{
		CUnit pUnit = m_pUnitMind.GetUnit();
		if (!GlobalFunctions.CHECK(pUnit != null, "Pointer to UnitMind must be non-zero"))
			return;

		if (pUnit.GetSquad() != null)
			pUnit.GetSquad().LeaveSquad(pUnit);

		// CBossLogicExecutor.Tick checks this mark before making a boss run away.
		pUnit.MarkAsDuringNeutralization();
	}

	protected bool IsRunAway()
	{
		return m_bIsRunAway;
	}

	protected void RegisterAsRunAway()
	{
		m_bIsRunAway = true;
	}

	protected CUnitMind m_pUnitMind;
	protected bool m_bIsRunAway;
	protected bool m_bIsScripted;
	protected bool m_bIsInSquad;
}
