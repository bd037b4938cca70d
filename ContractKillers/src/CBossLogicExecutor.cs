/// <summary>
/// Drives a boss unit's AI on top of the warrior logic and sends the boss into a run-away executor
/// in one of two cases. The first is any Tick while the game allows the boss to run away. The
/// second is damage that leaves it at critical but nonzero HP outside an ambush. Both paths cancel
/// the current child executors and set the shared run-away flag, so together they fire at most
/// once; only the Tick path also marks the unit. Tranquillizing a boss additionally notifies the
/// hunting info.
/// </summary>
public class CBossLogicExecutor : CWarriorLogicExecutor
{
public static void AddBossLogicExecutor(CUnitMind pUnitMind, bool isScripted)
{
	
	if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		return;

	CBossLogicExecutor pExecutor = new CBossLogicExecutor(pUnitMind, isScripted);
	pUnitMind.AddExecutor(pExecutor);
	pExecutor.OnStart();
}

public CBossLogicExecutor(CUnitMind pUnitMind, bool isScripted)
: base(pUnitMind, isScripted, false)
{
	m_timeMS = 0;
}

public override void Dispose()
{
	base.Dispose();
}

public override void Tick(int timeMS)
{
	CUnit pUnit = m_pUnitMind.GetUnit();
	if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer"))
		return;

	// A unit already being killed or tranquillized is left alone.
	if (App.DGH().getCSwerveGame().CanBossRunAway())
		if (!IsRunAway())
			if (!pUnit.IsDuringNeutralization())
			{
				CancelChildren(m_pUnitMind);
				GlobalMembersCRunAwayExecutor.AddRunAwayExecutor(m_pUnitMind);
				RegisterAsRunAway();
				pUnit.MarkAsRunAway();
			}

}

public override void OnReceiveDamage()
{
	if (App.HuntingInfo().IsAmbush() || IsRunAway())
		return;

	CUnit pUnit = m_pUnitMind.GetUnit();
	if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer"))
		return;

	if (pUnit.IsCriticalHpLevel() && pUnit.GetHP() > 0)
	{
		CancelChildren(m_pUnitMind);
		GlobalMembersCRunAwayExecutor.AddRunAwayExecutor(m_pUnitMind);
		RegisterAsRunAway();
	}
}

public override void OnTranquillize()
{
	App.HuntingInfo().OnBossTranquillized();
	base.OnTranquillize();
}

public override string GetName()
{
	return "CBossLogicExecutor";
}

private int m_timeMS;
}
