/// <summary>
/// A civilian's top-level logic executor that adds a run-away executor to its unit mind when a
/// child executor finishes and IsRunAway reports false.
/// </summary>
public class CCivilianLogicExecutor : CHumanLogicExecutor
{
  /// <summary>
  /// The executor is added to the mind before OnStart runs. A null mind is reported through CHECK,
  /// and nothing is added.
  /// </summary>
  public static void AddCivilianLogicExecutor(CUnitMind pUnitMind)
  {
    // Sanity check
    //
    if (!GlobalFunctions.CHECK(pUnitMind != null, "Pointer to UnitMind must be non-zero"))
    {
      return;
    }

    // Add the logic executor
    //
    CCivilianLogicExecutor logExec = new CCivilianLogicExecutor(pUnitMind);
    pUnitMind.AddExecutor(logExec);

    // Start me up!
    //
    logExec.OnStart();
  }

  public CCivilianLogicExecutor(CUnitMind pUnitMind)
    : base(pUnitMind, false, false)
  {
  }

  public override void OnChildFinished(EExecutosResult result)
  {
    // Switch modes?
    //
    if (IsRunAway())
    {
      return;
    }

    // Switch over to Run Away!
    //
    GlobalMembersCRunAwayExecutor.AddRunAwayExecutor(m_pUnitMind);

    RegisterAsRunAway();
  }

  public override string GetName()
  {
    return "CCivilianLogicExecutor";
  }
}
