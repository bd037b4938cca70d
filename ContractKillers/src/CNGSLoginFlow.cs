/*
 * Runs a login sequence as an ordered list of steps owned by one shared flow object. A caller
 * queues steps or passes a whole list, then calls Start, which only prepares step 0; running a
 * step is a separate ExcuteStep call. Each step either advances the flow itself through NextStep
 * or waits for the flow to forward it a login event through OnEvent. The flow stops running once
 * NextStep moves past the last step or Stop is called.
 */
using System.Collections.Generic;
using com.zenmetor.shared;

public class CNGSLoginStep_SocialNetwork : CNGSLoginStep
{
  public CNGSLoginStep_SocialNetwork(int snType)
  {
    m_snType = snType;
    m_class = CNGSLoginStep.ClassId_CNGSLoginStep_SocialNetwork;
  }

  /// <summary>
  /// If the player is already signed in to this network there is nothing to wait for, so the flow
  /// advances at once; otherwise a login is requested and the step waits for OnEvent.
  /// </summary>
  public override void Excute()
  {
    if (CNGS.GetInstance().GetLocalUser().isAuthenticated(m_snType))
    {
      CNGSLoginFlow.GetInstance().NextStep();
    }
    else
    {
      CNGS.GetInstance().GetLocalUser().Login(m_snType);
    }
  }

  public override void OnEvent(eLoginFlowEvent e, string processString)
  {
    // Only advance on the step's end (signed in, or the player's "later"), and only when the flow's
    // current network matches this step, so a login reply for another network does not skip it.
    if ((e == eLoginFlowEvent.LFW_Success || e == eLoginFlowEvent.LFW_Cancel) &&
        CNGSLoginFlow.GetInstance().GetCurrentSnType() == m_snType)
    {
      CNGSLoginFlow.GetInstance().NextStep();
    }
  }

  private CNGSLoginStep_SocialNetwork() { }
}

public class CNGSLoginStep_LoadFriendsList : CNGSLoginStep
{
  public CNGSLoginStep_LoadFriendsList(int snType)
  {
    m_snType = snType;
    m_class = CNGSLoginStep.ClassId_CNGSLoginStep_LoadFriendsList;
  }

  /// <summary>
  /// Friends are only fetched for a network the player is signed in to; without that sign-in the
  /// step is skipped rather than blocking the flow.
  /// </summary>
  public override void Excute()
  {
    if (CNGS.GetInstance().GetLocalUser().isAuthenticated(m_snType))
    {
      CNGS.GetInstance().GetLocalUser().LoadFriendListFromServer(m_snType);
    }
    else
    {
      CNGSLoginFlow.GetInstance().NextStep();
    }
  }

  public override void OnEvent(eLoginFlowEvent e, string processString)
  {
    // Only success advances this step, so any other event leaves the flow waiting on it.
    if (e == eLoginFlowEvent.LFW_Success)
    {
      CNGSLoginFlow.GetInstance().NextStep();
    }
  }

  private CNGSLoginStep_LoadFriendsList() { }
}

public class CNGSLoginFlow
{
  private static CNGSLoginFlow mInstance;

  public static CNGSLoginFlow GetInstance()
  {
    if (mInstance == null)
    {
      mInstance = new CNGSLoginFlow();
    }

    return mInstance;
  }

  CVector<CNGSLoginStep> m_steps = new CVector<CNGSLoginStep>();

  int m_currentStep;
  bool m_finished;
  int m_currentSnType;

  public CNGSLoginFlow()
  {
    m_currentStep = -1;
    m_currentSnType = -1;
    Reset();
  }

  public void Dispose()
  {
    Reset();
  }

  public bool IsRunning()
  {
    // An index of -1 (not started or stopped) and an index equal to the step count (past the end)
    // both count as not running.
    return m_currentStep > -1 && m_currentStep < m_steps.Size();
  }

  public bool IsFinished()
  {
    return m_finished;
  }

  public void Reset()
  {
    m_finished = false;
    m_currentStep = -1;
    m_steps.Clear();
  }

  public void Reset(CVector<CNGSLoginStep> steps)
  {
    Reset();
    m_steps = steps; 
  }

  public void Queue(CNGSLoginStep step)
  {
    m_steps.Add(step);
  }

  public void Start()
  {
    if (m_steps.Size() > 0)
    {
      m_finished = false;
      PrepareStep(0);
    }
    else
    {
      m_finished = true;
    }
  }

  public void Stop()
  {
    // The event is sent while the index still points at the current step, so that step can react
    // before the index is cleared to -1.
    OnEvent(eLoginFlowEvent.LFW_ForceStopped, "Stop");
    m_finished = true;
    m_currentStep = -1;
  }

  public void NextStep()
  {
    if (!IsRunning())
    {
      return;
    }
    // With 3 steps at index 2, the increment gives 3, which equals the count, so the flow is
    // marked finished and IsRunning turns false.
    m_currentStep++;

    CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleLoginFlowNextStep();

    if (m_currentStep != m_steps.Size())
    {
      PrepareStep(m_currentStep);
    }
    else
    {
      m_finished = true;
    }
  }

  public void OnEvent(eLoginFlowEvent e, string processString)
  {
    IsRunning();
    if (IsRunning())
    {

      m_steps[m_currentStep].OnEvent(e, processString);
    }
  }

  /// <summary>
  /// The default of -1 keeps the current index; any other value moves the flow there before the
  /// bounds check.
  /// </summary>
  public void PrepareStep(int step = -1)
  {
    if (step != -1)
    {
      m_currentStep = step;
    }
    if (IsRunning())
    {

      m_steps[m_currentStep].Prepare();
    }
  }

  public void ExcuteStep(int step = -1)
  {
    if (step != -1)
    {
      m_currentStep = step;
    }
    if (IsRunning())
    {

      m_steps[m_currentStep].Excute();
    }
  }

  public CNGSLoginStep GetCurrentStep()
  {
    if (IsRunning())
    {
      return m_steps[m_currentStep];
    }

    return null;
  }

  public int GetCurrentStepIndex()
  {
    if (IsRunning())
    {
      return m_currentStep;
    }

    return -1;
  }

  /// <summary>
  /// No step shown sets this; it is set from outside through SetCurrentSnType and compared by the
  /// social network step.
  /// </summary>
  public int GetCurrentSnType()
  {
    return m_currentSnType;
  }

  public void SetCurrentSnType( int snType)
  {
    m_currentSnType = snType;
  }

  public int GetStepCount()
  {
    return m_steps.Size();
  }

  public CNGSLoginStep GetStep(int index)
  {
    if (index > -1 && index < m_steps.Size())
    {
      return m_steps[index];
    }

    return null;
  }
}
