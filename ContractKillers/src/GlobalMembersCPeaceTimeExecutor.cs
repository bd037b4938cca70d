/// <summary>
/// Creates a peace-time executor for a unit mind, registers it with the mind and then starts it; a
/// null mind is rejected by CHECK.
/// </summary>
public static class GlobalMembersCPeaceTimeExecutor
{
	public static void AddPeaceTimeExecutor(CUnitMind pUnitMind)
	{
		if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
		{
			return;
		}
		CPeaceTimeExecutor pExecutor = new CPeaceTimeExecutor(pUnitMind);
		pUnitMind.AddExecutor((IExecutor)pExecutor); //set new behaviour
		pExecutor.OnStart();
	}
}
