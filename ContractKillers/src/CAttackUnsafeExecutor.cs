
/// <summary>
/// Cycle: IDLE, SHOT, RELOAD, IDLE (timed 2000 ms). The unit never takes cover, so HIDE and UNHIDE
/// are unreachable.
/// </summary>
public class CAttackUnsafeExecutor : CAttackExecutor
{
    /// <summary>
    /// Only the unit mind is passed on; everything else about the executor comes from the base
    /// class.
    /// </summary>
    public CAttackUnsafeExecutor(CUnitMind pUnitMind)
        : 
        base(pUnitMind)
    {
        // The executor starts in IDLE without calling StartTimer, so the first call to
        // ChooseNextState moves straight to SHOT.
        m_attackState = EAttackState.ATTACK_STATE_IDLE;
    }

    public override string GetName()
    {
        return "CAttackUnsafeExecutor";
    }

    protected override void ChooseNextState()
    {
        switch (m_attackState)
        {
            // HIDE and UNHIDE only assert, and m_attackState is not changed here, so the executor
            // would stay in that state.
            case EAttackState.ATTACK_STATE_HIDE:
            case EAttackState.ATTACK_STATE_UNHIDE:
                GlobalFunctions.ASSERT(false, "This state hasn't be handled in this class");
                break;
            case EAttackState.ATTACK_STATE_RELOAD:
                m_attackState = EAttackState.ATTACK_STATE_IDLE;
                // StartTimer runs only on the RELOAD to IDLE step, so only idles that follow a
                // reload are timed by this class.
                StartTimer();
                break;
            case EAttackState.ATTACK_STATE_IDLE:
                m_attackState = EAttackState.ATTACK_STATE_SHOT;
                break;
            case EAttackState.ATTACK_STATE_SHOT:
                m_attackState = EAttackState.ATTACK_STATE_RELOAD;
                break;
            default:
                GlobalFunctions.ASSERT(false, "Unknown state");
                break;
        }
    }

    /// <summary>
    /// This always reports that the unit is not on cover, whatever its position.
    /// </summary>
    protected override bool IsOnCover()
    {
        return false;
    }
}
