/// <summary>
/// Makes a unit flee: AddRunAwayExecutor creates the executor, registers it with the unit mind and
/// starts it, which takes the unit out of its squad and adds a movement executor toward an exit
/// from the body's current cell. When a child executor finishes, the unit is marked as removed;
/// damage taken while fleeing by a killable combat boss registers a trick-shot event.
/// </summary>
public static class GlobalMembersCRunAwayExecutor
{
    public static void AddRunAwayExecutor(CUnitMind pUnitMind)
    {
        if (!GlobalFunctions.CHECK(!(pUnitMind == null), "Pointer to UnitMind must be non-zero"))
        {
            return;
        }

        CRunAwayExecutor pExecutor = new CRunAwayExecutor(pUnitMind);
        pUnitMind.AddExecutor(pExecutor);

        pExecutor.OnStart();
    }
} ;

public class CRunAwayExecutor : IExecutor
{
    private CUnitMind m_pUnitMind;

    public CRunAwayExecutor(CUnitMind pUnitMind)
	{
	    m_pUnitMind = pUnitMind;

        // The constructor only asserts; OnStart checks the mind again and returns quietly if it is
        // null.
        GlobalFunctions.ASSERT(!(m_pUnitMind == null), "Pointer must be valid");
	}
    
    public override void OnReceiveDamage() // Decorator for base class. Do not remove
    {
    	CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(!(pUnit == null), "Invalid pointer"))
        {
            return;
        }
    	// Only a boss-type mind whose unit can still be killed triggers the event.
    	if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == pUnit.GetMindType() && pUnit.CanBeKilled())
    	{
            // Boss escaped, player killed him after that. Achievement.
            App.TrickShotManager().RegisterEvent(CTrickShotManager.EEvent.EVENT_KILL_BOSS_WHILE_ESCAPING);
        }
    }
    
    public override void OnChildFinished(EExecutosResult result) // Decorator for base class. Do not remove
    {
    CUnit pUnit = m_pUnitMind.GetUnit();
    if (!GlobalFunctions.CHECK(!(pUnit == null), "Invalid pointer"))
    {
        return;
    }
    
    // CRunAwayExecutor was an only executor with a child Executor.
    // other unit mind tries to run it's ticking.
    // to prevent this - mark as removed
    
    pUnit.MarkAsRemoved();
}

public override string GetName()
    {
        return "CRunAwayExecutor";
    }
    
    public void OnStart()
    {
        if (!GlobalFunctions.CHECK(!(m_pUnitMind == null), "Pointer to UnitMind must be non-zero"))
        {
            return;
        }

        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(!(pUnit == null), "Invalid pointer"))
        {
            return;
        }
        
        if (pUnit.GetSquad() != null)
        {
            pUnit.GetSquad().LeaveSquad(pUnit);
        }
           
        MoveToExitPoint();
    }

    private void MoveToExitPoint()
    {
        CUnit pUnit = m_pUnitMind.GetUnit();
        if (!GlobalFunctions.CHECK(!(pUnit == null), "Invalid pointer"))
        {
            return;
        }
        CUnitBody pBody = pUnit.GetBody();
        if (!GlobalFunctions.CHECK(!(pBody == null), "Invalid pointer"))
        {
            return;
        }
        
        // The exit route is requested from the cell the body currently occupies.
        GlobalMembersCMovementExecutor.AddMovementExecutorToExitPoint(m_pUnitMind, pBody.GetCurrentCellID());
    }
};
