/*
 * Creates and runs idle executors for a unit mind: each executor is added to the mind, optionally
 * given a one-based idle animation ID, and then started. OnStart stops all of the body's
 * animations and plays the generic idle animation for ID 0, or specific idle animation ID - 1
 * otherwise. The executor finishes with OK when that animation completes. A negative ID plays
 * nothing, and the executor finishes on its first Tick.
 */
using com.zenmetor.shared;
using Microsoft.Xna.Framework;

public static class GlobalMembersCPeaceIdleExecutor
{
    public static void AddPeaceIdleExecutor(CUnitMind pUnitMind)
    {
        if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero")) return;

        CPeaceIdleExecutor pPeaceIdleExecutor = new CPeaceIdleExecutor(pUnitMind);

        pUnitMind.AddExecutor(pPeaceIdleExecutor);
        pPeaceIdleExecutor.OnStart();
    }
    /// <summary>
    /// An ID of 0 falls back to the generic idle; any other value, negative ones included, is
    /// stored before OnStart reads it, so this order must be kept.
    /// </summary>
    public static void AddCurrentPeaceIdleExecutor(CUnitMind pUnitMind, int idleID)
    {
        if (idleID == 0)
        {
            AddPeaceIdleExecutor(pUnitMind);
            return;
        }
        if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero")) return;

        CPeaceIdleExecutor pPeaceIdleExecutor = new CPeaceIdleExecutor(pUnitMind);

        pUnitMind.AddExecutor(pPeaceIdleExecutor);
        pPeaceIdleExecutor.SetSpecificAnimationIndex(idleID);
        pPeaceIdleExecutor.OnStart();
    }
}

public class CPeaceIdleExecutor : IExecutor
{
    private CUnitMind m_pUnitMind;

    private int m_idleID;

    public CPeaceIdleExecutor(CUnitMind pUnitMind)
    {
        m_pUnitMind = pUnitMind;
        m_idleID = 0;
    }


    /// <summary>
    /// ID 0 is reserved for the generic idle animation, so it is rejected here; for example, ID 3
    /// later plays idle animation index 2.
    /// </summary>
    public void SetSpecificAnimationIndex(int idleAnimationID)
    {
        GlobalFunctions.ASSERT(idleAnimationID != 0, "Wrong animation index");
        m_idleID = idleAnimationID;
    }

    public override void Tick(int timeMS)
    {
        if (m_idleID < 0)
        {
            Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
        }
    }

    public override void OnAnimationComplete()
    {
        Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_OK);
    }

    public override string GetName(){ return "CPeaceIdleExecutor";}

    public void OnStart()
    {
        GlobalFunctions.ASSERT(m_pUnitMind != null, "Inconsistent behaviour. Pointer must be valid");

        if (m_idleID < 0)
        {
            return;
        }

        CUnitBody pBody = m_pUnitMind.GetUnit().GetBody();
        GlobalFunctions.ASSERT(pBody != null, "Invalid pointer");

        // When the body is missing, the executor finishes at once with a FAIL result.
        if (pBody == null)
        {
            Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_FAIL);
            return;
        }

        pBody.StopAllAnimations();
        if (m_idleID == 0)
            pBody.StartAnimation(EPersonAnimType.PERSON_ANIM_TYPE_IDLE, false);
        else
            pBody.PlayIdleAnimation(m_idleID - 1);
    }
}
