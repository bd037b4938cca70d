/// <summary>
/// Base for unit-mind executors: every event hook is an empty virtual that subclasses override as
/// needed, and Finish ends an executor by cancelling its children and then reporting its result to
/// the unit mind.
/// </summary>
public abstract class IExecutor : ICDisposable
{
    public abstract string GetName();
    
#region IInterface
    public virtual void Dispose()
    {
    }
    public virtual void Tick(int timeMS)
    {
    }
    public virtual void OnAnimationComplete()
    {
    }
    public virtual void OnPathComplete()
    {
    }
    public virtual void OnReceiveDamage()
    {
    }
    public virtual void OnTranquillize()
    {
    }
    /// <summary>
    /// deathPos is passed by reference, so an override can change the caller's variable.
    /// </summary>
    public virtual void OnDeath(ref vec3 deathPos)
    {
    }
    public virtual void OnCancel()
    {
    }
    public virtual void OnChildFinished(EExecutosResult result)
    {
    }
    public virtual void DebugRender(CAuxRender pAuxRender)
    {
    }
#endregion
protected void Finish(CUnitMind pUnitMind, EExecutosResult result)
    {
        GlobalFunctions.ASSERT(!(pUnitMind == null), "Inconsistent behaviour. Pointer must be valid");
        CancelChildren(pUnitMind);
        pUnitMind.FinishExecutor(this, result);
    }
protected void CancelChildren(CUnitMind pUnitMind)
    {
        GlobalFunctions.ASSERT(!(pUnitMind == null), "Inconsistent behaviour. Pointer must be valid");
        pUnitMind.CancelChildrenExecutors(this);
    }
/// <summary>
/// The constructor is protected, so executors are created only through subclasses.
/// </summary>
protected IExecutor()
	{

	}
};
