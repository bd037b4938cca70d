/*
 * Drives a unit's peaceful routine and switches it to alert once peace ends. While peace holds,
 * the executor alternates between an idle child executor and a movement child executor. Each child
 * reports back through OnChildFinished, which picks the next one. Tick watches the game state; on
 * the first switch it cancels the children, adds an alert executor and later plays a one-off alert
 * sound.
 */
#region CPeaceTimeExecutor
public class CPeaceTimeExecutor : IExecutor
{
//	Members Data

    private const int ALERT_SOUND_DELAY_MS = 800;
    private int m_soundStartTime;
    /// <summary>
    /// Static, so it is shared by all instances: once any executor plays the sound, the others skip
    /// it until a new executor's constructor resets the flag.
    /// </summary>
    private static bool m_alertSoundPlayed = false;

    protected CUnitMind m_pUnitMind;
    protected bool m_bDoesStartIdle;
    protected bool m_shouldFinish;
    protected bool m_bStepToAttackPoint;

//	Constructor(s) / Destructor

    public CPeaceTimeExecutor(CUnitMind pUnitMind)
    {
        m_pUnitMind = pUnitMind;
        m_bDoesStartIdle = true;
        m_shouldFinish = false;
        m_bStepToAttackPoint = false;
        m_alertSoundPlayed = false;
    }

    //  ICDisposable implementation
    public override void Dispose()
    {
        base.Dispose();
    }

//	Methods

    public override void Tick(int timeMS)
    {
        bool bIsPeaceTime = App.DGH().getCSwerveGame().IsPeaceTime();
        bool bWasAtLeastOneShot = App.DGH().getCSwerveGame().WasAtLeastOneShot();

        // Nothing reacts during peace time until a shot has been fired.
        if (bIsPeaceTime && !bWasAtLeastOneShot)
            return;

        if (!GlobalFunctions.CHECK(m_pUnitMind != null, "Invalid CUnitMind executor"))
            return;

        // Non-civilians react when peace time is over; civilians react only after a shot.
        if (((m_pUnitMind.GetUnit().GetMindType() != EUnitMindType.UNIT_MIND_TYPE_CIVILIAN) && !bIsPeaceTime) ||
            ((m_pUnitMind.GetUnit().GetMindType() == EUnitMindType.UNIT_MIND_TYPE_CIVILIAN) && bWasAtLeastOneShot))
        {
            // m_shouldFinish makes this block run once, and it records the time used for the sound
            // delay.
            if (!m_shouldFinish)
            {
                CancelChildren(m_pUnitMind);
                m_shouldFinish = true;
                CAlertExecutor.AddAlertExecutor(m_pUnitMind);
                m_soundStartTime = (int)ICStdUtil.GetUpTimeMS();
            }
        }

        // The delay is measured from m_soundStartTime, which the alert switch sets.
        bool pred = (ICStdUtil.GetUpTimeMS() - m_soundStartTime > ALERT_SOUND_DELAY_MS);
        if (!m_alertSoundPlayed)
        {
            if (pred)
            {
                PlayAlertSound();
                m_alertSoundPlayed = true;
            }
        }
    }

    public override void OnChildFinished(EExecutosResult result)
    {
        // After the switch, the next finishing child ends this executor with the peace-ended
        // result; otherwise a child reporting that result leads to a new choice, and any other
        // result restarts idling.
        if (m_shouldFinish)
            Finish(m_pUnitMind, EExecutosResult.EXECUTOR_RESULT_PEACE_TIME_WAS_ENDED);
        else
            if (EExecutosResult.EXECUTOR_RESULT_PEACE_TIME_WAS_ENDED == result)
                ChooseFutherAction();
            else
                SetPeaceIdleBehaviour();
    }

    public override string GetName()
    {
        return "CPeaceTimeExecutor";
    }

    public void OnStart()
    {
        ChooseFutherAction();
    }

    protected virtual void MoveToNewPoint()
    {
        CUnit pUnit = m_pUnitMind.GetUnit();

        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer"))
            return;
        CUnitBody pUnitBody = pUnit.GetBody();
        if (!GlobalFunctions.CHECK(pUnitBody != null, "Invalid pointer"))
            return;
        int curPointID = pUnitBody.GetCurrentSpecialPointID();
        GlobalFunctions.ASSERT(curPointID != -1, "Invalid map point id");

        int cameraID = App.DGH().getCSwerveGame().GetCurrCamId();
        int nextPointID = 0;
        bool bIsFound;
        // Calls alternate between an attack point for the current camera and any other point,
        // because m_bStepToAttackPoint flips after each move; preliminary simulation always uses
        // plain points.
        if (m_bStepToAttackPoint && !App.DGH().getCSwerveGame().IsPreliminarySimulation())
            bIsFound = pUnitBody.GetMap().FindAnotherAttackPoint(cameraID, ref nextPointID, curPointID);
        else
            bIsFound = pUnitBody.GetMap().FindAnotherPoint(ref nextPointID, curPointID);

        if (!bIsFound)
        {
            GlobalFunctions.ASSERT(false, "TODO : finish the executor because map has no one point");
            // With no point found, the unit is sent to its current point.
            nextPointID = curPointID;
        }

        int fromCellID = pUnitBody.GetMap().GetCellIdByPointId(curPointID);
        GlobalMembersCMovementExecutor.AddMovementExecutor(m_pUnitMind, fromCellID, nextPointID, false);
        m_bStepToAttackPoint = !m_bStepToAttackPoint;
    }

    protected virtual void SetPeaceIdleBehaviour()
    {
        GlobalMembersCPeaceIdleExecutor.AddPeaceIdleExecutor(m_pUnitMind);
    }

    private void PlayAlertSound()
    {
        // mute any sounds for speedmode for not to kill game in performance
        if (DRADARIA_Player.GetInstance().IsSpeedMode())
        {
            return;
        }

        string ksAlert = null;
        if (m_pUnitMind.GetUnit().GetMindType() == EUnitMindType.UNIT_MIND_TYPE_CIVILIAN)
        {
            ksAlert = "KEYSET_SOUND_CIVIC_ALERT";
        }
        else
        {
            if (m_pUnitMind.GetUnit().GetBody().GetPersonType().GetVisualObject().IsMan())
                ksAlert = "KEYSET_SOUND_BAD_GUY_ALERT";
            else
                ksAlert = "KEYSET_SOUND_WOMEN_ALERT";
        }
        App.SoundManager().PlayRandomSound(ksAlert, true);
    }
    protected void ChooseFutherAction()
    {
        // m_bDoesStartIdle starts true, so the first choice is idle, then movement, alternating on
        // each call.
        if (m_bDoesStartIdle)
            SetPeaceIdleBehaviour();
        else
            MoveToNewPoint();
        m_bDoesStartIdle = !m_bDoesStartIdle;
    }
};
#endregion //CPeaceTimeExecutor
