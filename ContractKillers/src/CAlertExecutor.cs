/// <summary>
/// Executor that makes a unit stop its animations and play a frightened animation, then finishes
/// with a success result once that animation completes.
/// </summary>
public class CAlertExecutor : IExecutor
{
    private CUnitMind m_pUnitMind;

    public static void AddAlertExecutor(CUnitMind pUnitMind)
    {
        if (!GlobalFunctions.CHECK(!(pUnitMind == null), "Pointer to UnitMind must be non-zero"))
        {
            return;
        }

        CAlertExecutor pExecutor = new CAlertExecutor(pUnitMind);
        // Registered with the mind before OnStart, because OnStart may call Finish, which reports
        // this executor to the mind.
        pUnitMind.AddExecutor(pExecutor);

        pExecutor.OnStart();
    }

    public CAlertExecutor(CUnitMind pUnitMind)
	{
	    m_pUnitMind = pUnitMind;
	}
    
    // Overloaded from IExecutor
    public override void OnAnimationComplete()
    {
        Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
    }
     public override string GetName()
    {
        return "CAlertExecutor";
    }
    
     public void OnStart()
    {
        CUnitBody pBody = m_pUnitMind.GetUnit().GetBody();
        GlobalFunctions.ASSERT(!(pBody == null), "Invalid pointer");
        if (pBody == null)
        {
            // Without a body the executor ends at once with a failure result.
            Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_FAIL);
            return;
        }
        pBody.StopAllAnimations();
        pBody.PlayAfraidAnimation();
    }
};
