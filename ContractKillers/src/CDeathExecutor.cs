
/// <summary>
/// Plays a unit's neutralization and, once it finishes, marks the unit dead or tranquillized
/// depending on the isMortal flag given at construction. OnStart stops current animations, notifies
/// the body and picks the death or tranquillize animation. The next animation-complete event
/// finishes the job: it switches off slow mode for a combat boss and cancels every executor of the
/// mind, this one included.
/// </summary>
public class CDeathExecutor : IExecutor
{
    private CUnitMind m_pUnitMind;
    private bool m_bIsMortal;
    /// <summary>
    /// Used only by the mortal path in OnStart. SetDeathPosition must be called before OnStart to
    /// affect the death animation, otherwise a default vec3 is passed.
    /// </summary>
    private vec3 m_deathPosition = new vec3();

    public CDeathExecutor(CUnitMind pUnitMind, bool isMortal)
    {
        m_pUnitMind = pUnitMind;
        m_bIsMortal = isMortal;

        GlobalFunctions.ASSERT(m_pUnitMind != null, "Pointer must be valid");
    }

    public override void OnAnimationComplete()
    {
        CUnit unit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(unit != null, "Invalid pointer"))
        {
            return;
        }

        if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == unit.GetMindType())
        {
            App.DGH().getCSwerveGame().SetSlowMode(false);
        }

        if (m_bIsMortal)
        {
            unit.MarkAsDead();
        }
        else
        {
            unit.MarkAsTranquillized();
        }

        m_pUnitMind.CancelAllExecutors();
    }

    public override string GetName()
    {
        return "CDeathExecutor";
    }

    public void OnStart()
    {
        CUnit unit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(unit != null, "Invalid pointer"))
        {
            return;
        }

        CUnitBody unit_body = unit.GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.OnNeutralization();
        unit_body.SetWorldPositionToMassCenter();

        if (m_bIsMortal)
        {
            unit_body.PlayDeathAnimation(ref m_deathPosition);
        }
        else
        {
            unit_body.PlayTranquillizeAnimation();
        }
    }

    public void SetDeathPosition(vec3 pos)
    {
        m_deathPosition = pos;
    }
}
