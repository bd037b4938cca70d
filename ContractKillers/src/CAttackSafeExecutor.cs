

/// <summary>
/// Gives the attack executor a fixed cycle: a shot leads to hiding, which tells the unit it takes
/// cover. Hiding leads to a reload held for the base class's 2000 ms timer, the reload to unhiding,
/// and unhiding back to a shot. IDLE is outside this cycle and asserts if reached, and the unit
/// counts as on cover only while reloading.
/// </summary>
public class CAttackSafeExecutor : CAttackExecutor
{
    public CAttackSafeExecutor(CUnitMind pUnitMind)
        :
        base(pUnitMind)
    {
        m_attackState = EAttackState.ATTACK_STATE_SHOT;
    }
       
    public override string GetName()
    {
        return "CAttackSafeExecutor";
    }

    protected override void ChooseNextState()
    {
        switch (m_attackState)
        {
            case EAttackState.ATTACK_STATE_HIDE:
                m_attackState = EAttackState.ATTACK_STATE_RELOAD;
                // Only the reload is timed. Every other step of the cycle advances when its
                // animation ends.
                StartTimer();
                break;
            case EAttackState.ATTACK_STATE_RELOAD:
                m_attackState = EAttackState.ATTACK_STATE_UNHIDE;
                break;
            case EAttackState.ATTACK_STATE_IDLE:
                GlobalFunctions.ASSERT(false, "This state hasn't be handled in this class");
                break;
            case EAttackState.ATTACK_STATE_UNHIDE:
                m_attackState = EAttackState.ATTACK_STATE_SHOT;
                break;
            case EAttackState.ATTACK_STATE_SHOT:
                m_attackState = EAttackState.ATTACK_STATE_HIDE;
                m_pUnitMind.GetUnit().OnTakeCover();
                break;
            default:
                GlobalFunctions.ASSERT(false, "Unknown state");
                break;
        }
    }

    protected override bool IsOnCover()
    {
        return EAttackState.ATTACK_STATE_RELOAD == m_attackState;
    }
}
