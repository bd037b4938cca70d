/*
 * Drives a unit's ranged attack as a small state machine over hide, reload, idle, unhide and shot
 * states. A static factory builds a concrete executor, registers it with the unit mind and calls
 * OnStart, which faces the camera and plays the draw-weapon animation. Each later transition runs
 * ChangeState: the subclass's ChooseNextState picks the next state and may start a 2000 ms timer,
 * then ProcessState plays that state's animation. With no timer, the end of an animation advances
 * the state. While a timer runs, animation ends are ignored and Tick advances the state once the
 * countdown reaches zero.
 */
using System.Linq;

public abstract class CAttackExecutor : IExecutor
{
    public static void AddSafeAttackExecutor(CUnitMind pUnitMind, int cameraID)
    {
        if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
        {
            return;
        }
        
        // The executor is added to the mind before OnStart, so it is registered by the time its
        // first animation starts.
        CAttackSafeExecutor safeExecutor = new CAttackSafeExecutor(pUnitMind);
        pUnitMind.AddExecutor(safeExecutor);
        safeExecutor.OnStart(cameraID);
    }

    public static void AddUnsafeAttackExecutor(CUnitMind pUnitMind, int cameraID)
    {
        if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
        {
            return;
        }

        CAttackUnsafeExecutor unsafeExecutor = new CAttackUnsafeExecutor(pUnitMind);
        pUnitMind.AddExecutor(unsafeExecutor);
        unsafeExecutor.OnStart(cameraID);
    }

    // =================================
    protected enum EAttackState
    {
        ATTACK_STATE_HIDE,  // hide behind of a cover
        ATTACK_STATE_RELOAD, // reload the weapon
        ATTACK_STATE_IDLE,  // wait while player is facing
        ATTACK_STATE_UNHIDE, // come out from a cover
        ATTACK_STATE_SHOT,  // shot to player

        ATTACK_STATE_COUNT  // number of attack state
    }
    
    protected CUnitMind m_pUnitMind;
    private int m_cameraID;
    protected EAttackState m_attackState;
    private int m_timer;
    private bool m_bUseTimer;

    public CAttackExecutor(CUnitMind pUnitMind)
    {
        m_pUnitMind = pUnitMind;
        m_cameraID = -1;
        // Starting in SHOT means the first ChooseNextState, run when the draw-weapon animation
        // from OnStart ends, picks whatever follows a shot in the subclass's cycle.
        m_attackState = EAttackState.ATTACK_STATE_SHOT;
        m_timer = 0;
        m_bUseTimer = false;

        GlobalFunctions.ASSERT(m_pUnitMind != null, "Pointer must be valid");
    }
    
    /// <summary>
    /// Counts the timer down by the elapsed milliseconds, and a tick that brings it to zero or
    /// below fires the transition. Example: after StartTimer sets 2000, ticks of 16 ms fire on the
    /// 125th tick, when the timer reaches 0.
    /// </summary>
    public override void Tick(int timeMS)
    {
        if (!m_bUseTimer)
        {
            return;
        }

        m_timer -= timeMS;
        if (m_timer <= 0)
        {
            // The timer is cleared before ChangeState, so the next state sees no timer and a timer it
            // starts itself stands.
            ResetTimer();
            ChangeState();
        }

        // While the timer runs and the state is HIDE, the unit's OnTakeCover is called again on
        // every tick.
        if (EAttackState.ATTACK_STATE_HIDE == m_attackState)
        {
            m_pUnitMind.GetUnit().OnTakeCover();
        }
    }

    /// <summary>
    /// Animation ends drive the state only when no timer runs, so a timed state holds even if its
    /// animation finishes early.
    /// </summary>
    public override void OnAnimationComplete()
    {
        if (!m_bUseTimer)
        {
            ChangeState();
        }
    }

    public override void DebugRender(CAuxRender pAuxRender)
    {
        switch (m_attackState)
        {
            case EAttackState.ATTACK_STATE_HIDE:
                CAuxRenderText.GetInstance().AddTextInfo("Unit hides");
                break;
            case EAttackState.ATTACK_STATE_RELOAD:
                CAuxRenderText.GetInstance().AddTextInfo("Unit reloads");
                break;
            case EAttackState.ATTACK_STATE_IDLE:
                CAuxRenderText.GetInstance().AddTextInfo("Unit idles");
                break;
            case EAttackState.ATTACK_STATE_UNHIDE:
                CAuxRenderText.GetInstance().AddTextInfo("Unit unhides");
                break;
            case EAttackState.ATTACK_STATE_SHOT:
                CAuxRenderText.GetInstance().AddTextInfo("Unit shots");
                break;
            default:
                GlobalFunctions.ASSERT(false, "Unknown attack state");
                break;
        }
    }

    public void OnStart(int cameraID)
    {
        m_cameraID = cameraID;

        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        // Stopping animations here leaves the draw-weapon animation as the one whose completion
        // brings the first OnAnimationComplete call.
        unit_body.StopAllAnimations();
        unit_body.SetExactlyToPoint();
        OrientBodyToCamera();
        GetWeapon();
    }

    private void OrientBodyToCamera()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        vec3 camera_pos = App.DGH().getCSwerveGame().GetCurrentCameraPos();
        unit_body.SetOrientationToPoint(ref camera_pos, true);
    }

    private void ChangeState()
    {
        // The state is chosen before it is processed because ProcessState plays the animation for
        // whatever m_attackState holds at that moment.
        ChooseNextState();
        ProcessState();
    }

    /// <summary>
    /// Subclasses set m_attackState to the next state and may call StartTimer. A value outside the
    /// five handled states, such as ATTACK_STATE_COUNT, reaches the assert in ProcessState.
    /// </summary>
    abstract protected void ChooseNextState();

    abstract protected bool IsOnCover();
    
    private void ProcessState()
    {
        switch (m_attackState)
        {
            case EAttackState.ATTACK_STATE_HIDE:
                Hide();
                break;
            case EAttackState.ATTACK_STATE_RELOAD:
                Reload();
                break;
            case EAttackState.ATTACK_STATE_IDLE:
                Idle();
                break;
            case EAttackState.ATTACK_STATE_UNHIDE:
                Unhide();
                break;
            case EAttackState.ATTACK_STATE_SHOT:
                Shot();
                break;
            default:
                GlobalFunctions.ASSERT(false, "Unknown state");
                break;
        }
    }
    private void GetWeapon()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.PlayGetWeaponAnimation();
        unit_body.ShowWeapon(true);
    }
    private void Shot()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.PlayShotAnimation();
        unit_body.PlayWeaponSound();
        unit_body.ShowBulletMuzzleFlash();

        // The shot is registered with the game before TryShotPlayer is called with the shooting
        // unit.
        App.DGH().getCSwerveGame().RegisterAtLeastOneShot();

        DRADARIA_Player.GetInstance().TryShotPlayer(unit_body.GetUnit());
    }
    private void Hide()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.PlayHideAnimation();
    }
    private void Unhide()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.PlayUnhideAnimation();
    }
    private void Reload()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        bool bNoReloadAnimation = !unit_body.PlayReloadAnimation();

        // A false result from PlayReloadAnimation is taken to mean no animation was played. With
        // no timer running, nothing else would then advance the state, so ChangeState is called
        // right away.
        if (!m_bUseTimer && bNoReloadAnimation)
        {
            ChangeState();
        }
    }
    private void Idle()
    {
        CUnitBody unit_body = m_pUnitMind.GetUnit().GetBody();
        if (!GlobalFunctions.CHECK(unit_body != null, "Invalid pointer"))
        {
            return;
        }

        unit_body.StopAllAnimations();
        unit_body.PlayIdleAnimation(0);
    }
    private void ResetTimer()
    {
        // Turning the timer off hands control of transitions back to OnAnimationComplete.
        m_bUseTimer = false;
        m_timer = 0;
    }
    protected void StartTimer()
    {
        // The 2000 is counted down by the timeMS amounts Tick subtracts, so the state lasts two
        // seconds of ticks. Until then OnAnimationComplete does nothing.
        m_bUseTimer = true;
        m_timer = 2000;
    }
}
