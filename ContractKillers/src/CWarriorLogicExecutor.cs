/// <summary>
/// Warrior AI executor. When its peace-time child ends because peace time was ended, it starts a
/// war-time executor; any other child result sends the unit to a run-away executor, once.
/// Tranquillizing a warrior during peace time ends peace time and records a shot before the shared
/// tranquillize handling.
/// </summary>
public class CWarriorLogicExecutor : CHumanLogicExecutor
{
public static void AddWarriorLogicExecutor(CUnitMind pUnitMind, bool isInSquad)
{
	if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		return;

	// Warriors added here are never scripted; only the squad flag varies.
	bool isScripted = false;
	CWarriorLogicExecutor pExecutor = new CWarriorLogicExecutor(pUnitMind, isScripted, isInSquad);
	pUnitMind.AddExecutor(pExecutor);
	pExecutor.OnStart();
}

public CWarriorLogicExecutor(CUnitMind pUnitMind, bool isScripted, bool isInSquad)
: base(pUnitMind, isScripted, isInSquad)
{
}

public override void Dispose()
{
	base.Dispose();
}

public override void OnTranquillize()
{
	if (App.DGH().getCSwerveGame().IsPeaceTime())
	{
		App.DGH().getCSwerveGame().SetPeaceTimeEnable(false);
		App.DGH().getCSwerveGame().RegisterAtLeastOneShot();
	}

	base.OnTranquillize();
}

public override void OnChildFinished(EExecutosResult result)
{
	if (EExecutosResult.EXECUTOR_RESULT_PEACE_TIME_WAS_ENDED == result)
	{
		StartWartime();
		return;
	}

	if (!IsRunAway())
	{
		GlobalMembersCRunAwayExecutor.AddRunAwayExecutor(m_pUnitMind);
		RegisterAsRunAway();
	}
}

public override string GetName()
{
	return "CWarriorLogicExecutor";
}

private void StartWartime()
{
	GlobalFunctions.ASSERT(m_pUnitMind != null, "Pointer must be valid");
	GlobalMembersCWarTimeExecutor.AddWarTimeExecutor(m_pUnitMind);
}
}
