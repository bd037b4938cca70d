/// <summary>
/// Creates a squad peace-time executor for a non-null unit mind, adds it, then starts it;
/// DISTANCE_THRESHOLD is its arrival distance.
/// </summary>
public static class GlobalMembersCPeaceTimeSquadExecutor
{
    public static void AddPeaceTimeSquadExecutor(CUnitMind pUnitMind)
    {
        if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
            return;

        CPeaceTimeSquadExecutor pExecutor = new CPeaceTimeSquadExecutor(pUnitMind);
        pUnitMind.AddExecutor(pExecutor);
        pExecutor.OnStart();
    }

	internal static float DISTANCE_THRESHOLD = 0.1f;
};
